using System;

namespace Interop.QEditLib
{
    /// <summary>
    /// Class ids of the qedit.dll objects placed on a timeline as effects (SetSubObjectGUID).
    /// </summary>
    public static class SubObjectGuids
    {
        /// <summary>
        /// The audio mixer, used as an audio effect for volume envelopes and fades.
        /// </summary>
        public static readonly Guid CLSID_AudMixer = new Guid("036A9790-C153-11D2-9EF7-006008039E37");
    }
}
