/*
 * Bundles a node style with a dark and a light stripe colour; the parameterless constructor keeps
 * the Normal style and the palette's stripe colours given in the field initializers.
 */
using System.Drawing;

namespace Grouper.CustomControls
{
    public class GNodeAppearance
    {
        protected GNode.Styles style = GNode.Styles.Normal;
        protected Color darkStripe = UIPalette.Singleton.kDARK_STRIPE;
        protected Color lightStripe = UIPalette.Singleton.kLIGHT_STRIPE;
        public GNodeAppearance(GNode.Styles s, Color dark, Color light)
        {
            Style = s;
            DarkStripe = dark;
            LightStripe = light;
        }
        public GNodeAppearance()
        {
        }
        public GNode.Styles Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        public Color DarkStripe
        {
            get
            {
                return darkStripe;
            }
            set
            {
                darkStripe = value;
            }
        }
        public Color LightStripe
        {
            get
            {
                return lightStripe;
            }
            set
            {
                lightStripe = value;
            }
        }

        /// <summary>
        /// Builds a new instance on every read, so changing the returned object never alters what
        /// later reads of Default return.
        /// </summary>
        public static GNodeAppearance Default {
            get{
                return new GNodeAppearance();
            }
        }
    }
}
