/*
 * Starts a WPF application that either opens the installer window at once (silent or update flags)
 * or shows a splash window whose callback opens the installer. Command-line arguments choose the
 * mode and an optional install directory, and the Windows dark-theme setting chooses the palette.
 * The app shuts down only when the installer closes, or when the splash closes without having
 * opened it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using WpfAutomation = System.Windows.Automation;
using WpfClipboard = System.Windows.Clipboard;
using WpfMessageBox = System.Windows.MessageBox;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DrawingIcon = System.Drawing.Icon;
using DrawingPoint = System.Drawing.Point;
using FormsApplication = System.Windows.Forms.Application;
using FormsButton = System.Windows.Forms.Button;
using FormsCheckBox = System.Windows.Forms.CheckBox;
using FormsFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using FormsLabel = System.Windows.Forms.Label;
using FormsMessageBox = System.Windows.Forms.MessageBox;
using FormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using FormsMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using FormsMessageBoxOptions = System.Windows.Forms.MessageBoxOptions;
using FormsPanel = System.Windows.Forms.Panel;
using FormsPictureBox = System.Windows.Forms.PictureBox;
using FormsTextBox = System.Windows.Forms.TextBox;
using FormsTimer = System.Windows.Forms.Timer;
using FormsToolTip = System.Windows.Forms.ToolTip;

namespace SelnoLio
{
    static class Program
    {
        /// <summary>
        /// WPF windows must be created on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var app = new System.Windows.Application();
            // Without explicit shutdown, closing the splash before the installer appears could end
            // the application.
            app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            // Follows the Windows dark theme.
            bool isDark = ThemeHelper.IsWindowsDarkTheme();
            var theme = ThemePalette.Create(isDark);

            // Argument parsing
            bool isAutoUpdateMode = false;
            string overrideDir = null;
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // A null argument becomes an empty string; matching uses the lower-cased copy,
                    // while directory values are taken from the original to keep their case.
                    var a = (args[i] ?? "").Trim();
                    var al = a.ToLowerInvariant();
                    if (al == "--auto-update" || al == "--silent" || al == "/silent" || al == "/s" || al == "--quiet" || al == "/quiet")
                    {
                        isAutoUpdateMode = true;
                    }
                    else if (al.StartsWith("--dir="))
                    {
                        // Six characters skip the "--dir=" prefix, so --dir="C:\Apps" yields
                        // C:\Apps.
                        overrideDir = a.Substring(6).Trim().Trim('\"');
                    }
                    else if (al == "--dir" && i + 1 < args.Length)
                    {
                        // The separate form consumes the next argument through ++i; a trailing
                        // --dir with nothing after it is ignored.
                        overrideDir = (args[++i] ?? "").Trim().Trim('\"');
                    }
                }
            }

            // Auto-update mode (--auto-update, --silent and the like) skips the splash.
            if (isAutoUpdateMode)
            {
                var installer = new InstallerWindow(theme, overrideDir, isAutoUpdateMode);
                installer.Closed += (_, __) => app.Shutdown();
                app.MainWindow = installer;
                app.Run(installer);
                return;
            }

            // A normal start by hand: the splash, then the installer.
            bool installerOpened = false;
            IntroSplashWindow splash = new IntroSplashWindow(theme, () =>
            {
                // Set before the splash closes so that its Closed handler does not shut the app
                // down.
                installerOpened = true;
                var installer = new InstallerWindow(
                    ThemePalette.Create(ThemeHelper.IsWindowsDarkTheme()),
                    overrideDir,
                    false);
                installer.Closed += (_, __) => app.Shutdown();
                app.MainWindow = installer;
                installer.Show();
            });
            // The installer's own Closed handler takes over shutdown once it has been opened.
            splash.Closed += (_, __) =>
            {
                if (!installerOpened)
                    app.Shutdown();
            };

            // Blocks until Shutdown is called by one of the Closed handlers.
            app.Run(splash);
        }
    }

}
