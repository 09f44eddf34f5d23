using System;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// DirectShow major media types (MEDIATYPE_*). Video and Audio are also the stream types of a
    /// Windows Media profile.
    /// </summary>
    public static class MEDIATYPE
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");
    }
}
