/*
 * Builds the colour sets for a dark and a light theme as one flat set of public Color fields plus
 * a shadow opacity. Create builds each palette: every call returns a fresh instance and fills each
 * field from one of two branches, so a caller wanting both themes calls it twice. BrandArtFactory
 * reads the three DaniStop fields and the three Spark fields to build its gradients, so those six
 * must stay set in both branches. The fields stay writable after Create, so any holder of the
 * instance can change colours that other code later reads.
 */
using System.Windows;
using System.Windows.Media;

namespace SelnoLio
{
    /// <summary>
    /// The palette used by the installer. Both themes are generated
    /// from this single object.
    /// </summary>
    internal sealed class ThemePalette
    {
        /// <summary>
        /// Records which branch Create took; changing it afterwards recolours nothing, because no
        /// code here reacts to it.
        /// </summary>
        public bool IsDark;

        // surfaces
        public Color SurfaceBg;       // opaque window/setup-exe background (never transparent)
        /// <summary>
        /// In both themes BgTop and BgMid are the same as SurfaceBg, so the window gradient only
        /// changes toward its bottom stop.
        /// </summary>
        public Color BgTop;           // window gradient, top stop
        public Color BgMid;           // window gradient, middle stop
        public Color BgBot;           // window gradient, bottom stop
        public Color CardBg;          // primary card fill
        public Color CardSoftBg;      // optional-step / nested card fill
        public Color CardBorder;      // subtle card border
        public Color CardStrongBorder;
        public Color Divider;
        public Color IconHoverBg;
        public Color CloseHoverBg;
        public Color CloseHoverFg;

        // text
        public Color TextPrimary;
        public Color TextSecondary;
        public Color TextMuted;
        public Color WordmarkHey;

        // hey da ni art
        public Color DaniStop0;       // content gradient "da ni", stop 0
        public Color DaniStop1;       // content gradient "da ni", stop 1
        public Color DaniStop2;       // content gradient "da ni", stop 2
        /// <summary>
        /// CreateSparkGradient places SparkStart, SparkMid and SparkEnd at offsets 0, 0.5 and 1
        /// along the diagonal from (0,0) to (1,1).
        /// </summary>
        public Color SparkStart;      // spark gradient
        public Color SparkMid;
        public Color SparkEnd;
        public Color HaloCenter;
        public Color HaloMid;
        public Color TrailWarm;
        public Color TrailCool;

        // controls
        public Color InputBg;
        public Color InputBorder;
        public Color PillBg;
        public Color PillBorder;
        public Color PillText;
        public Color ToggleOffBg;
        public Color ToggleOffBorder;
        public Color ToggleOnStart;
        public Color ToggleOnEnd;
        public Color PrimaryBtnStart;
        public Color PrimaryBtnEnd;
        public Color PrimaryBtnText;
        public Color SecondaryBtnBg;
        public Color SecondaryBtnHover;
        public Color SecondaryBtnText;

        // state badges
        public Color BadgeReadyBg;
        public Color BadgeReadyText;
        public Color BadgeActiveBg;
        public Color BadgeActiveText;
        public Color BadgeSuccessBg;
        public Color BadgeSuccessText;
        public Color BadgeErrorBg;
        public Color BadgeErrorText;

        public Color AccentBlue;
        /// <summary>
        /// Stored as a plain double and set per theme, 0.6 for dark and 0.2 for light; nothing here
        /// checks its range.
        /// </summary>
        public double ShadowOpacity;

