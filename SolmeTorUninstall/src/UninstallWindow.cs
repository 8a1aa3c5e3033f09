using System;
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

namespace SelnoLio
{
    internal sealed class UninstallWindow : Window
    {
        private ThemePalette _palette;

        private readonly Stopwatch _clock = new Stopwatch();
        private double _lastFrameTime;
        private double _entranceStart = -1;

        private readonly Grid _outerGrid;
        private readonly ScaleTransform _cardScale;
        private readonly Border _shadowBorder;
        private readonly DropShadowEffect _shadowEffect;
        private readonly Border _mainBorder;
        private readonly Grid _mainClipGrid;
        private readonly RectangleGeometry _mainClipGeom;

        private readonly PathShape _miniSpark;
        private readonly TextBlock _headerBrandTxt;
        private readonly TextBlock _headerVerTxt;
        private readonly Button _langBtn;
        private readonly Button _closeBtn;

        private readonly Border _infoCard;
        private readonly TextBlock _titleTxt;
        private readonly TextBlock _subTxt;
        private readonly Border _pathPill;
        private readonly TextBlock _pathTxt;

        private readonly Border _optsCard;
        private readonly Border _optsDividerTop;
        private readonly Border _optsDividerMid;
        private readonly Border _optsDividerBot;
        private readonly TextBlock _removeDataLbl;
        private readonly TogglePill _toggleRemoveData;
        private readonly TextBlock _removeWorkspaceLbl;
        private readonly TogglePill _toggleRemoveWorkspace;

        private readonly Border _progCard;
        private readonly Border _stepBadge;
        private readonly TextBlock _stepBadgeTxt;
        private readonly TextBlock _statusTxt;
        private readonly Border _pctPill;
        private readonly TextBlock _pctTxt;
        private readonly Border _progTrack;
        private readonly Grid _progTrackGrid;
        private readonly Border _progFill;
        private readonly Border _progShimmer;
        private readonly TranslateTransform _progShimmerTrans;

        private readonly TextBlock _footInfo;
        private readonly Button _cancelBtn;
        private readonly Button _uninstallBtn;

        private readonly string _targetDir;

        /// <summary>
        /// These flags are volatile because the worker thread and the UI thread both read them.
        /// _cleanupScheduled is only touched on the UI thread, so it is not volatile.
        /// </summary>
        private volatile bool _running;
        private volatile bool _finished;
        /// <summary>
        /// This makes sure the self-delete is scheduled at most once per window.
        /// </summary>
        private bool _cleanupScheduled;

        private double _targetPct;
        private double _visualPct;

        /// <summary>
        /// ApplyStepBadgeColors reads this value. Any value other than 1, 2 or 3 is shown with the
        /// ready colors.
        /// </summary>
        private int _badgeMode; // 0 ready, 1 active, 2 success, 3 error

