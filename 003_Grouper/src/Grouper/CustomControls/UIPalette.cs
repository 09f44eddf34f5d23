/*
 * Supplies one shared set of drawing resources for the custom controls: fixed colours, fonts,
 * brushes and pens, all reached through the static Singleton property because the constructor is
 * private. Colours are computed on each read, and most return literal values, but a few forward to
 * other colour properties, so changing a base colour also moves the colours that depend on it.
 * Fonts, brushes and pens are built on first read and kept in fields of the current instance, so
 * later reads return the same object. Every font except the panel caption font falls back to the
 * system menu font if creating it throws. Restart swaps in a fresh instance whose caches start
 * empty.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

using System.Net.Sockets;
using System.Windows.Forms;
using System.Windows.Forms.Design;



using Grouper;
using BriraRex.Core;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Normally only one instance is reachable, through Singleton. The private constructor stops
    /// other code from creating more, and Restart is the only other place that constructs one.
    /// </summary>
    public class UIPalette
    {

        



        /// <summary>
        /// Public and readonly, so it is fixed at 10 for the life of each instance: callers can
        /// read it but not change it.
        /// </summary>
        public readonly int FormBorderWidth = 10;

        #region Fonts
        /// <summary>
        /// Backing caches for the lazily built fonts. Each stays null until its property is first
        /// read. Once set, either to the Arial font or to the menu-font fallback, it is never
        /// rebuilt for this instance.
        /// </summary>
        protected Font formCaptionFont;
        protected Font kITEM_FONT_PR;
        protected Font kITEM_FONT_BOLD_PR;
        protected Font kITEM_FONT_ITALIC_PR;
        protected Font kTREE_FONT_PR;
        protected Font kTREE_FONT_BOLD_PR;
        protected Font kTREE_FONT_ITALIC_PR;
        protected Font kCAPTION_FONT_BOLD_PR;
        protected Font kBUTTON_FONT_PR;
        protected Font kTAB_FONT_PR;
               
        public Color kTREE_CATEGORY {
            get {
                return Color.White;
            }
        }

        public Color kTREE_CATEGORY_OUTLINE {
            get {
                return Color.FromArgb(26, 55, 131);
            }
        }          

        public Color kFORM_DOCK {
            get {
                return Color.Orange;
            }
        }

        /// <summary>
        /// Forwards to kTEXT_COLOR rather than repeating the value, so the menu border and menu
        /// text always match the general text colour.
        /// </summary>
        public Color kMENU_BORDER {
            get {
                return this.kTEXT_COLOR;
            }
        }

        public Color kMENU_BACKGROUND {
            get {
                return Color.White;
            }
        }         

        public Color kMENU_TEXT {
            get {
                return this.kTEXT_COLOR;
            }
        }

        public Color kMENU_TEXT_DISABLED {
            get {
                // The four-argument form takes alpha first, so this is an opaque light grey.
                return Color.FromArgb(255, 192, 192, 192);
            }
        }               

        /// <summary>
        /// 13 px italic Arial, built on first read. App.FixFPU runs inside the same try, so if
        /// either it or the Font constructor throws, the cache takes the system menu font and no
        /// second attempt is ever made for this instance.
        /// </summary>
        public Font kFORM_CAPTION_FONT {
            get {
                if(this.formCaptionFont == null) {
                    try {
                        App.FixFPU();
                        this.formCaptionFont = new Font("Arial", 13, FontStyle.Italic, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.formCaptionFont = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.formCaptionFont;
            }
        }

        public Color kFORM_CAPTION_TEXT {
            get {
                return Color.White;
            }
        }

        public Color kFORM_CAPTION_BLUR {
            get {
                return Color.FromArgb(124, 136, 162);
            }
        }

        public Color kBUTTON_FACE {
            get {
                return Color.FromArgb(157, 170, 197);
            }
        }

        public Color kBUTTON_FACE_HOVER {
            get {
                return Color.FromArgb(195, 203, 219);
            }
        }

        public Color kBUTTON_FACE_DOWN {
            get {
                return Color.FromArgb(124, 136, 162);
            }
        }

        /// <summary>
        /// kBUTTON_FACE_DISABLED and kBUTTON_OUTLINE return the same value as kBUTTON_FACE, and
        /// kBUTTON_FACE_DOWN matches kFORM_CAPTION_BLUR. A disabled face therefore differs from a
        /// normal one in this palette only through kBUTTON_FACE_TEXT_DISABLED.
        /// </summary>
        public Color kBUTTON_FACE_DISABLED {
            get {
                return Color.FromArgb(157, 170, 197);
            }
        }

        public Color kBUTTON_FACE_TEXT {
            get {
                return Color.FromArgb(255, 255, 255);
            }
        }

        public Color kBUTTON_FACE_TEXT_DISABLED {
            get {
                // The first argument is alpha: 92 out of 255 is about 36 % opacity. Disabled
                // button text is therefore white blended over whatever lies beneath it, not a
                // solid colour.
                return Color.FromArgb(92, 255, 255, 255);
            }
        }                   

        public Color kBUTTON_OUTLINE {
            get {
                return Color.FromArgb(157, 170, 197);
            }
        }

        /// <summary>
        /// Of the four edge colours, north (232, 235, 240) and west (246, 246, 246) are lighter
        /// than south (178, 182, 191) and east (120, 126, 152).
        /// </summary>
        public Color kEDGE_COLOR_NORTH {
            get {
                return Color.FromArgb(232, 235, 240);
            }
        }

        public Color kEDGE_COLOR_SOUTH {
            get {
                return Color.FromArgb(178, 182, 191);
            }
        }

        public Color kEDGE_COLOR_EAST {
            get {
                return Color.FromArgb(120, 126, 152);
            }
        }

        public Color kEDGE_COLOR_WEST {
            get {
                return Color.FromArgb(246, 246, 246);
            }
        }

        public Color kFACE_COLOR {
            get {
                return Color.FromArgb(207, 211, 220);
            }
        }

        public Color kLIGHT_FACE_COLOR {
            get {
                return Color.FromArgb(247, 247, 247);
            }
        }

        /// <summary>
        /// Base text colour. kMENU_BORDER, kMENU_TEXT and kTAB_TEXT_FILL_SELECTED return it on
        /// every read, and kTEXT_BRUSH copies it when the brush is first built.
        /// </summary>
        public Color kTEXT_COLOR {
            get {
                return Color.FromArgb(28, 49, 92);
            }
        }

        [ThreadStatic]
        protected SolidBrush textBrush;
        /// <summary>
        /// Created on first read from kTEXT_COLOR and then reused. The same brush object is handed
        /// to every caller, so a caller that changes its Color or disposes it affects every later
        /// reader.
        /// </summary>
        public SolidBrush kTEXT_BRUSH {
            get {
                if(this.textBrush == null) {
                    this.textBrush = new SolidBrush(this.kTEXT_COLOR);
                }
                return this.textBrush;
            }
        }

        public Color kLIGHT_TEXT_COLOR {
            get {
                return Color.FromArgb(156, 172, 197);
            }
        }

        public Color kSELECTION_COLOR {
            get {
                return Color.FromArgb(255, 224, 182);
            }
        }

        public Color kHOTTRACK_COLOR {
            get {
                return Color.FromArgb(233, 170, 97);
            }
        }

        public Color kSELECTION_COLOR_UNFOCUSED {
            get {
                return Color.FromArgb(232, 232, 232);
            }
        }

        /// <summary>
        /// Unlike the colour properties, the stripe colours are public mutable fields set by
        /// initializers, so any caller can reassign them. Such a change lasts until Restart
        /// replaces the instance, because the new instance runs the initializers again.
        /// </summary>
        public Color kLIGHT_STRIPE = Color.FromArgb(247, 247, 247);
        public Color kDARK_STRIPE = Color.FromArgb(231, 231, 237);

        /// <summary>
        /// The transfers and top-level pairs hold the same values as the general pair above. The
        /// my-groups, contacts and media pairs each use their own tints.
        /// </summary>
        public Color kLIGHT_STRIPE_TRANSFERS = Color.FromArgb(247, 247, 247);
        public Color kDARK_STRIPE_TRANSFERS = Color.FromArgb(231, 231, 237);

        public Color kLIGHT_STRIPE_MYGROUPS = Color.FromArgb(248, 249, 254);
        public Color kDARK_STRIPE_MYGROUPS = Color.FromArgb(232, 234, 255);

        public Color kLIGHT_STRIPE_CONTACTS = Color.FromArgb(255,251,245);
        public Color kDARK_STRIPE_CONTACTS = Color.FromArgb(255,241,222);

        public Color kLIGHT_STRIPE_MYMEDIA = Color.FromArgb(251,255,252);
        public Color kDARK_STRIPE_MYMEDIA = Color.FromArgb(230, 246, 233);



        public Color kLIGHT_STRIPE_TOPLEVEL = Color.FromArgb(247, 247, 247);
        public Color kDARK_STRIPE_TOPLEVEL = Color.FromArgb(231, 231, 237);
        

        public Color kDARK_BACKGROUND {
            get {
                return Color.FromArgb(83, 96, 128);
            }
        }

        #region Fonts

        /// <summary>
        /// Item fonts are 11 px and tree fonts 12 px. Sizes use GraphicsUnit.Pixel, so the rendered
        /// height stays the same number of pixels whatever the screen DPI. Each style has its own
        /// cache field and its own menu-font fallback.
        /// </summary>
        public Font kITEM_FONT {
            get {
                if(this.kITEM_FONT_PR == null) {
                    try {
                        App.FixFPU();
                        this.kITEM_FONT_PR = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kITEM_FONT_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kITEM_FONT_PR;
            }
        }

        public Font kITEM_FONT_BOLD {
            get {
                if(this.kITEM_FONT_BOLD_PR == null) {
                    try {
                        App.FixFPU();
                        this.kITEM_FONT_BOLD_PR = new Font("Arial", 11, FontStyle.Bold, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kITEM_FONT_BOLD_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kITEM_FONT_BOLD_PR;
            }
        }

        public Font kITEM_FONT_ITALIC {
            get {
                if(this.kITEM_FONT_ITALIC_PR == null) {
                    try {
                        App.FixFPU();
                        this.kITEM_FONT_ITALIC_PR = new Font("Arial", 11, FontStyle.Italic, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kITEM_FONT_ITALIC_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kITEM_FONT_ITALIC_PR;
            }
        }        

        public Font kTREE_FONT {
            get {
                if(this.kTREE_FONT_PR == null) {
                    try {
                        App.FixFPU();
                        this.kTREE_FONT_PR = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kTREE_FONT_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kTREE_FONT_PR;
            }
        }

        public Font kTREE_FONT_BOLD{
            get {
                if(this.kTREE_FONT_BOLD_PR == null) {
                    try {
                        App.FixFPU();
                        this.kTREE_FONT_BOLD_PR = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kTREE_FONT_BOLD_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kTREE_FONT_BOLD_PR;
            }
        }

        public Font kTREE_FONT_ITALIC{
            get {
                if(this.kTREE_FONT_ITALIC_PR == null) {
                    try {
                        App.FixFPU();
                        this.kTREE_FONT_ITALIC_PR = new Font("Arial", 12, FontStyle.Italic, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kTREE_FONT_ITALIC_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kTREE_FONT_ITALIC_PR;
            }
        }

        public Font kCAPTION_FONT_BOLD {
            get {
                if(this.kCAPTION_FONT_BOLD_PR == null) {
                    try {
                        App.FixFPU();
                        // Unlike the other fonts, this one is sized in points. At 96 DPI, 15 pt
                        // becomes 20 px (15 × 96 / 72), and it grows further on higher-DPI
                        // screens.
                        this.kCAPTION_FONT_BOLD_PR = new Font("Arial", 15, FontStyle.Bold, GraphicsUnit.Point);
                    }
                    catch {
                        this.kCAPTION_FONT_BOLD_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kCAPTION_FONT_BOLD_PR;
            }
        }

        /// <summary>
        /// Same size and style as kTREE_FONT (12 px regular) but cached in its own field, so the
        /// two are separate Font objects.
        /// </summary>
        public Font kBUTTON_FONT {
            get {
                if(this.kBUTTON_FONT_PR == null) {
                    try {
                        App.FixFPU();
                        this.kBUTTON_FONT_PR = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kBUTTON_FONT_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kBUTTON_FONT_PR;
            }
        }

        public Font kTAB_FONT {
            get {
                if(this.kTAB_FONT_PR== null) {
                    try {
                        App.FixFPU();
                        this.kTAB_FONT_PR = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                    }
                    catch {
                        this.kTAB_FONT_PR = System.Windows.Forms.SystemInformation.MenuFont;
                    }
                }
                return this.kTAB_FONT_PR;
            }
        }

        /// <summary>
        /// Unselected tab text is filled with kTREE_CATEGORY, which is white, and outlined in dark
        /// grey. Selected tab text switches to a kTEXT_COLOR fill with a transparent outline.
        /// </summary>
        public Color kTAB_TEXT_FILL {
            get {
                return this.kTREE_CATEGORY;
            }
        }

        public Color kTAB_TEXT_OUTLINE {
            get {
                return Color.DarkGray;
            }
        }

        public Color kTAB_TEXT_FILL_SELECTED {
            get {
                return this.kTEXT_COLOR;
            }
        }

        public Color kTAB_TEXT_OUTLINE_SELECTED {
            get {
                return Color.Transparent;
            }
        }
#endregion
        public Color TextBackground {
            get {
                return Color.FromArgb(201,212,230);
            }
        }

        /// <summary>
        /// The four-argument form puts alpha first, so LightStripe is opaque white and DarkStripe
        /// is opaque (249, 250, 255). These are separate from the kLIGHT_STRIPE and kDARK_STRIPE
        /// fields above and have different values.
        /// </summary>
        public Color LightStripe {
            get {
                return Color.FromArgb(255, 255, 255, 255);
            }
        }

        protected SolidBrush lightStripeBrush;
        /// <summary>
        /// Each brush is built on first read from its matching colour property and then reused.
        /// Those properties return constants, so a cached brush keeps the same colour they report.
        /// </summary>
        public SolidBrush LightStripeBrush {
            get {
                if(this.lightStripeBrush == null) {
                    this.lightStripeBrush = new SolidBrush(LightStripe);
                }
                return this.lightStripeBrush;
            }
        }

        public Color DarkStripe {
            get {
                return Color.FromArgb(255, 249, 250,255);
            }
        }

        protected SolidBrush darkStripeBrush;
        public SolidBrush DarkStripeBrush {
            get {
                if(this.darkStripeBrush == null) {
                    this.darkStripeBrush = new SolidBrush(DarkStripe);
                }
                return this.darkStripeBrush;
            }
        }

        public Color OrangeSelection{
            get {
                return Color.FromArgb(255, 233, 170, 97);
            }
        }

        protected SolidBrush selectionBrushOverlay;
        public SolidBrush SelectionBrushOverlay {
            get {
                if(this.selectionBrushOverlay == null) {
                    // Color.FromArgb(int, Color) keeps the red, green and blue of OrangeSelection
                    // and replaces its alpha with 32, which is about 12.5 % opacity (32 / 255).
                    // The overlay therefore tints what is underneath instead of covering it.
                    this.selectionBrushOverlay = new SolidBrush(Color.FromArgb(32, this.OrangeSelection));
                }
                return this.selectionBrushOverlay;
            }
        }

        protected SolidBrush selectionBrush;
        public SolidBrush SelectionBrush {
            get {
                if(this.selectionBrush == null) {
                    this.selectionBrush = new SolidBrush(this.kSELECTION_COLOR);
                }
                return this.selectionBrush;
            }
        }

        protected Pen selectionPen;
        /// <summary>
        /// A 3-pixel pen in OrangeSelection. Only the end cap is set to square, so the finishing
        /// end of each line extends past its endpoint by half the width (1.5 px) while the start
        /// keeps the default flat cap.
        /// </summary>
        public Pen SelectionPen {
            get {
                if(this.selectionPen == null) {
                    this.selectionPen = new Pen(OrangeSelection, 3);
                    this.selectionPen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                }
                return this.selectionPen;
            }
        }

        protected Pen selectionPenThin;
        /// <summary>
        /// Same colour and end cap as SelectionPen but 1 px wide, so its end extends by 0.5 px. It
        /// is cached in its own field.
        /// </summary>
        public Pen SelectionPenThin {
            get {
                if (this.selectionPenThin == null)
                {
                    this.selectionPenThin = new Pen(OrangeSelection, 1);
                    this.selectionPenThin.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                }
                return this.selectionPenThin;
            }
        }

        public Color DialogLightGray {
            get{
                return Color.FromArgb(255, 223, 225, 227);
            }
        }
        public Color DialogDarkGray {
            get {
                return Color.FromArgb(255, 127, 127, 127);
            }
        }

        public Color BillBoardText {
            get {
                return Color.FromArgb(255, 100, 204, 255);
            }
        }

        public Color ItemText {
            get {
                return Color.FromArgb(255, 50, 65, 115);
            }
        }

        public Color ItemTextHover {
            get {
                return Color.FromArgb(255, 94, 121, 226);
            }
        }

        public Color LeftMenuBackground {
            get {
                return Color.FromArgb(208, 217, 234);
            }
        }

        public Color LeftMenuForeground {
            get {
                return Color.FromArgb(175, 188, 240);
            }
        }


        protected SolidBrush itemTextBrush;
        /// <summary>
        /// Normal and hover item text each get their own cached brush, built from ItemText and
        /// ItemTextHover.
        /// </summary>
        public SolidBrush ItemTextBrush {
            get {
                if (this.itemTextBrush == null) {
                    this.itemTextBrush = new SolidBrush(this.ItemText);
                }
                return this.itemTextBrush;
            }
        }


        protected SolidBrush itemTextBrushHover;
        public SolidBrush ItemTextBrushHover {
            get {
                if (this.itemTextBrushHover == null) {
                    this.itemTextBrushHover = new SolidBrush(this.ItemTextHover);
                }
                return this.itemTextBrushHover;
            }
        }

        protected Font panelCaptionFont;
        /// <summary>
        /// Fallback order on failure: bold Arial 13 px, then regular Arial 13 px, then the font of
        /// the primary window. There is no FixFPU step here. The primary window (GMain) sets its Font to
        /// kTREE_FONT in its constructor, so the final fallback reads kTREE_FONT directly.
        /// </summary>
        public Font PanelCaptionFont {
            get {
                if(this.panelCaptionFont == null) {
                    try {
                        this.panelCaptionFont = new Font("Arial", 13, FontStyle.Bold, GraphicsUnit.Pixel);
                    }
                    catch {
                        try {
                            this.panelCaptionFont = new Font("Arial", 13, FontStyle.Regular, GraphicsUnit.Pixel);
                        }
                        catch {
                            // kTREE_FONT may itself have fallen back to the system menu font, so
                            // this last step can also end at the menu font. Because
                            // panelCaptionFont then holds the same object as the tree cache, panel
                            // captions and tree text share one Font.
                            this.panelCaptionFont = this.kTREE_FONT;
                        }
                    }
                }
                return this.panelCaptionFont;
            }
        }

        #endregion


        /// <summary>
        /// Holds the current shared palette. It is null until Singleton is first read, and Restart
        /// replaces it.
        /// </summary>
        private static UIPalette singleton;
        /// <summary>
        /// Creates the palette lazily on first read. Later reads return the same object until
        /// Restart swaps it.
        /// </summary>
        public static UIPalette Singleton {
            get {
                if(singleton == null) {
                    singleton = new UIPalette();
                }
                return singleton;
            }
        }

        /// <summary>
        /// Private, so palettes are created only by Singleton and Restart.
        /// </summary>
        private UIPalette() {

        }

        /// <summary>
        /// Although it is an instance method, it works on the static field, so calling it on any
        /// palette replaces the shared one. Code still holding the old instance keeps its cached
        /// fonts and brushes. Later reads of Singleton get a new palette whose caches are empty and
        /// rebuild on demand.
        /// </summary>
        public void Restart() {
            if (singleton != null)
            {
                singleton.Cleanup();
                singleton = null;
            }
            // Runs even when no palette existed yet, so calling Restart also creates the shared
            // instance at once.
            singleton = new UIPalette();
        }

        /// <summary>
        /// Called by Restart on the outgoing palette just before the static reference to it is
        /// cleared.
        /// </summary>
        protected void Cleanup() {
            
        }
    }
}
