/*
 * Flag values for IStream.Stat, matching the COM STATFLAG enumeration.
 */
namespace Interop.WMFSDK
{
    public enum STATFLAG : uint
    {
        STATFLAG_DEFAULT = 0,
        /// <summary>
        /// Stat leaves the name out, so there is no name pointer to free.
        /// </summary>
        STATFLAG_NONAME = 1,
        STATFLAG_NOOPEN = 2,
    }
}