        public UninstallWindow(ThemePalette initialPalette, string overrideTargetDir = null)
        {
            I18n.TryLoadSavedLang();
            _palette = initialPalette;
            _targetDir = UiKit.ResolveTargetInstallDir(overrideTargetDir);

            Title = I18n.T("uni_win_title");
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = System.Windows.Media.Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The card is 470 px wide, plus 46 px for the 24 px margin on each side that leaves
            // room for the shadow (less 2 px).
            Width = 470 + 46;
            SizeToContent = SizeToContent.Height;
            // The window starts invisible and scaled to 0.96. The render loop, or the safety
            // timer, brings it in.
            Opacity = 0;

            var logo = ThemeHelper.TryLoadAppIcon();
            if (logo != null) Icon = logo;

            _cardScale = new ScaleTransform(0.96, 0.96);
            _outerGrid = new Grid
            {
                Margin = new Thickness(24), // room for shadow
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = _cardScale,
            };

            _shadowEffect = new DropShadowEffect
            {
                Color = System.Windows.Media.Colors.Black,
                BlurRadius = 30,
                ShadowDepth = 6,
                Direction = 270,
                Opacity = _palette.ShadowOpacity,
            };

            _shadowBorder = new Border
            {
                CornerRadius = new CornerRadius(24),
                Background = System.Windows.Media.Brushes.Black,
                Effect = _shadowEffect,
            };
            _outerGrid.Children.Add(_shadowBorder);

            _mainBorder = new Border
            {
                CornerRadius = new CornerRadius(24),
                BorderThickness = new Thickness(1),
                ClipToBounds = true,
            };
            // This starting rectangle is replaced by SizeChanged as soon as the grid is laid out.
            // A corner radius of 23 sits just inside the 24 radius of the 1 px border.
            _mainClipGeom = new RectangleGeometry(new Rect(0, 0, 466, 390), 23, 23);
            _mainClipGrid = new Grid { Clip = _mainClipGeom };
            _mainClipGrid.SizeChanged += (s, e) =>
            {
                // The clip tracks the grid's real size, because the window height comes from its
                // content.
                _mainClipGeom.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
                // The shadow border stays 2 px taller than the card, so the shadow's lower edge
                // lines up with the bordered card.
                _shadowBorder.Height = e.NewSize.Height + 2;
            };
            StackPanel root = new StackPanel { Orientation = Orientation.Vertical };

            // Header custom drag top bar
            Grid headerBar = new Grid
            {
                Height = 46,
                Background = System.Windows.Media.Brushes.Transparent,
                Margin = new Thickness(24, 10, 20, 0),
            };
            headerBar.MouseLeftButtonDown += (s, e) =>
            {
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    // DragMove throws if the left button is no longer down when it runs, so that
                    // exception is ignored.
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
            _headerBrandTxt = new TextBlock
            {
                Text = I18n.T("uninstaller_title"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12.5,
                FontWeight = FontWeights.SemiBold,
                VerticalAlignment = VerticalAlignment.Center,
            };
            _headerVerTxt = new TextBlock
            {
                Text = " · v1.1.17",
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12,
                FontWeight = FontWeights.Normal,
                VerticalAlignment = VerticalAlignment.Center,
            };
            leftSide.Children.Add(_miniSpark);
            leftSide.Children.Add(_headerBrandTxt);
            leftSide.Children.Add(_headerVerTxt);

            StackPanel rightSide = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
            };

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
            // Both Close and Cancel do nothing while a run is active. The Closing handler blocks
            // the window from closing as well.
            _closeBtn.Click += (s, e) => { if (!_running) Close(); };
            UiKit.AttachIconHover(_closeBtn, () => _palette, isClose: true);

            rightSide.Children.Add(_langBtn);
            rightSide.Children.Add(_closeBtn);

            headerBar.Children.Add(leftSide);
            headerBar.Children.Add(rightSide);
            root.Children.Add(headerBar);

            _infoCard = new Border
            {
                Margin = new Thickness(24, 6, 24, 12),
                Padding = new Thickness(0),
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
            };
            StackPanel infoStack = new StackPanel { Orientation = Orientation.Vertical };
            _titleTxt = new TextBlock
            {
                Text = I18n.T("uni_title"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 17,
                FontWeight = FontWeights.Bold,
            };
            _subTxt = new TextBlock
            {
                Text = I18n.T("uni_sub"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 5, 0, 12)
            };
            _pathTxt = new TextBlock
            {
                Text = _targetDir,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                FontSize = 11.5,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            _pathPill = new Border
            {
                CornerRadius = new CornerRadius(11),
                BorderThickness = new Thickness(0),
                Padding = new Thickness(12, 8, 12, 8),
                Child = _pathTxt,
            };

            infoStack.Children.Add(_titleTxt);
            infoStack.Children.Add(_subTxt);
            infoStack.Children.Add(_pathPill);
            _infoCard.Child = infoStack;
            root.Children.Add(_infoCard);

            _optsCard = new Border
            {
                Margin = new Thickness(24, 2, 24, 12),
                Padding = new Thickness(0),
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
            };
            StackPanel optsStack = new StackPanel { Orientation = Orientation.Vertical };
            _optsDividerTop = new Border { Height = 1, Margin = new Thickness(0) };
            _optsDividerMid = new Border { Height = 1, Margin = new Thickness(0) };
            _optsDividerBot = new Border { Height = 1, Margin = new Thickness(0) };

            _toggleRemoveData = new TogglePill(false, _palette);
            _removeDataLbl = new TextBlock
            {
                Text = I18n.T("uni_remove_data"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12.2,
                VerticalAlignment = VerticalAlignment.Center,
            };

            _toggleRemoveWorkspace = new TogglePill(false, _palette);
            _removeWorkspaceLbl = new TextBlock
            {
                Text = I18n.T("uni_remove_workspace"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12.2,
                VerticalAlignment = VerticalAlignment.Center,
            };

            optsStack.Children.Add(_optsDividerTop);
            optsStack.Children.Add(UiKit.CreateToggleRow(_removeDataLbl, _toggleRemoveData, new Thickness(0, 10, 0, 10)));
            optsStack.Children.Add(_optsDividerMid);
            optsStack.Children.Add(UiKit.CreateToggleRow(_removeWorkspaceLbl, _toggleRemoveWorkspace, new Thickness(0, 10, 0, 10)));
            optsStack.Children.Add(_optsDividerBot);

            _optsCard.Child = optsStack;
            root.Children.Add(_optsCard);

            _progCard = new Border
            {
                Margin = new Thickness(24, 4, 24, 18),
                Padding = new Thickness(0),
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
            };
            StackPanel progStack = new StackPanel { Orientation = Orientation.Vertical };

            Grid statusGrid = new Grid();
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            _stepBadgeTxt = new TextBlock
            {
                Text = I18n.T("badge_ready"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 11,
                FontWeight = FontWeights.SemiBold,
            };
            _stepBadge = new Border
            {
                CornerRadius = new CornerRadius(8),
                BorderThickness = new Thickness(0),
                Padding = new Thickness(8, 2.5, 8, 2.5),
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = _stepBadgeTxt,
            };
            Grid.SetColumn(_stepBadge, 0);

            _statusTxt = new TextBlock
            {
                Text = I18n.T("uni_status_ready"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12,
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0),
            };
            Grid.SetColumn(_statusTxt, 1);

            _pctTxt = new TextBlock
            {
                Text = "0%",
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 12.5,
                FontWeight = FontWeights.Bold,
            };
            _pctPill = new Border
            {
                BorderThickness = new Thickness(0),
                Background = System.Windows.Media.Brushes.Transparent,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = _pctTxt,
            };
            Grid.SetColumn(_pctPill, 2);

            statusGrid.Children.Add(_stepBadge);
            statusGrid.Children.Add(_statusTxt);
            statusGrid.Children.Add(_pctPill);

            progStack.Children.Add(statusGrid);

            _progTrack = new Border
            {
                Height = 8,
                CornerRadius = new CornerRadius(4),
                Margin = new Thickness(0, 10, 0, 0),
                ClipToBounds = true
            };
            _progTrackGrid = new Grid { Height = 8 };
            _progFill = new Border
            {
                CornerRadius = new CornerRadius(4),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                Width = 0,
                ClipToBounds = true
            };
            _progShimmerTrans = new TranslateTransform(-80, 0);
            _progShimmer = new Border
            {
                Width = 72,
                Height = 8,
                HorizontalAlignment = HorizontalAlignment.Left,
                Opacity = 0,
                RenderTransform = _progShimmerTrans,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 0),
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(System.Windows.Media.Color.FromArgb(0, 255, 255, 255), 0.0),
                        new GradientStop(System.Windows.Media.Color.FromArgb(180, 255, 255, 255), 0.5),
                        new GradientStop(System.Windows.Media.Color.FromArgb(0, 255, 255, 255), 1.0),
                    },
                },
            };
            _progFill.Child = _progShimmer;
            _progTrackGrid.Children.Add(_progFill);

            _progTrack.Child = _progTrackGrid;
            progStack.Children.Add(_progTrack);

            _progCard.Child = progStack;
            root.Children.Add(_progCard);

            Grid footGrid = new Grid
            {
                Margin = new Thickness(24, 2, 24, 20)
            };
            _footInfo = new TextBlock
            {
                Text = I18n.T("foot_info"),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 11.5,
                VerticalAlignment = VerticalAlignment.Center
            };
            footGrid.Children.Add(_footInfo);

            StackPanel footBtns = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            _cancelBtn = UiKit.CreatePillButton(I18n.T("btn_cancel"), false);
            _cancelBtn.Padding = new Thickness(18, 9, 18, 9);
            _cancelBtn.Margin = new Thickness(0, 0, 10, 0);
            _cancelBtn.Click += (s, e) => { if (!_running) Close(); };
            UiKit.AttachSecondaryHover(_cancelBtn, () => _palette);

            _uninstallBtn = UiKit.CreatePillButton(I18n.T("uni_btn_uninstall"), true);
            _uninstallBtn.Padding = new Thickness(22, 9, 22, 9);
            _uninstallBtn.Click += OnUninstallClick;

            footBtns.Children.Add(_cancelBtn);
            footBtns.Children.Add(_uninstallBtn);
            footGrid.Children.Add(footBtns);

            root.Children.Add(footGrid);

            _mainClipGrid.Children.Add(root);
            _mainBorder.Child = _mainClipGrid;
            _outerGrid.Children.Add(_mainBorder);
            Content = _outerGrid;

            ApplyTheme(_palette);
            ApplyLocalizedStrings();

            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
            Loaded += (s, e) =>
            {
                _clock.Start();
                // _entranceStart stays at -1 until this point, so frames rendered before Loaded
                // skip the entrance animation.
                _entranceStart = _clock.Elapsed.TotalSeconds;
                CompositionTarget.Rendering += OnRenderFrame;

                // This is a fallback in case the render loop never finishes the entrance. After
                // 360 ms, a bit longer than the 0.28 s animation, it forces full opacity and
                // scale.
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
            };

            Closing += (s, e) =>
            {
                // Closing is blocked while the worker runs, which also covers Alt+F4. Closing here
                // would unsubscribe the handlers while the worker is still posting updates.
                if (_running) e.Cancel = true;
            };
            Closed += (s, e) =>
            {
                // The static SystemEvents handler must be removed, or the static event keeps this
                // window alive.
                SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
                CompositionTarget.Rendering -= OnRenderFrame;
                _clock.Stop();
                // The install folder is deleted only after a successful uninstall, and only after
                // the window has closed. A failed or cancelled run leaves the folder in place.
                if (_finished && !_cleanupScheduled)
                {
                    _cleanupScheduled = true;
                    UiKit.ScheduleSelfDeleteDir(_targetDir);
                }
            };
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Theme changes arrive in the General or Color category. The event comes on a system
            // thread, so the work is marshalled to the Dispatcher.
            if (e.Category == UserPreferenceCategory.General || e.Category == UserPreferenceCategory.Color)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool nowDark = ThemeHelper.IsWindowsDarkTheme();
                    // The palette is rebuilt only when dark mode actually changes, so repeated
                    // preference events do not restyle the window.
                    if (nowDark != _palette.IsDark) ApplyTheme(ThemePalette.Create(nowDark));
                }));
            }
        }