        /// <summary>
        /// Each branch assigns every field, so no palette returned from here has a field left at
        /// its default. A new field must be assigned in both branches, or it keeps its default
        /// value in one theme.
        /// </summary>
        public static ThemePalette Create(bool isDark)
        {
            ThemePalette p = new ThemePalette();
            p.IsDark = isDark;

            if (isDark)
            {
                p.SurfaceBg       = ThemeHelper.Rgb(17, 13, 16);
                p.BgTop           = ThemeHelper.Rgb(17, 13, 16);
                p.BgMid           = ThemeHelper.Rgb(17, 13, 16);
                p.BgBot           = ThemeHelper.Rgb(20, 15, 18);
                p.CardBg          = ThemeHelper.Rgb(24, 19, 22);
                p.CardSoftBg      = ThemeHelper.Rgb(36, 28, 33);
                p.CardBorder      = ThemeHelper.Rgb(42, 33, 38);
                p.CardStrongBorder= ThemeHelper.Rgb(62, 48, 55);
                // These overlays reuse the dark TextPrimary channels 250,245,242 with a small
                // first Argb argument (26 for Divider, 24 for IconHoverBg), so they tint toward
                // the primary text colour.
                p.Divider         = ThemeHelper.Argb(26, 250, 245, 242);
                p.IconHoverBg     = ThemeHelper.Argb(24, 250, 245, 242);
                p.CloseHoverBg    = ThemeHelper.Argb(46, 244, 63,  94);
                p.CloseHoverFg    = ThemeHelper.Rgb(251,113,133);

                p.TextPrimary     = ThemeHelper.Rgb(250,245,242);
                p.TextSecondary   = ThemeHelper.Rgb(207,199,202);
                p.TextMuted       = ThemeHelper.Rgb(156,145,150);
                p.WordmarkHey     = ThemeHelper.Rgb(181,168,175);

                // dark-mode "da ni": warm cream -> peach -> rose
                p.DaniStop0       = ThemeHelper.Rgb(255,248,242);
                p.DaniStop1       = ThemeHelper.Rgb(253,209,161);
                p.DaniStop2       = ThemeHelper.Rgb(238,151,176);

                p.SparkStart      = ThemeHelper.Rgb(253,186,116);
                p.SparkMid        = ThemeHelper.Rgb(251,146,60);
                p.SparkEnd        = ThemeHelper.Rgb(244,63,94);
                // The halo colours reuse spark channels through Argb. Here they take SparkEnd
                // (244,63,94) and SparkMid (251,146,60); the light branch takes SparkStart and
                // SparkEnd.
                p.HaloCenter      = ThemeHelper.Argb(66, 244,63,94);
                p.HaloMid         = ThemeHelper.Argb(26, 251,146,60);
                p.TrailWarm       = ThemeHelper.Rgb(253,209,161);
                p.TrailCool       = ThemeHelper.Rgb(238,151,176);

                p.InputBg         = ThemeHelper.Rgb(29,23,27);
                p.InputBorder     = ThemeHelper.Rgb(50,39,44);
                p.PillBg          = ThemeHelper.Rgb(36,28,32);
                p.PillBorder      = ThemeHelper.Rgb(58,45,52);
                p.PillText        = ThemeHelper.Rgb(253,209,161);
                p.ToggleOffBg     = ThemeHelper.Rgb(44,35,40);
                p.ToggleOffBorder = ThemeHelper.Rgb(62,48,55);
                // In dark mode the toggles and the primary button share SparkMid and SparkEnd,
                // running from 251,146,60 to 244,63,94. The light branch takes DaniStop0 and
                // DaniStop2 for them instead.
                p.ToggleOnStart   = ThemeHelper.Rgb(251,146,60);
                p.ToggleOnEnd     = ThemeHelper.Rgb(244,63,94);
                p.PrimaryBtnStart = ThemeHelper.Rgb(251,146,60);
                p.PrimaryBtnEnd   = ThemeHelper.Rgb(244,63,94);
                p.PrimaryBtnText  = ThemeHelper.Rgb(255,255,255);
                p.SecondaryBtnBg  = ThemeHelper.Rgb(37,30,34);
                p.SecondaryBtnHover = ThemeHelper.Rgb(50,40,46);
                p.SecondaryBtnText  = ThemeHelper.Rgb(250,245,242);

                // Each dark badge background is an Argb tint of its own text colour;
                // BadgeSuccessBg, for example, pairs 42 with the same 52,211,153 as
                // BadgeSuccessText. The light branch uses opaque Rgb fills for these.
                p.BadgeReadyBg    = ThemeHelper.Argb(34, 250,245,242);
                p.BadgeReadyText  = ThemeHelper.Rgb(207,199,202);
                p.BadgeActiveBg   = ThemeHelper.Argb(46, 251,146,60);
                p.BadgeActiveText = ThemeHelper.Rgb(253,209,161);
                p.BadgeSuccessBg  = ThemeHelper.Argb(42, 52,211,153);
                p.BadgeSuccessText= ThemeHelper.Rgb(52,211,153);
                p.BadgeErrorBg    = ThemeHelper.Argb(42, 251,113,133);
                p.BadgeErrorText  = ThemeHelper.Rgb(251,113,133);

                p.AccentBlue      = ThemeHelper.Rgb(10,132,255);
                p.ShadowOpacity   = 0.6;
            }
            else
            {
                p.SurfaceBg       = ThemeHelper.Rgb(255,255,255);
                p.BgTop           = ThemeHelper.Rgb(255,255,255);
                p.BgMid           = ThemeHelper.Rgb(255,255,255);
                p.BgBot           = ThemeHelper.Rgb(248,250,252);
                p.CardBg          = ThemeHelper.Rgb(248,250,252);
                // CardSoftBg and CardBorder are both 226,232,240 in this theme, so a soft card's
                // border matches its fill.
                p.CardSoftBg      = ThemeHelper.Rgb(226,232,240);
                p.CardBorder      = ThemeHelper.Rgb(226,232,240);
                p.CardStrongBorder= ThemeHelper.Rgb(203,213,225);
                // Light overlays follow the dark pattern but use the light TextPrimary channels
                // 15,23,42, so Divider and IconHoverBg tint toward the dark text colour.
                p.Divider         = ThemeHelper.Argb(20, 15,23,42);
                p.IconHoverBg     = ThemeHelper.Argb(16, 15,23,42);
                p.CloseHoverBg    = ThemeHelper.Argb(28, 225,29,72);
                p.CloseHoverFg    = ThemeHelper.Rgb(225,29,72);

                p.TextPrimary     = ThemeHelper.Rgb(15,23,42);
                p.TextSecondary   = ThemeHelper.Rgb(51,65,85);
                p.TextMuted       = ThemeHelper.Rgb(100,116,139);
                p.WordmarkHey     = ThemeHelper.Rgb(15,23,42);

                // light-mode "da ni": sky -> royal blue -> violet
                p.DaniStop0       = ThemeHelper.Rgb(3,105,161);
                p.DaniStop1       = ThemeHelper.Rgb(29,78,216);
                p.DaniStop2       = ThemeHelper.Rgb(109,40,217);

                p.SparkStart      = ThemeHelper.Rgb(249,115,22);
                p.SparkMid        = ThemeHelper.Rgb(244,63,94);
                p.SparkEnd        = ThemeHelper.Rgb(225,29,72);
                p.HaloCenter      = ThemeHelper.Argb(40, 249,115,22);
                p.HaloMid         = ThemeHelper.Argb(20, 225,29,72);
                p.TrailWarm       = ThemeHelper.Rgb(249,115,22);
                // In dark mode TrailWarm and TrailCool equal DaniStop1 and DaniStop2. Here
                // TrailWarm equals SparkStart (249,115,22) and TrailCool equals DaniStop1
                // (29,78,216).
                p.TrailCool       = ThemeHelper.Rgb(29,78,216);

                p.InputBg         = ThemeHelper.Rgb(241,245,249);
                p.InputBorder     = ThemeHelper.Rgb(203,213,225);
                p.PillBg          = ThemeHelper.Rgb(239,246,255);
                p.PillBorder      = ThemeHelper.Rgb(191,219,254);
                p.PillText        = ThemeHelper.Rgb(29,78,216);
                p.ToggleOffBg     = ThemeHelper.Rgb(203,213,225);
                p.ToggleOffBorder = ThemeHelper.Rgb(148,163,184);
                p.ToggleOnStart   = ThemeHelper.Rgb(3,105,161);
                p.ToggleOnEnd     = ThemeHelper.Rgb(109,40,217);
                p.PrimaryBtnStart = ThemeHelper.Rgb(3,105,161);
                p.PrimaryBtnEnd   = ThemeHelper.Rgb(109,40,217);
                p.PrimaryBtnText  = ThemeHelper.Rgb(255,255,255);
                p.SecondaryBtnBg  = ThemeHelper.Rgb(241,245,249);
                p.SecondaryBtnHover = ThemeHelper.Rgb(226,232,240);
                p.SecondaryBtnText  = ThemeHelper.Rgb(15,23,42);

                p.BadgeReadyBg    = ThemeHelper.Rgb(241,245,249);
                p.BadgeReadyText  = ThemeHelper.Rgb(71,85,105);
                p.BadgeActiveBg   = ThemeHelper.Rgb(219,234,254);
                p.BadgeActiveText = ThemeHelper.Rgb(29,78,216);
                p.BadgeSuccessBg  = ThemeHelper.Rgb(209,250,229);
                p.BadgeSuccessText= ThemeHelper.Rgb(5,150,105);
                p.BadgeErrorBg    = ThemeHelper.Rgb(255,228,230);
                p.BadgeErrorText  = ThemeHelper.Rgb(225,29,72);

                p.AccentBlue      = ThemeHelper.Rgb(0,122,255);
                p.ShadowOpacity   = 0.2;
            }

            // Nothing is cached, so two calls with the same flag return separate objects holding
            // equal values.
            return p;
        }
    }
}
