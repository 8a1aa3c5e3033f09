/*
 * Draws an on/off switch as a 46×26 rounded track holding a 20×20 white thumb, where a click flips
 * IsChecked and raises Toggled. What it shows follows _animT, a 0 to 1 progress value that
 * TickAnimation moves toward the checked state on each call. ApplyVisuals turns that value into
 * the thumb offset and track colors from the current ThemePalette, so a caller must keep ticking
 * for a change to appear.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SelnoLio
{
    internal sealed class TogglePill : Border
    {
        private readonly Border _thumb;
        private readonly TranslateTransform _thumbTrans;
        private bool _checked;
        private bool _enabled = true;
        /// <summary>
        /// Animation progress: 0 shows off and 1 shows on. It starts at the initial state, so the
        /// first frame needs no motion.
        /// </summary>
        private double _animT;
        private ThemePalette _palette;

        public event EventHandler Toggled;

        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                // Toggled fires only on a real change. The constructor writes _checked directly,
                // so creating the control raises no event. The new state appears only as
                // TickAnimation moves _animT.
                if (_checked != value)
                {
                    _checked = value;
                    if (Toggled != null) Toggled(this, EventArgs.Empty);
                }
            }
        }

        public bool IsInteractive
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // A dimmed, arrow-cursor pill still shows its state, but the click handler below
                // ignores clicks while _enabled is false.
                Opacity = value ? 1.0 : 0.55;
                Cursor = value ? Cursors.Hand : Cursors.Arrow;
            }
        }

        public TogglePill(bool initialChecked, ThemePalette palette)
        {
            _checked = initialChecked;
            _animT = initialChecked ? 1.0 : 0.0;
            _palette = palette;
            Width = 46;
            Height = 26;
            CornerRadius = new CornerRadius(13);
            BorderThickness = new Thickness(0);
            VerticalAlignment = VerticalAlignment.Center;
            Cursor = Cursors.Hand;
            // An offset of 20 moves the thumb from x 3–23 to x 23–43 inside the 46-wide track,
            // leaving a 3 gap at each end.
            _thumbTrans = new TranslateTransform(_checked ? 20.0 : 0.0, 0.0);
            _thumb = new Border
            {
                Width = 20,
                Height = 20,
                CornerRadius = new CornerRadius(10),
                Background = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
                RenderTransform = _thumbTrans,
                Effect = new DropShadowEffect { Color = Colors.Black, BlurRadius = 6, ShadowDepth = 1, Opacity = 0.22 },
            };
            Child = _thumb;
            MouseLeftButtonUp += delegate(object s, MouseButtonEventArgs e)
            {
                if (!_enabled)
                {
                    return;
                }
                // Marking the click handled keeps a parent row built by UiKit.CreateToggleRow from
                // flipping the state back.
                e.Handled = true;
                IsChecked = !IsChecked;
            };
            ApplyVisuals();
        }

        public void SetPalette(ThemePalette palette)
        {
            _palette = palette;
            ApplyVisuals();
        }

        public void TickAnimation(double dt)
        {
            double target = _checked ? 1.0 : 0.0;
            if (Math.Abs(_animT - target) <= 0.002)
            {
                return;
            }
            // k is the share of the remaining gap closed on this tick, capped at 1. At 60 fps
            // dt≈0.0167 gives k≈0.23, so going from 0 toward 1 _animT becomes about 0.23, then
            // 0.41, and snaps to the target once it is within 0.005.
            double k = Math.Min(1.0, dt * 14.0);
            _animT = _animT + ((target - _animT) * k);
            if (Math.Abs(_animT - target) < 0.005)
            {
                _animT = target;
            }
            ApplyVisuals();
        }

        private void ApplyVisuals()
        {
            double t = ThemeHelper.EaseOutCubic(_animT);
            _thumbTrans.X = t * 20.0;
            Color from = ThemeHelper.LerpColor(_palette.ToggleOffBg, _palette.ToggleOnStart, t);
            Color mid = ThemeHelper.LerpColor(_palette.ToggleOffBg, _palette.ToggleOnEnd, t);
            Background = new LinearGradientBrush(from, mid, 0.0);
            BorderBrush = new SolidColorBrush(ThemeHelper.LerpColor(_palette.ToggleOffBorder, _palette.ToggleOnStart, t));
        }
    }
}