        private void OnLangClick(object sender, RoutedEventArgs e)
        {
            // The language cannot change during a run. The worker has already captured its
            // strings.
            if (_running) return;
            I18n.ShowLanguageMenu(_langBtn, _palette, () => ApplyLocalizedStrings());
        }

        private void ApplyLocalizedStrings()
        {
            _langBtn.Content = I18n.CurrentLang.ToUpperInvariant() + " ▾";
            Title = I18n.T("uni_win_title");
            _headerBrandTxt.Text = I18n.T("uninstaller_title");
            _headerVerTxt.Text = " · v1.1.17";

            _titleTxt.Text = I18n.T("uni_title");
            _subTxt.Text = I18n.T("uni_sub");
            _removeDataLbl.Text = I18n.T("uni_remove_data");
            _removeWorkspaceLbl.Text = I18n.T("uni_remove_workspace");
            _footInfo.Text = I18n.T("foot_info");

            // The buttons and status are relabeled only when idle. During a run the worker owns
            // those texts, and an error message stays until the next run or a language change.
            if (!_running)
            {
                _cancelBtn.Content = I18n.T("btn_cancel");
                if (_finished)
                {
                    _statusTxt.Text = I18n.T("uni_done");
                    _stepBadgeTxt.Text = I18n.T("badge_complete");
                    _uninstallBtn.Content = I18n.T("btn_finish");
                }
                else
                {
                    _statusTxt.Text = I18n.T("uni_status_ready");
                    _stepBadgeTxt.Text = I18n.T("badge_ready");
                    _uninstallBtn.Content = I18n.T("uni_btn_uninstall");
                }
            }
        }

