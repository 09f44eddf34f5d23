using System.Drawing;
using KBEffectAspectType = Grouper.GroovieLib.GroovieStyle.KBEffectAspectType;

namespace Grouper.GroovieLib
{
    /// <summary>
    /// For all different kinds of Ken Burns effects
    /// </summary>
    public interface IKBParam
    {
        ///<summary>Description</summary>
        string GetDescription();

        /// <summary>
        /// Fills both rectangles for the given canvas size, giving the frame the motion starts from
        /// and the frame it ends on.
        /// </summary>
        void GetStartAndEndRectFor(System.Drawing.Size canvasSize, out System.Drawing.Rectangle startRect, out System.Drawing.Rectangle endRect);

        ///<summary>what aspect to anchor</summary>
        KBEffectAspectType aspectType { get; set; }


    }
}
