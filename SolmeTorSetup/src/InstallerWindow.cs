/*
 * Builds a borderless WPF install window and runs the install from it. Loaded starts a per-frame
 * render loop, a fallback timer for the fade-in, a background scan for agent folders and, in
 * auto-update mode, the install itself. OnInstallClick acts as Install, Finish and Retry: it
 * checks both folders and, outside auto-update mode, consent and any existing install, captures
 * options and strings, then runs the InstallKit steps on a worker thread. The worker reports
 * through UpdateUi, which posts to the dispatcher, and OnRenderFrame eases the bar toward the last
 * posted percent. The volatile _running and _finished flags gate inputs, closing and the button's
 * role.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Win32;
using PathShape = System.Windows.Shapes.Path;
using WpfMessageBox = System.Windows.MessageBox;
using FormsFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace SelnoLio
{
    /// <summary>
    /// The installer's window, the twin of UninstallWindow: the same chrome, header, progress card
    /// and footer, with the install folder, project folder, options, agent choice and consent
    /// above the progress card. The install steps themselves live in InstallKit.
    /// </summary>
    internal sealed class InstallerWindow : Window
    {
        /// <summary>
        /// Palette in use. ApplyTheme replaces it, and the hover helpers are handed a lambda over
        /// this field rather than a fixed palette, so calling that lambda returns the replacement.
        /// </summary>
        private ThemePalette _palette;
        /// <summary>
        /// Set once from the constructor. When true, consent and the reinstall question are
        /// skipped, the saved agent is kept, the install starts by itself after Loaded, and success
        /// relaunches the server and closes the window.
        /// </summary>
        private readonly bool _autoUpdate;

        /// <summary>
        /// Time base for all animation. It is started in Loaded and stopped in Closed, so frame
        /// times count from Loaded.
        /// </summary>
        private readonly Stopwatch _clock = new Stopwatch();
        /// <summary>
        /// Clock time of the previous frame. OnRenderFrame takes the gap to it as dt and clamps
        /// that gap to between 1 and 50 ms.
        /// </summary>
        private double _lastFrameTime;
        /// <summary>
        /// Clock time when the entrance began. The value -1 means not yet, and OnRenderFrame skips
        /// the fade and zoom while it is negative.
        /// </summary>
        private double _entranceStart = -1;

        /// <summary>
        /// Hosts the shadow block and the card in one cell. Its 24 px margin leaves room for the
        /// blur, and its centered scale transform gives the entrance zoom.
        /// </summary>
        private readonly Grid _outerGrid;
        /// <summary>
        /// Scale of the whole card: 0.96 at start and 1.0 once the entrance ends or the safety
        /// timer forces it.
        /// </summary>
        private readonly ScaleTransform _cardScale;
        /// <summary>
        /// Black rounded block behind the card whose role is to cast the drop shadow. Its height
        /// follows the content in the SizeChanged handler.
        /// </summary>
        private readonly Border _shadowBorder;
        private readonly DropShadowEffect _shadowEffect;
        private readonly Border _mainBorder;
        private readonly Grid _mainClipGrid;
        /// <summary>
        /// Rounded clip for the card content, with radius 23, one less than the 24 px corner, so
        /// content stays inside the 1 px border. Its rect is replaced whenever the inner grid
        /// resizes.
        /// </summary>
        private readonly RectangleGeometry _mainClipGeom;

        private readonly PathShape _miniSpark;
        private readonly TextBlock _headerBrandTxt;
        private readonly TextBlock _headerVerTxt;
        private readonly Button _langBtn;
        private readonly Button _closeBtn;

        private readonly TextBlock _heroTitleTxt;
        private readonly System.Windows.Shapes.Ellipse _heroHalo;
        private readonly PathShape _heroGlint;
        private readonly TextBlock _heroSubTxt;

        private readonly TextBlock _dirLbl;
        private readonly Border _dirPill;
        private readonly TextBox _dirBox;
        private readonly Button _dirBrowseBtn;
        private readonly TextBlock _projDirLbl;
        private readonly TextBlock _projDirHint;
        private readonly Border _projDirPill;
        private readonly TextBox _projDirBox;
        private readonly Button _projBrowseBtn;

        private readonly Border _optsDividerTop;
        private readonly Border _optsDividerMid;
        private readonly Border _optsDividerBot;
        private readonly TextBlock _shortcutLbl;
        /// <summary>
        /// Desktop shortcut option, on by default. Its value is read once when Install is clicked
        /// and passed to CreateShortcutsAndRegistry.
        /// </summary>
        private readonly TogglePill _toggleShortcut;
        private readonly TextBlock _launchLbl;
        /// <summary>
        /// Launch-after-install option, on by default. Finish reads it, and it is the only option
        /// switch made interactive again after a successful run.
        /// </summary>
        private readonly TogglePill _toggleLaunch;

        private readonly Border _agentCard;
        private readonly TextBlock _agentLbl;
        private readonly Border _agentWipTag;
        private readonly TextBlock _agentWipTagTxt;
        private readonly TextBlock _agentStatusTxt;
        /// <summary>
        /// Panel holding the chips. SetAgentChoices clears and refills it together with
        /// _agentChips, so the two hold the same buttons in the same order.
        /// </summary>
        private readonly WrapPanel _agentChoices;
        private readonly TextBlock _agentNoteTxt;
        /// <summary>
        /// One chip per detected agent plus Skip; each chip's Tag holds the value saved as
        /// active_ide ("skip" saves nothing).
        /// </summary>
        private readonly List<Button> _agentChips = new List<Button>();
        /// <summary>
        /// Tag of the selected chip and the value passed to ProvisionWorkspace. A chip click
        /// overwrites it, and so does each SetAgentChoices call, with the first detected agent or
        /// "skip".
        /// </summary>
        private string _agentChoice = "skip";
        /// <summary>
        /// ApplyLocalizedStrings maps this state to the same status key as SetAgentChoices, so a
        /// language switch keeps the matching status line.
        /// </summary>
        private int _agentScanState; // 0 scanning, 1 agents found, 2 none found

        private readonly TextBlock _consentLbl;
        /// <summary>
        /// Consent switch, off at start. Each toggle re-runs UpdateInstallEnabled, and that is what
        /// enables Install outside auto-update mode.
        /// </summary>
        private readonly TogglePill _toggleConsent;
        private readonly Button _secBtn;
        private readonly Button _privBtn;

        private readonly Border _stepBadge;
        private readonly TextBlock _stepBadgeTxt;
        private readonly TextBlock _statusTxt;
        private readonly TextBlock _pctTxt;
        private readonly Border _progTrack;
        private readonly Grid _progTrackGrid;
        /// <summary>
        /// Left-aligned fill whose width OnRenderFrame sets each frame from _visualPct. It clips
        /// the shimmer, so the highlight does not show past the filled part.
        /// </summary>
        private readonly Border _progFill;
        private readonly Border _progShimmer;
        /// <summary>
        /// Moves the 72 px shimmer. The start value of -80 parks it just left of the fill until the
        /// render loop positions it.
        /// </summary>
        private readonly TranslateTransform _progShimmerTrans;

        private readonly TextBlock _footInfo;
        private readonly Button _cancelBtn;
        private readonly Button _installBtn;

        /// <summary>
        /// Volatile because the worker thread and the UI thread both read them.
        /// </summary>
        private volatile bool _running;
        /// <summary>
        /// Set only by a successful run. It turns Install into Finish, keeps that button enabled,
        /// and makes chip clicks no-ops.
        /// </summary>
        private volatile bool _finished;
        /// <summary>
        /// The folder of the last run, which Finish launches the server from.
        /// </summary>
        private string _installDir;

        /// <summary>
        /// Percent last posted through UpdateUi. The bar eases toward it, while _pctTxt shows it at
        /// once.
        /// </summary>
        private double _targetPct;
        /// <summary>
        /// Percent the bar currently shows; OnRenderFrame moves it toward _targetPct.
        /// </summary>
        private double _visualPct;
        /// <summary>
        /// ApplyStepBadgeColors reads this mode, so a theme switch repaints the badge in the colors
        /// of the current step.
        /// </summary>
        private int _badgeMode; // 0 ready, 1 active, 2 success, 3 error

        /// <summary>
        /// Builds every element in code, top to bottom: header, hero, folder fields, options, agent
        /// card, consent, progress card and footer. Theme and texts are applied only after all
        /// fields exist, because ApplyTheme and ApplyLocalizedStrings touch nearly all of them.
        /// When overrideDir is not blank, it replaces the resolved install folder.
        /// </summary>
        public InstallerWindow(ThemePalette initialPalette, string overrideDir, bool isAutoUpdateMode)
        {
            // Runs before the first I18n.T call, so every text built below, the title included,
            // comes out in the saved language.
            I18n.TryLoadSavedLang();
            _palette = initialPalette;
            _autoUpdate = isAutoUpdateMode;

            Title = I18n.T("win_title_install");
            // No system frame and a transparent background, so the rounded card with its shadow is
            // the whole visible window. WPF accepts AllowsTransparency only together with
            // WindowStyle.None.
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // A 500 px card plus the 24 px shadow margin on each side, less 2 px, as in
            // UninstallWindow.
            Width = 500 + 46;
            // Height follows the content, so the window grows when agent chips or messages wrap
            // onto more rows.
            SizeToContent = SizeToContent.Height;
            // Hidden until the entrance animation in OnRenderFrame, or the safety timer, raises it
            // to 1.
            Opacity = 0;

            var logo = ThemeHelper.TryLoadAppIcon();
            // The icon is set only when one loads; otherwise WPF's default stays.
            if (logo != null) Icon = logo;

            _cardScale = new ScaleTransform(0.96, 0.96);
            _outerGrid = new Grid
            {
                Margin = new Thickness(24),
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = _cardScale,
            };
            // Shadow opacity comes from the palette and is updated again in ApplyTheme.
            _shadowEffect = new DropShadowEffect
            {
                Color = Colors.Black,
                BlurRadius = 30,
                ShadowDepth = 6,
                Direction = 270,
                Opacity = _palette.ShadowOpacity,
            };
            _shadowBorder = new Border
            {
                CornerRadius = new CornerRadius(24),
                Background = Brushes.Black,
                Effect = _shadowEffect,
            };
            _outerGrid.Children.Add(_shadowBorder);
            _mainBorder = new Border
            {
                CornerRadius = new CornerRadius(24),
                BorderThickness = new Thickness(1),
                ClipToBounds = true,
            };
            // Initial 496 x 640 rect with 23 px corners. The SizeChanged handler below replaces
            // the rect with the grid's real size on the first layout.
            _mainClipGeom = new RectangleGeometry(new Rect(0, 0, 496, 640), 23, 23);
            _mainClipGrid = new Grid { Clip = _mainClipGeom };
            // Keeps the clip equal to the content size and makes the shadow block 2 px taller,
            // matching the top and bottom border pixels. For content 600 px high, the shadow block
            // becomes 602.
            _mainClipGrid.SizeChanged += (s, e) =>
            {
                _mainClipGeom.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
                _shadowBorder.Height = e.NewSize.Height + 2;
            };
            StackPanel root = new StackPanel { Orientation = Orientation.Vertical };

            // The transparent background makes empty parts of the header hit-testable, so they
            // receive the mouse-down that drags the window.
            Grid headerBar = new Grid
            {
                Height = 46,
                Background = Brushes.Transparent,
                Margin = new Thickness(24, 10, 20, 0),
            };
            // DragMove throws when the left button is no longer down, so the state check and the
            // catch keep a quick click from raising an exception.
            headerBar.MouseLeftButtonDown += (s, e) =>
            {
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    try { DragMove(); } catch { }
                }
            };
            StackPanel leftSide = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            _miniSpark = new PathShape
            {
                Data = BrandArtFactory.CreateSparkleGeometry(5),
                Margin = new Thickness(0, 0, 7, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };
            _headerBrandTxt = NewText(I18n.T("installer_title"), 12.5, FontWeights.SemiBold);
            _headerBrandTxt.VerticalAlignment = VerticalAlignment.Center;
            // Shows the same version string that CreateShortcutsAndRegistry writes as
            // DisplayVersion.
            _headerVerTxt = NewText(" · v1.1.17", 12, FontWeights.Normal);
            _headerVerTxt.VerticalAlignment = VerticalAlignment.Center;
            leftSide.Children.Add(_miniSpark);
            leftSide.Children.Add(_headerBrandTxt);
            leftSide.Children.Add(_headerVerTxt);

            StackPanel rightSide = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // Shows the current language code in capitals. ApplyLocalizedStrings rewrites it after
            // a language change.
            _langBtn = UiKit.CreatePillButton(I18n.CurrentLang.ToUpperInvariant() + " ▾", false);
            _langBtn.Padding = new Thickness(9, 4, 9, 4);
            _langBtn.Height = 26;
            _langBtn.FontSize = 11;
            _langBtn.Margin = new Thickness(0, 0, 8, 0);
            _langBtn.VerticalAlignment = VerticalAlignment.Center;
            _langBtn.Click += OnLangClick;
            UiKit.AttachSecondaryHover(_langBtn, () => _palette);
            _closeBtn = UiKit.CreateRoundIconButton("×");
            _closeBtn.VerticalAlignment = VerticalAlignment.Center;
            // A click is ignored while a run is going. The Closing handler also refuses other
            // close requests during a run.
            _closeBtn.Click += (s, e) => { if (!_running) Close(); };
            UiKit.AttachIconHover(_closeBtn, () => _palette, isClose: true);
            rightSide.Children.Add(_langBtn);
            rightSide.Children.Add(_closeBtn);
            headerBar.Children.Add(leftSide);
            headerBar.Children.Add(rightSide);
            root.Children.Add(headerBar);

            // Hero: the product name in the "da ni" gradient, with a line that follows the run.
            StackPanel hero = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 4, 24, 12) };
            // The brand name is a fixed string, not a localized key, so ApplyLocalizedStrings
            // leaves it alone. Its gradient fill comes from ApplyTheme.
            _heroTitleTxt = NewText("SolmeTor", 24, FontWeights.Bold);
            // A glint on a soft halo sits after the name, like the splash's landed star.
            _heroHalo = new System.Windows.Shapes.Ellipse { Width = 30, Height = 30 };
            // Glint cross drawn over a halo. ApplyTheme fills both, and the grid holding them
            // centers them on each other.
            _heroGlint = new PathShape
            {
                Data = BrandArtFactory.CreateGlintCrossGeometry(9),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            Grid glint = new Grid { Margin = new Thickness(2, 0, 0, 10), VerticalAlignment = VerticalAlignment.Center };
            glint.Children.Add(_heroHalo);
            glint.Children.Add(_heroGlint);
            StackPanel heroHead = new StackPanel { Orientation = Orientation.Horizontal };
            heroHead.Children.Add(_heroTitleTxt);
            heroHead.Children.Add(glint);
            // The subtitle follows the run: ApplyLocalizedStrings and OnInstallClick swap it
            // between the ready, deploying, done and failed texts.
            _heroSubTxt = NewText(I18n.T("hero_subtitle"), 12, FontWeights.Normal);
            _heroSubTxt.TextWrapping = TextWrapping.Wrap;
            _heroSubTxt.Margin = new Thickness(0, 3, 0, 0);
            hero.Children.Add(heroHead);
            hero.Children.Add(_heroSubTxt);
            root.Children.Add(hero);

            // Folders: both start filled in, so a plain click on Install needs no typing.
            StackPanel fields = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 0, 24, 10) };
            _dirLbl = NewText(I18n.T("dir_label"), 12, FontWeights.SemiBold);
            // A non-blank override wins; otherwise UiKit.ResolveTargetInstallDir(null) supplies
            // the default folder.
            _dirBox = NewPathBox(!string.IsNullOrWhiteSpace(overrideDir) ? overrideDir : UiKit.ResolveTargetInstallDir(null));
            _dirPill = NewPathPill(_dirBox);
            _dirBrowseBtn = NewBrowseButton();
            // The key sets the dialog's description, so each field's dialog carries its own
            // prompt.
            _dirBrowseBtn.Click += (s, e) => BrowseInto(_dirBox, "msg_dialog_browse");
            fields.Children.Add(_dirLbl);
            fields.Children.Add(NewFieldRow(_dirPill, _dirBrowseBtn));

            StackPanel projHead = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 0) };
            _projDirLbl = NewText(I18n.T("proj_dir_label"), 12, FontWeights.SemiBold);
            _projDirHint = NewText(I18n.T("proj_dir_hint"), 11, FontWeights.Normal);
            _projDirHint.Margin = new Thickness(8, 0, 0, 0);
            _projDirHint.VerticalAlignment = VerticalAlignment.Bottom;
            projHead.Children.Add(_projDirLbl);
            projHead.Children.Add(_projDirHint);
            // Prefilled with Documents\solmetor from DefaultProjectDir. ProvisionWorkspace creates
            // the folder during the run.
            _projDirBox = NewPathBox(InstallKit.DefaultProjectDir());
            _projDirPill = NewPathPill(_projDirBox);
            _projBrowseBtn = NewBrowseButton();
            _projBrowseBtn.Click += (s, e) => BrowseInto(_projDirBox, "msg_dialog_proj_browse");
            fields.Children.Add(projHead);
            fields.Children.Add(NewFieldRow(_projDirPill, _projBrowseBtn));
            root.Children.Add(fields);

            StackPanel optsStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 2, 24, 10) };
            _optsDividerTop = new Border { Height = 1 };
            _optsDividerMid = new Border { Height = 1 };
            _optsDividerBot = new Border { Height = 1 };
            // Both option switches start on. SetPalette in ApplyTheme colors them, and
            // TickAnimation in OnRenderFrame animates them.
            _toggleShortcut = new TogglePill(true, _palette);
            _shortcutLbl = NewText(I18n.T("opt_shortcut"), 12.2, FontWeights.Normal);
            _shortcutLbl.VerticalAlignment = VerticalAlignment.Center;
            _toggleLaunch = new TogglePill(true, _palette);
            _launchLbl = NewText(I18n.T("opt_launch"), 12.2, FontWeights.Normal);
            _launchLbl.VerticalAlignment = VerticalAlignment.Center;
            optsStack.Children.Add(_optsDividerTop);
            optsStack.Children.Add(UiKit.CreateToggleRow(_shortcutLbl, _toggleShortcut));
            optsStack.Children.Add(_optsDividerMid);
            optsStack.Children.Add(UiKit.CreateToggleRow(_launchLbl, _toggleLaunch));
            optsStack.Children.Add(_optsDividerBot);
            root.Children.Add(optsStack);

            // Agent integration: filled in by the scan that starts on Loaded.
            _agentCard = new Border
            {
                CornerRadius = new CornerRadius(14),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(14, 10, 14, 10),
                Margin = new Thickness(24, 0, 24, 12),
            };
            StackPanel agentStack = new StackPanel { Orientation = Orientation.Vertical };
            StackPanel agentHead = new StackPanel { Orientation = Orientation.Horizontal };
            _agentLbl = NewText(I18n.T("agent_label"), 12, FontWeights.SemiBold);
            _agentLbl.VerticalAlignment = VerticalAlignment.Center;
            _agentWipTagTxt = NewText(I18n.T("agent_wip_tag"), 10.5, FontWeights.SemiBold);
            _agentWipTag = new Border
            {
                CornerRadius = new CornerRadius(8),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(7, 1.5, 7, 1.5),
                Margin = new Thickness(8, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = _agentWipTagTxt,
            };
            agentHead.Children.Add(_agentLbl);
            agentHead.Children.Add(_agentWipTag);
            // Starts as the scanning text. SetAgentChoices replaces it once the scan posts its
            // result.
            _agentStatusTxt = NewText(I18n.T("agent_scanning"), 11.5, FontWeights.Normal);
            _agentStatusTxt.Margin = new Thickness(0, 6, 0, 6);
            _agentChoices = new WrapPanel { Orientation = Orientation.Horizontal };
            _agentNoteTxt = NewText(I18n.T("agent_wip_note"), 11, FontWeights.Normal);
            _agentNoteTxt.TextWrapping = TextWrapping.Wrap;
            _agentNoteTxt.Margin = new Thickness(0, 2, 0, 0);
            agentStack.Children.Add(agentHead);
            agentStack.Children.Add(_agentStatusTxt);
            agentStack.Children.Add(_agentChoices);
            agentStack.Children.Add(_agentNoteTxt);
            _agentCard.Child = agentStack;
            root.Children.Add(_agentCard);

            // Consent: Install stays disabled until the switch is on, except in auto-update mode.
            StackPanel consentStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 0, 24, 8) };
            // Starts off, so Install starts disabled unless auto-update mode is on.
            _toggleConsent = new TogglePill(false, _palette);
            _toggleConsent.Toggled += (s, e) => UpdateInstallEnabled();
            _consentLbl = NewText(I18n.T("consent_agree"), 12, FontWeights.Normal);
            _consentLbl.TextWrapping = TextWrapping.Wrap;
            _consentLbl.VerticalAlignment = VerticalAlignment.Center;
            _consentLbl.Margin = new Thickness(0, 0, 10, 0);
            consentStack.Children.Add(UiKit.CreateToggleRow(_consentLbl, _toggleConsent, new Thickness(0, 2, 0, 4)));
            StackPanel legalRow = new StackPanel { Orientation = Orientation.Horizontal };
            _secBtn = NewLinkButton(I18n.T("sec_btn"));
            // The prefix selects the key family ShowLegal reads: sec_title, sec_1_t, sec_1_d and
            // so on; priv works the same way.
            _secBtn.Click += (s, e) => ShowLegal("sec");
            _privBtn = NewLinkButton(I18n.T("priv_btn"));
            _privBtn.Click += (s, e) => ShowLegal("priv");
            legalRow.Children.Add(_secBtn);
            legalRow.Children.Add(_privBtn);
            consentStack.Children.Add(legalRow);
            root.Children.Add(consentStack);

            StackPanel progStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 4, 24, 18) };
            Grid statusGrid = new Grid();
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _stepBadgeTxt = NewText(I18n.T("badge_ready"), 11, FontWeights.SemiBold);
            _stepBadge = new Border
            {
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(8, 2.5, 8, 2.5),
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = _stepBadgeTxt,
            };
            Grid.SetColumn(_stepBadge, 0);
            _statusTxt = NewText(I18n.T("status_ready"), 12, FontWeights.Normal);
            // Extraction messages end with the entry name, which can be long, so the line is cut
            // with an ellipsis instead of wrapping.
            _statusTxt.TextTrimming = TextTrimming.CharacterEllipsis;
            _statusTxt.VerticalAlignment = VerticalAlignment.Center;
            _statusTxt.Margin = new Thickness(0, 0, 8, 0);
            Grid.SetColumn(_statusTxt, 1);
            _pctTxt = NewText("0%", 12.5, FontWeights.Bold);
            _pctTxt.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(_pctTxt, 2);
            statusGrid.Children.Add(_stepBadge);
            statusGrid.Children.Add(_statusTxt);
            statusGrid.Children.Add(_pctTxt);
            progStack.Children.Add(statusGrid);

            // Track 8 px high. ClipToBounds keeps the fill inside its bounds.
            _progTrack = new Border
            {
                Height = 8,
                CornerRadius = new CornerRadius(4),
                Margin = new Thickness(0, 10, 0, 0),
                ClipToBounds = true
            };
            // Its ActualWidth is the full track width, which OnRenderFrame scales by the percent.
            _progTrackGrid = new Grid { Height = 8 };
            // Starts with zero width. After that, only OnRenderFrame sets its width.
            _progFill = new Border
            {
                CornerRadius = new CornerRadius(4),
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 0,
                ClipToBounds = true
            };
            _progShimmerTrans = new TranslateTransform(-80, 0);
            // A 72 px highlight that stays hidden, at opacity 0, until a run is going and the fill
            // is wider than 12 px.
            _progShimmer = new Border
            {
                Width = 72,
                Height = 8,
                HorizontalAlignment = HorizontalAlignment.Left,
                Opacity = 0,
                RenderTransform = _progShimmerTrans,
                Background = BrandArtFactory.CreateShimmerMask(0.5, 0.5, 180),
            };
            // Because the shimmer sits inside the clipped fill, it does not show over the empty
            // part of the track.
            _progFill.Child = _progShimmer;
            _progTrackGrid.Children.Add(_progFill);
            _progTrack.Child = _progTrackGrid;
            progStack.Children.Add(_progTrack);
            root.Children.Add(progStack);

            Grid footGrid = new Grid { Margin = new Thickness(24, 2, 24, 20) };
            _footInfo = NewText(I18n.T("foot_info"), 11.5, FontWeights.Normal);
            _footInfo.VerticalAlignment = VerticalAlignment.Center;
            footGrid.Children.Add(_footInfo);
            StackPanel footBtns = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            _cancelBtn = UiKit.CreatePillButton(I18n.T("btn_cancel"), false);
            _cancelBtn.Padding = new Thickness(18, 9, 18, 9);
            _cancelBtn.Margin = new Thickness(0, 0, 10, 0);
            // Same rule as the close button: no closing during a run.
            _cancelBtn.Click += (s, e) => { if (!_running) Close(); };
            UiKit.AttachSecondaryHover(_cancelBtn, () => _palette);
            _installBtn = UiKit.CreatePillButton(I18n.T("btn_install"), true);
            _installBtn.Padding = new Thickness(22, 9, 22, 9);
            // One handler serves Install, Finish after success and Retry after a failure; _running
            // and _finished pick the role.
            _installBtn.Click += OnInstallClick;
            footBtns.Children.Add(_cancelBtn);
            footBtns.Children.Add(_installBtn);
            footGrid.Children.Add(footBtns);
            root.Children.Add(footGrid);

            _mainClipGrid.Children.Add(root);
            _mainBorder.Child = _mainClipGrid;
            _outerGrid.Children.Add(_mainBorder);
            Content = _outerGrid;

            // Until the scan reports, only the Skip chip shows and the choice is "skip"; state 0
            // picks the scanning status.
            SetAgentChoices(new List<string>(), 0);
            // Theme, texts and the Install state are applied only now, once every field they touch
            // exists. UpdateInstallEnabled leaves Install disabled because consent starts off,
            // except in auto-update mode.
            ApplyTheme(_palette);
            ApplyLocalizedStrings();
            UpdateInstallEnabled();

            // SystemEvents events are static and keep this window reachable, so the Closed handler
            // removes this subscription.
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
            // Starts the clock and the render loop, arms the fallback timer for the fade-in, and
            // launches the agent scan. In auto-update mode it also queues OnInstallClick at
            // Background priority, which is below Loaded and Render, so the install starts after
            // pending layout and render work.
            Loaded += (s, e) =>
            {
                _clock.Start();
                _entranceStart = _clock.Elapsed.TotalSeconds;
                CompositionTarget.Rendering += OnRenderFrame;
                // The entrance lasts 0.28 s. If frames have not brought the window to full opacity
                // 360 ms after Loaded, this one-shot timer sets opacity and scale to 1 directly.
                DispatcherTimer safetyTimer = new DispatcherTimer();
                safetyTimer.Interval = TimeSpan.FromMilliseconds(360);
                safetyTimer.Tick += (a, args) =>
                {
                    safetyTimer.Stop();
                    if (Opacity < 1.0)
                    {
                        Opacity = 1.0;
                        _cardScale.ScaleX = 1.0;
                        _cardScale.ScaleY = 1.0;
                    }
                };
                safetyTimer.Start();

                // The agent scan reads the disk, so it runs off the UI thread.
                new Thread(() =>
                {
                    // The result goes back through the dispatcher because SetAgentChoices rebuilds
                    // controls. The state is 1 when any agent folder was found and 2 when none
                    // was.
                    List<string> found = InstallKit.DetectAgents();
                    Dispatcher.BeginInvoke(new Action(() => SetAgentChoices(found, found.Count > 0 ? 1 : 2)));
                }) { IsBackground = true }.Start();

                // Auto-update mode starts the install by itself once the window is up.
                if (_autoUpdate) Dispatcher.BeginInvoke(new Action(() => OnInstallClick(this, null)), DispatcherPriority.Background);
            };
            Closing += (s, e) =>
            {
                // Refuses any close request during a run, including requests that do not come
                // through the buttons.
                if (_running) e.Cancel = true;
            };
            Closed += (s, e) =>
            {
                // Detaches both static events, so neither keeps the closed window reachable or
                // keeps calling OnRenderFrame.
                SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
                CompositionTarget.Rendering -= OnRenderFrame;
                _clock.Stop();
            };
        }

        /// <summary>
        /// Shared text factory in Segoe UI. Colors are left unset here because ApplyTheme assigns
        /// them.
        /// </summary>
        private static TextBlock NewText(string text, double size, FontWeight weight)
        {
            return new TextBlock
            {
                Text = text,
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = size,
                FontWeight = weight,
            };
        }

        /// <summary>
        /// Borderless, transparent path box in Consolas; the pill Border around it draws the frame
        /// and the background.
        /// </summary>
        private static TextBox NewPathBox(string text)
        {
            return new TextBox
            {
                Text = text,
                FontFamily = new FontFamily("Consolas"),
                FontSize = 11.5,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
        }

        private static Border NewPathPill(TextBox box)
        {
            return new Border
            {
                CornerRadius = new CornerRadius(11),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(10, 6, 10, 6),
                Child = box,
            };
        }

        /// <summary>
        /// An instance method because its hover lambda reads this window's _palette.
        /// </summary>
        private Button NewBrowseButton()
        {
            Button b = UiKit.CreatePillButton(I18n.T("btn_browse"), false);
            b.Padding = new Thickness(14, 7, 14, 7);
            b.Margin = new Thickness(8, 0, 0, 0);
            UiKit.AttachSecondaryHover(b, () => _palette);
            return b;
        }

        /// <summary>
        /// The pill gets the star column and takes the remaining width; the browse button gets an
        /// auto column sized to its content.
        /// </summary>
        private static Grid NewFieldRow(Border pill, Button browse)
        {
            Grid g = new Grid { Margin = new Thickness(0, 6, 0, 0) };
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(pill, 0);
            Grid.SetColumn(browse, 1);
            g.Children.Add(pill);
            g.Children.Add(browse);
            return g;
        }

        /// <summary>
        /// Zero left padding lines the link text up with the rows above. ApplyTheme gives it the
        /// accent color.
        /// </summary>
        private static Button NewLinkButton(string text)
        {
            Button b = UiKit.CreatePillButton(text, false);
            b.Padding = new Thickness(0, 3, 14, 3);
            b.FontSize = 11.5;
            b.Background = Brushes.Transparent;
            return b;
        }

        /// <summary>
        /// Opens the Forms folder dialog, owned by this window, and writes the chosen folder into
        /// the box. Cancel leaves the box as it was.
        /// </summary>
        private void BrowseInto(TextBox box, string titleKey)
        {
            // Browsing is ignored during a run; the browse buttons are also disabled then.
            if (_running) return;
            using (FormsFolderBrowserDialog dlg = new FormsFolderBrowserDialog())
            {
                dlg.Description = I18n.T(titleKey);
                dlg.ShowNewFolderButton = true;
                // The dialog opens on the current folder only when the typed text normalizes and
                // that folder exists. Otherwise it opens where it would by default.
                string current = InstallKit.TryNormalizeDir(box.Text);
                if (current != null && Directory.Exists(current)) dlg.SelectedPath = current;
                // The WPF window's Win32 handle, wrapped for the Forms ShowDialog overload, makes
                // the dialog modal to this window.
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                if (dlg.ShowDialog(new Win32WindowHandle(hwnd)) == System.Windows.Forms.DialogResult.OK)
                {
                    box.Text = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Rebuilds the agent chips: one per detected agent, then Skip. The first detected agent
        /// is chosen; with none, Skip is. scanState is stored as _agentScanState.
        /// </summary>
        private void SetAgentChoices(List<string> found, int scanState)
        {
            // Both the list and the panel are cleared, so no chip from an earlier call survives.
            _agentChips.Clear();
            _agentChoices.Children.Clear();
            // A copy, so appending Skip leaves the caller's list unchanged.
            List<string> ids = new List<string>(found);
            ids.Add("skip");
            foreach (string id in ids)
            {
                Button chip = UiKit.CreatePillButton(AgentLabel(id), false);
                chip.Tag = id;
                chip.Padding = new Thickness(12, 5, 12, 5);
                chip.Margin = new Thickness(0, 0, 8, 6);
                chip.FontSize = 11.5;
                chip.BorderThickness = new Thickness(1);
                // The handler reads the sender's Tag rather than the loop variable, and it ignores
                // clicks both during and after a run.
                chip.Click += (s, e) =>
                {
                    if (_running || _finished) return;
                    _agentChoice = (string)((Button)s).Tag;
                    StyleAgentChips();
                };
                _agentChips.Add(chip);
                _agentChoices.Children.Add(chip);
            }
            // The first id wins. A found list of gemini gives ids gemini and skip and selects
            // gemini; an empty list selects skip.
            _agentChoice = ids[0];
            _agentScanState = scanState;
            // State 1 shows the scan-done text, 2 the none-found text, and any other value the
            // scanning text.
            _agentStatusTxt.Text = I18n.T(_agentScanState == 1 ? "agent_scan_done" : _agentScanState == 2 ? "agent_none" : "agent_scanning");
            StyleAgentChips();
        }

        private static string AgentLabel(string id)
        {
            if (id == "skip") return I18n.T("agent_skip");
            // Capitalizes the id's first letter, so gemini becomes Gemini; Skip gets its localized
            // key instead.
            return char.ToUpperInvariant(id[0]) + id.Substring(1);
        }

        private void StyleAgentChips()
        {
            foreach (Button chip in _agentChips)
            {
                // Only the chip whose Tag equals _agentChoice gets the pill colors and a border;
                // the others get secondary colors and a transparent border. New brushes are made
                // on each call, so they use the current palette.
                bool on = (string)chip.Tag == _agentChoice;
                chip.Background = new SolidColorBrush(on ? _palette.PillBg : _palette.SecondaryBtnBg);
                chip.BorderBrush = on ? (Brush)new SolidColorBrush(_palette.PillBorder) : Brushes.Transparent;
                chip.Foreground = new SolidColorBrush(on ? _palette.PillText : _palette.SecondaryBtnText);
            }
        }

        /// <summary>
        /// Install needs the consent switch, except in auto-update mode; Finish and Retry stay
        /// clickable.
        /// </summary>
        private void UpdateInstallEnabled()
        {
            // During a run the button stays as OnInstallClick left it, disabled and dimmed.
            if (_running) return;
            // After success, Finish stays enabled even if consent is switched off; auto-update
            // mode needs no consent at all.
            bool enabled = _finished || _autoUpdate || _toggleConsent.IsChecked;
            _installBtn.IsEnabled = enabled;
            _installBtn.Opacity = enabled ? 1.0 : 0.72;
        }

        /// <summary>
        /// The Security Terms ("sec") or Privacy Policy ("priv"): a title and three numbered
        /// sections, closed with btn_close.
        /// </summary>
        private void ShowLegal(string prefix)
        {
            StackPanel body = new StackPanel { Orientation = Orientation.Vertical };
            // Reads keys prefix_i_t and prefix_i_d for i from 1 to 3, for example priv_2_t and
            // priv_2_d. The first heading has no top gap; later headings get 12 px.
            for (int i = 1; i <= 3; i++)
            {
                TextBlock t = NewText(I18n.T(prefix + "_" + i + "_t"), 12.5, FontWeights.SemiBold);
                t.Foreground = new SolidColorBrush(_palette.TextPrimary);
                t.TextWrapping = TextWrapping.Wrap;
                t.Margin = new Thickness(0, i == 1 ? 0 : 12, 0, 4);
                TextBlock d = NewText(I18n.T(prefix + "_" + i + "_d"), 12, FontWeights.Normal);
                d.Foreground = new SolidColorBrush(_palette.TextSecondary);
                d.TextWrapping = TextWrapping.Wrap;
                body.Children.Add(t);
                body.Children.Add(d);
            }
            // No badge and no secondary button, and the returned result is not used.
            ShowCardDialog(I18n.T(prefix + "_title"), null, body, I18n.T("btn_close"), null);
        }

        /// <summary>
        /// A modal card in this window's style. Returns true only when the primary button closed
        /// it; a null badge or secondary text leaves that part out.
        /// </summary>
        private bool ShowCardDialog(string title, string badge, UIElement body, string primaryText, string secondaryText)
        {
            ThemePalette p = _palette;
            // Owned by this window and centered on it. The 48 added to the 440 px card covers the
            // 24 px frame margin on each side.
            Window dlg = new Window
            {
                Owner = this,
                Title = title,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = 440 + 48,
                SizeToContent = SizeToContent.Height,
            };
            StackPanel sp = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 20, 24, 20) };
            TextBlock titleTxt = NewText(title, 16, FontWeights.Bold);
            titleTxt.Foreground = new SolidColorBrush(p.TextPrimary);
            titleTxt.TextWrapping = TextWrapping.Wrap;
            sp.Children.Add(titleTxt);
            // The badge uses the success colors whatever its text.
            if (badge != null)
            {
                TextBlock badgeTxt = NewText(badge, 11, FontWeights.SemiBold);
                badgeTxt.Foreground = new SolidColorBrush(p.BadgeSuccessText);
                sp.Children.Add(new Border
                {
                    CornerRadius = new CornerRadius(8),
                    Background = new SolidColorBrush(p.BadgeSuccessBg),
                    Padding = new Thickness(8, 3, 8, 3),
                    Margin = new Thickness(0, 10, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Child = badgeTxt,
                });
            }
            // Long bodies scroll inside a 340 px area.
            sp.Children.Add(new ScrollViewer
            {
                Content = body,
                MaxHeight = 340,
                Margin = new Thickness(0, 12, 0, 16),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            });
            // Only the primary button's handler sets this to true; closing through the secondary
            // button leaves it false.
            bool result = false;
            StackPanel btns = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            if (secondaryText != null)
            {
                Button secondary = UiKit.CreatePillButton(secondaryText, false);
                secondary.Padding = new Thickness(18, 9, 18, 9);
                secondary.Margin = new Thickness(0, 0, 10, 0);
                secondary.Background = new SolidColorBrush(p.SecondaryBtnBg);
                secondary.Foreground = new SolidColorBrush(p.SecondaryBtnText);
                secondary.Click += (s, e) => dlg.Close();
                UiKit.AttachSecondaryHover(secondary, () => p);
                btns.Children.Add(secondary);
            }
            Button primary = UiKit.CreatePillButton(primaryText, true);
            primary.Padding = new Thickness(22, 9, 22, 9);
            primary.Background = new LinearGradientBrush(p.PrimaryBtnStart, p.PrimaryBtnEnd, 12);
            primary.Foreground = new SolidColorBrush(p.PrimaryBtnText);
            primary.Click += (s, e) => { result = true; dlg.Close(); };
            btns.Children.Add(primary);
            sp.Children.Add(btns);

            // Shadow block and surface card stacked in one cell, built the same way as the main
            // window's card.
            Grid frame = new Grid { Margin = new Thickness(24) };
            frame.Children.Add(new Border
            {
                CornerRadius = new CornerRadius(18),
                Background = Brushes.Black,
                Effect = new DropShadowEffect { Color = Colors.Black, BlurRadius = 26, ShadowDepth = 5, Direction = 270, Opacity = p.ShadowOpacity },
            });
            frame.Children.Add(new Border
            {
                CornerRadius = new CornerRadius(18),
                Background = new SolidColorBrush(p.SurfaceBg),
                BorderBrush = new SolidColorBrush(p.CardStrongBorder),
                BorderThickness = new Thickness(1),
                Child = sp,
            });
            // The whole card drags the dialog. The catch covers DragMove's exception when the
            // button is already up.
            frame.MouseLeftButtonDown += (s, e) => { try { dlg.DragMove(); } catch { } };
            dlg.Content = frame;
            // ShowDialog blocks until the card closes, so result holds its final value when it is
            // returned.
            dlg.ShowDialog();
            return result;
        }

        private void ApplyTheme(ThemePalette p)
        {
            // Stores the palette first, because StyleAgentChips and ApplyStepBadgeColors below
            // read _palette rather than p.
            _palette = p;
            _shadowEffect.Opacity = p.ShadowOpacity;
            _mainBorder.Background = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(p.BgTop, 0.0),
                    new GradientStop(p.BgMid, 0.5),
                    new GradientStop(p.BgBot, 1.0),
                },
            };
            _mainBorder.BorderBrush = new SolidColorBrush(p.CardBorder);

            _miniSpark.Fill = BrandArtFactory.CreateSparkGradient(p);
            _headerBrandTxt.Foreground = new SolidColorBrush(p.TextSecondary);
            _headerVerTxt.Foreground = new SolidColorBrush(p.TextMuted);
            _langBtn.Background = new SolidColorBrush(p.SecondaryBtnBg);
            _langBtn.Foreground = new SolidColorBrush(p.SecondaryBtnText);
            _closeBtn.Background = Brushes.Transparent;
            _closeBtn.Foreground = new SolidColorBrush(p.TextMuted);

            _heroTitleTxt.Foreground = BrandArtFactory.CreateDaniGradient(p);
            _heroHalo.Fill = new RadialGradientBrush(p.HaloCenter, p.HaloMid);
            _heroGlint.Fill = BrandArtFactory.CreateSparkGradient(p);
            _heroSubTxt.Foreground = new SolidColorBrush(p.TextSecondary);

            foreach (TextBlock lbl in new TextBlock[] { _dirLbl, _projDirLbl, _agentLbl })
            {
                lbl.Foreground = new SolidColorBrush(p.TextPrimary);
            }
            _projDirHint.Foreground = new SolidColorBrush(p.TextMuted);
            foreach (Border pill in new Border[] { _dirPill, _projDirPill })
            {
                pill.Background = new SolidColorBrush(p.InputBg);
                pill.BorderBrush = new SolidColorBrush(p.InputBorder);
            }
            foreach (TextBox box in new TextBox[] { _dirBox, _projDirBox })
            {
                box.Foreground = new SolidColorBrush(p.TextPrimary);
                box.CaretBrush = new SolidColorBrush(p.TextPrimary);
            }
            foreach (Button b in new Button[] { _dirBrowseBtn, _projBrowseBtn, _cancelBtn })
            {
                b.Background = new SolidColorBrush(p.SecondaryBtnBg);
                b.Foreground = new SolidColorBrush(p.SecondaryBtnText);
            }

            _optsDividerTop.Background = new SolidColorBrush(p.Divider);
            _optsDividerMid.Background = new SolidColorBrush(p.Divider);
            _optsDividerBot.Background = new SolidColorBrush(p.Divider);
            _shortcutLbl.Foreground = new SolidColorBrush(p.TextPrimary);
            _launchLbl.Foreground = new SolidColorBrush(p.TextPrimary);
            _toggleShortcut.SetPalette(p);
            _toggleLaunch.SetPalette(p);

            _agentCard.Background = new SolidColorBrush(p.CardBg);
            _agentCard.BorderBrush = new SolidColorBrush(p.CardBorder);
            _agentWipTag.Background = new SolidColorBrush(p.PillBg);
            _agentWipTag.BorderBrush = new SolidColorBrush(p.PillBorder);
            _agentWipTagTxt.Foreground = new SolidColorBrush(p.PillText);
            _agentStatusTxt.Foreground = new SolidColorBrush(p.TextSecondary);
            _agentNoteTxt.Foreground = new SolidColorBrush(p.TextMuted);
            // Chips are recolored through StyleAgentChips, so the selected chip keeps its
            // highlight in the new palette.
            StyleAgentChips();

            _consentLbl.Foreground = new SolidColorBrush(p.TextPrimary);
            _toggleConsent.SetPalette(p);
            _secBtn.Foreground = new SolidColorBrush(p.AccentBlue);
            _privBtn.Foreground = new SolidColorBrush(p.AccentBlue);

            _statusTxt.Foreground = new SolidColorBrush(p.TextSecondary);
            _pctTxt.Foreground = new SolidColorBrush(p.TextPrimary);
            _progTrack.Background = new SolidColorBrush(p.CardSoftBg);
            // Gradient at angle 0, so it runs horizontally along the fill.
            _progFill.Background = new LinearGradientBrush(p.ToggleOnStart, p.ToggleOnEnd, 0.0);
            // Badge colors follow _badgeMode, so the current step keeps its meaning after a theme
            // switch.
            ApplyStepBadgeColors();

            _footInfo.Foreground = new SolidColorBrush(p.TextMuted);
            _installBtn.Background = new LinearGradientBrush(p.PrimaryBtnStart, p.PrimaryBtnEnd, 12);
            _installBtn.Foreground = new SolidColorBrush(p.PrimaryBtnText);
        }

        private void ApplyStepBadgeColors()
        {
            // Mode 1 is active, 2 success and 3 error. Any other value, including the initial 0,
            // falls through to the ready colors.
            if (_badgeMode == 1)
            {
                _stepBadge.Background = new SolidColorBrush(_palette.BadgeActiveBg);
                _stepBadgeTxt.Foreground = new SolidColorBrush(_palette.BadgeActiveText);
                return;
            }
            if (_badgeMode == 2)
            {
                _stepBadge.Background = new SolidColorBrush(_palette.BadgeSuccessBg);
                _stepBadgeTxt.Foreground = new SolidColorBrush(_palette.BadgeSuccessText);
                return;
            }
            if (_badgeMode == 3)
            {
                _stepBadge.Background = new SolidColorBrush(_palette.BadgeErrorBg);
                _stepBadgeTxt.Foreground = new SolidColorBrush(_palette.BadgeErrorText);
                return;
            }
            _stepBadge.Background = new SolidColorBrush(_palette.BadgeReadyBg);
            _stepBadgeTxt.Foreground = new SolidColorBrush(_palette.BadgeReadyText);
        }

        private void UpdateUi(int pct, string msg, string badgeLabel, int badgeMode)
        {
            // May be called from the worker thread; the last update posted wins.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs on the UI thread. Only the target moves here: OnRenderFrame eases the bar
                // toward it, while the percent text jumps at once.
                _targetPct = pct;
                _pctTxt.Text = pct + "%";
                // An empty message keeps the current status line. An empty badge label keeps both
                // the badge text and the mode, so badgeMode has no effect without a label.
                if (!string.IsNullOrEmpty(msg)) _statusTxt.Text = msg;
                if (!string.IsNullOrEmpty(badgeLabel))
                {
                    _badgeMode = badgeMode;
                    _stepBadgeTxt.Text = badgeLabel;
                    ApplyStepBadgeColors();
                }
            }));
        }

        private void OnRenderFrame(object sender, EventArgs e)
        {
            // Called once per rendered frame through CompositionTarget.Rendering. dt is clamped to
            // 1–50 ms, so after a 200 ms stall the animations advance as if only 50 ms had passed.
            double now = _clock.Elapsed.TotalSeconds;
            double dt = Math.Max(0.001, Math.Min(0.05, now - _lastFrameTime));
            _lastFrameTime = now;

            if (_entranceStart >= 0 && Opacity < 1.0)
            {
                // Fades and zooms over 0.28 s from Loaded: opacity follows the eased value, and
                // scale goes from 0.96 to 1.0. Once t reaches 1, opacity is 1 and this block stops
                // running.
                double t = (now - _entranceStart) / 0.28;
                double eased = t >= 1.0 ? 1.0 : ThemeHelper.EaseOutCubic(t);
                Opacity = eased;
                _cardScale.ScaleX = 0.96 + eased * 0.04;
                _cardScale.ScaleY = 0.96 + eased * 0.04;
            }

            // Toggle knobs animate on the same clamped frame time.
            _toggleShortcut.TickAnimation(dt);
            _toggleLaunch.TickAnimation(dt);
            _toggleConsent.TickAnimation(dt);

            if (Math.Abs(_visualPct - _targetPct) > 0.05)
            {
                // Each frame covers min(1, 10·dt) of the gap. At about 60 frames a second dt is
                // near 0.0167, so going from 18 to 80 the first frame moves about 10.3 points. The
                // value snaps to the target once within 0.1, and the check above stops moving it
                // within 0.05.
                _visualPct += (_targetPct - _visualPct) * Math.Min(1.0, dt * 10.0);
                if (Math.Abs(_visualPct - _targetPct) < 0.1) _visualPct = _targetPct;
            }

            double trackWidth = _progTrackGrid.ActualWidth;
            // ActualWidth is 0 before the first layout, and then nothing is drawn.
            if (trackWidth > 0)
            {
                double fillW = trackWidth * ThemeHelper.Clamp01(_visualPct / 100.0);
                _progFill.Width = fillW;
                // The shimmer runs only during a run once the fill is wider than 12 px. Its phase
                // repeats every 0.8 s (1.25 cycles a second) and slides it from -72, fully left of
                // the fill, to fillW. With fillW 200 and phase 0.5, X is -72 + 0.5 × 272 = 64.
                if (_running && fillW > 12)
                {
                    _progShimmer.Opacity = 0.85;
                    double shimPhase = (now * 1.25) % 1.0;
                    _progShimmerTrans.X = -72 + (shimPhase * (fillW + 72));
                }
                else
                {
                    _progShimmer.Opacity = 0;
                }
            }
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only General and Color changes are checked for a light or dark switch. The check is
            // posted to the window's dispatcher because it touches controls.
            if (e.Category == UserPreferenceCategory.General || e.Category == UserPreferenceCategory.Color)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool nowDark = ThemeHelper.IsWindowsDarkTheme();
                    // A new palette is built only when the dark flag differs from the current
                    // palette's.
                    if (nowDark != _palette.IsDark) ApplyTheme(ThemePalette.Create(nowDark));
                }));
            }
        }

        private void OnLangClick(object sender, RoutedEventArgs e)
        {
            if (_running) return;
            // The menu calls back after a pick, so every text is rewritten in the new language.
            I18n.ShowLanguageMenu(_langBtn, _palette, () => ApplyLocalizedStrings());
        }

        private void ApplyLocalizedStrings()
        {
            // Rewrites every localizable text. The agent status and chip labels are derived again
            // from _agentScanState and from each chip's Tag.
            _langBtn.Content = I18n.CurrentLang.ToUpperInvariant() + " ▾";
            Title = I18n.T("win_title_install");
            _headerBrandTxt.Text = I18n.T("installer_title");
            _dirLbl.Text = I18n.T("dir_label");
            _projDirLbl.Text = I18n.T("proj_dir_label");
            _projDirHint.Text = I18n.T("proj_dir_hint");
            _dirBrowseBtn.Content = I18n.T("btn_browse");
            _projBrowseBtn.Content = I18n.T("btn_browse");
            _shortcutLbl.Text = I18n.T("opt_shortcut");
            _launchLbl.Text = I18n.T("opt_launch");
            _agentLbl.Text = I18n.T("agent_label");
            _agentWipTagTxt.Text = I18n.T("agent_wip_tag");
            _agentNoteTxt.Text = I18n.T("agent_wip_note");
            _agentStatusTxt.Text = I18n.T(_agentScanState == 1 ? "agent_scan_done" : _agentScanState == 2 ? "agent_none" : "agent_scanning");
            foreach (Button chip in _agentChips) chip.Content = AgentLabel((string)chip.Tag);
            _consentLbl.Text = I18n.T("consent_agree");
            _secBtn.Content = I18n.T("sec_btn");
            _privBtn.Content = I18n.T("priv_btn");
            _footInfo.Text = I18n.T("foot_info");

            // As in UninstallWindow, the run owns the status texts while it goes.
            if (!_running)
            {
                _cancelBtn.Content = I18n.T("btn_cancel");
                // Outside a run, the texts depend only on _finished: the finished texts, or the
                // ready texts with the Install label.
                if (_finished)
                {
                    _heroSubTxt.Text = I18n.T("hero_done");
                    _statusTxt.Text = I18n.T("step_done");
                    _stepBadgeTxt.Text = I18n.T("badge_complete");
                    _installBtn.Content = I18n.T("btn_finish");
                }
                else
                {
                    _heroSubTxt.Text = I18n.T("hero_subtitle");
                    _statusTxt.Text = I18n.T("status_ready");
                    _stepBadgeTxt.Text = I18n.T("badge_ready");
                    _installBtn.Content = I18n.T("btn_install");
                }
            }
        }

        /// <summary>
        /// Covers the header buttons, folder fields, browse buttons and toggles. The Install button
        /// and the agent chips are handled elsewhere; the chips use their own _running check.
        /// </summary>
        private void SetInputsEnabled(bool enabled)
        {
            _langBtn.IsEnabled = enabled;
            _closeBtn.IsEnabled = enabled;
            _cancelBtn.IsEnabled = enabled;
            _dirBox.IsEnabled = enabled;
            _projDirBox.IsEnabled = enabled;
            _dirBrowseBtn.IsEnabled = enabled;
            _projBrowseBtn.IsEnabled = enabled;
            _toggleShortcut.IsInteractive = enabled;
            _toggleLaunch.IsInteractive = enabled;
            _toggleConsent.IsInteractive = enabled;
        }

        private void OnInstallClick(object sender, RoutedEventArgs e)
        {
            // A click while the worker runs does nothing.
            if (_running) return;
            if (_finished)
            {
                // Finish role: launches the server from the completed run's folder when the launch
                // switch is on, then closes.
                if (_toggleLaunch.IsChecked) InstallKit.LaunchServer(_installDir);
                Close();
                return;
            }

            // Both folders must normalize to a rooted full path. Otherwise a warning shows, and
            // nothing has been changed yet.
            string installDir = InstallKit.TryNormalizeDir(_dirBox.Text);
            if (installDir == null)
            {
                WpfMessageBox.Show(this, I18n.T("msg_invalid_dir"), I18n.T("installer_title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string projectDir = InstallKit.TryNormalizeDir(_projDirBox.Text);
            if (projectDir == null)
            {
                WpfMessageBox.Show(this, I18n.T("msg_invalid_proj_dir"), I18n.T("installer_title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Auto-update mode asks nothing: no consent and no reinstall question.
            if (!_autoUpdate)
            {
                // Without consent the click does nothing, in line with the disabled button.
                if (!_toggleConsent.IsChecked) return;
                // A folder that already holds SolmeTorServer.exe or SolmeTorUninstall.exe counts
                // as an existing install and needs confirming. Cancel, or closing the card, stops
                // here.
                if (InstallKit.IsInstalledIn(installDir))
                {
                    TextBlock body = NewText(I18n.T("msg_reinstall_confirm"), 12, FontWeights.Normal);
                    body.Foreground = new SolidColorBrush(_palette.TextSecondary);
                    body.TextWrapping = TextWrapping.Wrap;
                    if (!ShowCardDialog(I18n.T("msg_reinstall_title"), I18n.T("msg_reinstall_keep_badge"), body, I18n.T("btn_reinstall_confirm"), I18n.T("btn_cancel"))) return;
                }
            }

            // Kept for the Finish click, which launches the server from this folder.
            _installDir = installDir;
            // Options are read here on the UI thread and copied into locals, so the worker does
            // not read controls.
            bool desktopShortcut = _toggleShortcut.IsChecked;
            // Auto-update keeps the saved agent: "skip" leaves active_ide as it is.
            string agentChoice = _autoUpdate ? "skip" : _agentChoice;
            // Copied into a local, so the worker's closure reads that local instead of the field.
            bool autoUpdate = _autoUpdate;

            // Set before the worker starts, so close, cancel, language, browse and chip clicks are
            // all refused from here on.
            _running = true;
            SetInputsEnabled(false);
            _installBtn.IsEnabled = false;
            _installBtn.Content = I18n.T("btn_installing");
            _installBtn.Opacity = 0.72;

            // Strings are resolved before the worker starts, so the whole run uses one language.
            string badgePrep = I18n.T("badge_prep");
            string badgeExtract = I18n.T("badge_extract");
            string badgeFinalize = I18n.T("badge_finalize");
            string badgeComplete = I18n.T("badge_complete");
            string badgeError = I18n.T("badge_error");
            string stepKill = I18n.T("step_kill");
            string stepPrep = I18n.T("step_prep");
            string stepExtract = I18n.T("step_extract");
            string stepShortcuts = I18n.T("step_shortcuts");
            string stepProvision = I18n.T("step_provision_agent");
            string stepDone = I18n.T("step_done");
            string stepFail = I18n.T("step_fail");
            string errPrefix = I18n.T("err_install_prefix");
            string heroDone = I18n.T("hero_done");
            string heroFail = I18n.T("hero_fail");
            string btnFinish = I18n.T("btn_finish");
            string btnRetry = I18n.T("btn_retry");

            // The deploying subtitle and the first 6% update go out on the UI thread before the
            // worker starts.
            _heroSubTxt.Text = I18n.T("hero_deploy");
            UpdateUi(6, stepKill, badgePrep, 1);

            // The slow steps run off the UI thread; any exception stops the run and skips the
            // later steps.
            new Thread(() =>
            {
                // Steps in order, each preceded by its progress update: stop the running server,
                // open the payload, extract it at 18–80%, create shortcuts and the registry entry
                // at 84%, and provision the workspace at 92%.
                try
                {
                    // Runs before extraction, so the server is stopped before its files are
                    // overwritten.
                    UiKit.KillRunningServer();
                    UpdateUi(12, stepPrep, badgePrep, 1);
                    // The payload stream is disposed once extraction ends, before the shortcut
                    // step.
                    using (Stream payload = InstallKit.OpenPayload())
                    {
                        UpdateUi(18, stepExtract, badgeExtract, 1);
                        // ExtractPayload reports 18 + done·62/total. With 10 entries, after the
                        // fifth it reports 18 + 31 = 49.
                        InstallKit.ExtractPayload(payload, installDir, (pct, msg) =>
                        {
                            UpdateUi(pct, msg, badgeExtract, 1);
                        });
                    }
                    UpdateUi(84, stepShortcuts, badgeFinalize, 1);
                    InstallKit.CreateShortcutsAndRegistry(installDir, desktopShortcut);
                    UpdateUi(92, stepProvision, badgeFinalize, 1);
                    InstallKit.ProvisionWorkspace(projectDir, agentChoice);

                    // Posted before the completion block below. Dispatcher items of equal priority
                    // run in order, so the 100% state shows before the button turns into Finish.
                    UpdateUi(100, stepDone, badgeComplete, 2);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Back on the UI thread. _running is cleared before UpdateInstallEnabled,
                        // which returns early while it is set; with _finished now true, that call
                        // enables Finish.
                        _running = false;
                        _finished = true;
                        _heroSubTxt.Text = heroDone;
                        // Only language, close and the launch switch come back; the folders and
                        // the other options stay locked. Cancel is collapsed because Finish now
                        // closes the window.
                        _langBtn.IsEnabled = true;
                        _closeBtn.IsEnabled = true;
                        _toggleLaunch.IsInteractive = true;
                        _cancelBtn.Visibility = Visibility.Collapsed;
                        _installBtn.Content = btnFinish;
                        UpdateInstallEnabled();
                        // An update puts the server back as it was and closes by itself.
                        if (autoUpdate)
                        {
                            // Launches the server whatever the launch switch says, and closes
                            // without waiting for Finish.
                            InstallKit.LaunchServer(installDir);
                            Close();
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // An exception from any step lands here, and the remaining steps are skipped.
                    // The text shown is ex.Message, for example the missing-payload message from
                    // OpenPayload.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _running = false;
                        _heroSubTxt.Text = heroFail;
                        // Percent 0 sends the bar easing back to empty, and badge mode 3 applies
                        // the error colors.
                        UpdateUi(0, stepFail + " " + errPrefix + " " + ex.Message, badgeError, 3);
                        // Inputs come back and the button becomes Retry. Because _finished stays
                        // false, the next click runs the whole sequence again; in auto-update mode
                        // the window stays open.
                        SetInputsEnabled(true);
                        _installBtn.Content = btnRetry;
                        UpdateInstallEnabled();
                    }));
                }
            }) { IsBackground = true }.Start();
        }
    }
}