        /// <summary>
        /// Every brush is recreated from the new palette. Badge colors come from _badgeMode, so the
        /// current step state survives a theme switch.
        /// </summary>
        private void ApplyTheme(ThemePalette p)
        {
            _palette = p;
            _shadowEffect.Opacity = p.ShadowOpacity;
            _mainBorder.Background = new SolidColorBrush(p.SurfaceBg);
            _mainBorder.BorderBrush = new SolidColorBrush(p.CardBorder);

            _miniSpark.Fill = BrandArtFactory.CreateSparkGradient(p);
            _headerBrandTxt.Foreground = new SolidColorBrush(p.TextSecondary);
            _headerVerTxt.Foreground = new SolidColorBrush(p.TextMuted);
            _langBtn.Background = new SolidColorBrush(p.SecondaryBtnBg);
            _langBtn.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _langBtn.Foreground = new SolidColorBrush(p.SecondaryBtnText);

            _closeBtn.Background = System.Windows.Media.Brushes.Transparent;
            _closeBtn.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _closeBtn.Foreground = new SolidColorBrush(p.TextMuted);

            _infoCard.Background = System.Windows.Media.Brushes.Transparent;
            _infoCard.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _titleTxt.Foreground = new SolidColorBrush(p.TextPrimary);
            _subTxt.Foreground = new SolidColorBrush(p.TextSecondary);
            _pathPill.Background = new SolidColorBrush(p.InputBg);
            _pathPill.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _pathTxt.Foreground = new SolidColorBrush(p.TextMuted);

            _optsCard.Background = System.Windows.Media.Brushes.Transparent;
            _optsCard.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _optsDividerTop.Background = new SolidColorBrush(p.Divider);
            _optsDividerMid.Background = new SolidColorBrush(p.Divider);
            _optsDividerBot.Background = new SolidColorBrush(p.Divider);
            _removeDataLbl.Foreground = new SolidColorBrush(p.TextPrimary);
            _toggleRemoveData.SetPalette(p);
            _removeWorkspaceLbl.Foreground = new SolidColorBrush(p.TextPrimary);
            _toggleRemoveWorkspace.SetPalette(p);

            _progCard.Background = System.Windows.Media.Brushes.Transparent;
            _progCard.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _statusTxt.Foreground = new SolidColorBrush(p.TextSecondary);
            _pctPill.Background = System.Windows.Media.Brushes.Transparent;
            _pctPill.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _pctTxt.Foreground = new SolidColorBrush(p.TextPrimary);
            _progTrack.Background = new SolidColorBrush(p.CardSoftBg);
            _progFill.Background = new LinearGradientBrush(p.ToggleOnStart, p.ToggleOnEnd, 0.0);

            ApplyStepBadgeColors();
            _footInfo.Foreground = new SolidColorBrush(p.TextMuted);
            _cancelBtn.Background = new SolidColorBrush(p.SecondaryBtnBg);
            _cancelBtn.BorderBrush = System.Windows.Media.Brushes.Transparent;
            _cancelBtn.Foreground = new SolidColorBrush(p.SecondaryBtnText);

            // The 12 passed here is the gradient angle in degrees.
            _uninstallBtn.Background = new LinearGradientBrush(p.PrimaryBtnStart, p.PrimaryBtnEnd, 12);
            _uninstallBtn.Foreground = new SolidColorBrush(p.PrimaryBtnText);
        }

        private void ApplyStepBadgeColors()
        {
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
            // This may be called from the worker thread, so it posts all its work to the UI
            // thread. Calls are queued in order, so the last update wins. The bar only records the
            // target here, and the render loop animates toward it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _targetPct = pct;
                _pctTxt.Text = pct + "%";
                // A null or empty msg keeps the current status text. A null or empty badgeLabel
                // leaves both the badge text and the badge mode unchanged.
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
            double now = _clock.Elapsed.TotalSeconds;
            // The frame delta is clamped to 1–50 ms, so a stall or the first frame cannot make the
            // animation jump. On the first frame _lastFrameTime is 0, so the clamp gives 50 ms.
            double dt = Math.Max(0.001, Math.Min(0.05, now - _lastFrameTime));
            _lastFrameTime = now;

            if (_entranceStart >= 0 && Opacity < 1.0)
            {
                // The entrance is normalized over 0.28 s. At t=0.5 the cubic ease-out gives 0.875,
                // so opacity is 0.875 and scale is 0.96 + 0.875×0.04 = 0.995.
                double t = (now - _entranceStart) / 0.28;
                if (t >= 1.0)
                {
                    Opacity = 1.0;
                    _cardScale.ScaleX = 1.0;
                    _cardScale.ScaleY = 1.0;
                }
                else
                {
                    double eased = ThemeHelper.EaseOutCubic(t);
                    Opacity = eased;
                    double sc = 0.96 + eased * 0.04;
                    _cardScale.ScaleX = sc;
                    _cardScale.ScaleY = sc;
                }
            }

            _toggleRemoveData.TickAnimation(dt);
            _toggleRemoveWorkspace.TickAnimation(dt);

            if (Math.Abs(_visualPct - _targetPct) > 0.05)
            {
                // The bar moves exponentially toward the target, covering a dt×10 share of the gap
                // each frame. At 16 ms that is 16% per frame, and the Min(1.0, …) keeps it from
                // overshooting.
                _visualPct += (_targetPct - _visualPct) * Math.Min(1.0, dt * 10.0);
                // Once the bar is within 0.1 it snaps to the target, so the easing never creeps
                // along forever in tiny steps.
                if (Math.Abs(_visualPct - _targetPct) < 0.1) _visualPct = _targetPct;
            }

            double trackWidth = _progTrackGrid.ActualWidth;
            // ActualWidth is 0 until layout has run, and nothing is sized before that.
            if (trackWidth > 0)
            {
                double fillW = trackWidth * ThemeHelper.Clamp01(_visualPct / 100.0);
                _progFill.Width = fillW;
                // The shimmer shows only while the run is active and the fill is wider than 12 px.
                // Otherwise the 72 px highlight would cover most of a tiny bar.
                if (_running && fillW > 12)
                {
                    _progShimmer.Opacity = 0.85;
                    // The shimmer sweeps once every 0.8 s. It starts 72 px left of the fill and
                    // ends at the fill's right edge. With fillW=200 at half the cycle, X = -72 +
                    // 0.5×272 = 64.
                    double shimPhase = (now * 1.25) % 1.0;
                    _progShimmerTrans.X = -72 + (shimPhase * (fillW + 72));
                }
                else
                {
                    _progShimmer.Opacity = 0;
                }
            }
        }

        private void OnUninstallClick(object sender, RoutedEventArgs e)
        {
            if (_running) return;
            if (_finished)
            {
                Close();
                return;
            }

            // The toggle states are read here on the UI thread, because the worker thread must not
            // touch the TogglePill controls.
            bool removeData = _toggleRemoveData.IsChecked;
            bool removeWorkspace = _toggleRemoveWorkspace.IsChecked;

            // _running is set before the thread starts. This blocks a second click, the Cancel and
            // close buttons, the language menu and window closing until the worker clears it.
            _running = true;
            _langBtn.IsEnabled = false;
            _uninstallBtn.IsEnabled = false;
            _uninstallBtn.Content = I18n.T("uni_btn_uninstalling");
            _uninstallBtn.Opacity = 0.72;
            _cancelBtn.IsEnabled = false;
            _closeBtn.IsEnabled = false;
            _toggleRemoveData.IsInteractive = false;
            _toggleRemoveWorkspace.IsInteractive = false;

            // Strings are resolved before the worker starts, so the whole run uses one language.
            // The language button is also disabled while the run is going.
            string badgeUninstalling = I18n.T("badge_uninstalling");
            string badgeCleanup = I18n.T("badge_cleanup");
            string badgeComplete = I18n.T("badge_complete");
            string badgeError = I18n.T("badge_error");
            string stepKill = I18n.T("uni_step_kill");
            string stepShortcuts = I18n.T("uni_step_shortcuts");
            string stepFiles = I18n.T("uni_step_files");
            string stepData = I18n.T("uni_step_data");
            string stepWorkspace = I18n.T("uni_step_workspace");
            string msgDone = I18n.T("uni_done");
            string btnFinish = I18n.T("btn_finish");
            string errPrefix = I18n.T("uni_err_prefix");
            string btnRetry = I18n.T("btn_retry");

            UpdateUi(8, stepKill, badgeUninstalling, 1);

            // Runs the slow steps off the UI thread so the render loop keeps animating. Every UI
            // change goes back through the Dispatcher. Any exception stops the run, and the later
            // steps are skipped. Success and failure each end by clearing _running on the UI
            // thread.
            new Thread(() =>
            {
                try
                {
                    UiKit.KillRunningServer();
                    UpdateUi(20, stepShortcuts, badgeUninstalling, 1);
                    UiKit.CleanupShortcutsAndRegistry();
                    UpdateUi(28, stepFiles, badgeUninstalling, 1);
                    // The callback passes its own percentages, which should fall between 28 and 89
                    // so the bar keeps moving forward.
                    UiKit.DeleteInstallFilesKeepSelf(_targetDir, (pct, msg) =>
                    {
                        UpdateUi(pct, msg, badgeUninstalling, 1);
                    });

                    // The workspace is cleaned before the data folder. The progress goes 89 then
                    // 92, so the bar never moves backwards.
                    if (removeWorkspace)
                    {
                        UpdateUi(89, stepWorkspace, badgeCleanup, 1);
                        UiKit.CleanupSolmeTorWorkspace();
                    }

                    if (removeData)
                    {
                        UpdateUi(92, stepData, badgeCleanup, 1);
                        // If deleting the data folder fails, that failure is swallowed, so the run
                        // can still report complete.
                        try
                        {
                            string cacheDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solmetor_standalone");
                            if (Directory.Exists(cacheDir)) Directory.Delete(cacheDir, true);
                        }
                        catch { }
                    }

                    UpdateUi(100, msgDone, badgeComplete, 2);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _running = false;
                        _finished = true;
                        _langBtn.IsEnabled = true;
                        // After success Cancel is hidden and the main button becomes Finish. Its
                        // next click goes to the _finished branch and closes the window.
                        _cancelBtn.Visibility = Visibility.Collapsed;
                        _closeBtn.IsEnabled = true;
                        _uninstallBtn.Content = btnFinish;
                        _uninstallBtn.IsEnabled = true;
                        _uninstallBtn.Opacity = 1.0;
                    }));
                }
                catch (Exception ex)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _running = false;
                        _langBtn.IsEnabled = true;
                        // The percentage target is reset to 0, so the bar animates back to empty.
                        // The message is the localized prefix followed by the exception text.
                        UpdateUi(0, errPrefix + ex.Message, badgeError, 3);
                        _cancelBtn.IsEnabled = true;
                        _closeBtn.IsEnabled = true;
                        _toggleRemoveData.IsInteractive = true;
                        _toggleRemoveWorkspace.IsInteractive = true;
                        // The button now reads retry. A new click reruns every step from the
                        // beginning, using whatever the toggles show at that time.
                        _uninstallBtn.Content = btnRetry;
                        _uninstallBtn.IsEnabled = true;
                        _uninstallBtn.Opacity = 1.0;
                    }));
                }
            }) { IsBackground = true }.Start();
        }
    }
}
