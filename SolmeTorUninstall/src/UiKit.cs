/*
 * Builds the uninstaller's shared WPF controls and runs its removal steps. The factory methods
 * return toggle rows, round icon buttons and pill buttons whose templates take their colors from
 * the button's own properties, and the Attach methods recolor them on hover from a palette fetched
 * at event time. RunQuietUninstall resolves the install folder, ends the server and other
 * uninstaller processes, clears shortcuts and HKCU entries, deletes files except the running
 * executable, then hands what is left to a hidden cmd.exe loop. Each filesystem, registry and
 * process step catches its own errors, so one failure does not stop the steps after it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace SelnoLio
{
    internal static class UiKit
    {
        public static Grid CreateToggleRow(TextBlock label, TogglePill pill)
        {
            return CreateToggleRow(label, pill, new Thickness(0, 10, 0, 10));
        }

        public static Grid CreateToggleRow(TextBlock label, TogglePill pill, Thickness margin)
        {
            // A Transparent background, unlike a null one, lets the whole row receive clicks,
            // including the empty space beside the label.
            Grid g = new Grid { Margin = margin, Background = Brushes.Transparent, Cursor = System.Windows.Input.Cursors.Hand };
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(label, 0);
            Grid.SetColumn(pill, 1);
            g.Children.Add(label);
            g.Children.Add(pill);
            // Clicks on the pill itself are marked handled by TogglePill, so this handler runs
            // only for clicks elsewhere in the row, and a single click never toggles twice.
            g.MouseLeftButtonUp += delegate
            {
                if (pill.IsInteractive)
                {
                    pill.IsChecked = !pill.IsChecked;
                }
            };
            return g;
        }

        public static Button CreateRoundIconButton(string glyph)
        {
            Button btn = new Button
            {
                Width = 30,
                Height = 30,
                Content = glyph,
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 15,
                FontWeight = FontWeights.Normal,
                Cursor = System.Windows.Input.Cursors.Hand,
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                FocusVisualStyle = null
            };
            // The template replaces the default button chrome. A corner radius of 15 on a 30×30
            // button gives a circle, and the colors come from the button's own properties through
            // template bindings, so hover code only needs to set Background.
            ControlTemplate template = new ControlTemplate(typeof(Button));
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "bd");
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(15));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            content.SetValue(Control.MarginProperty, new Thickness(0, -1, 0, 0));
            border.AppendChild(content);
            template.VisualTree = border;
            btn.Template = template;
            return btn;
        }

        /// <summary>
        /// The palette is fetched on every event, so a theme switch applies on the next hover.
        /// isClose selects the close-button colors. With no palette, entering changes nothing,
        /// while leaving still clears the background. Leaving always sets the foreground to
        /// TextMuted rather than restoring the earlier color.
        /// </summary>
        public static void AttachIconHover(Button btn, Func<ThemePalette> getPalette, bool isClose)
        {
            btn.MouseEnter += delegate
            {
                ThemePalette p = getPalette();
                if (p == null) return;
                btn.Background = new SolidColorBrush(isClose ? p.CloseHoverBg : p.IconHoverBg);
                btn.Foreground = new SolidColorBrush(isClose ? p.CloseHoverFg : p.TextPrimary);
            };
            btn.MouseLeave += delegate
            {
                ThemePalette p = getPalette();
                btn.Background = Brushes.Transparent;
                if (p != null) btn.Foreground = new SolidColorBrush(p.TextMuted);
            };
        }

        /// <summary>
        /// The template binds Padding as well as the colors, so the caller sets Background and
        /// Padding. Primary buttons are Bold and the others SemiBold.
        /// </summary>
        public static Button CreatePillButton(string text, bool isPrimary)
        {
            Button btn = new Button
            {
                Content = text,
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 12.5,
                FontWeight = isPrimary ? FontWeights.Bold : FontWeights.SemiBold,
                Cursor = System.Windows.Input.Cursors.Hand,
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Transparent,
                FocusVisualStyle = null
            };
            ControlTemplate template = new ControlTemplate(typeof(Button));
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "bd");
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(12));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(Control.PaddingProperty));
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content);
            template.VisualTree = border;
            btn.Template = template;
            return btn;
        }

        /// <summary>
        /// The hover color appears only while the button is enabled. Leaving always restores
        /// SecondaryBtnBg, so a button disabled during a hover still returns to its resting color.
        /// </summary>
        public static void AttachSecondaryHover(Button btn, Func<ThemePalette> getPalette)
        {
            btn.MouseEnter += delegate
            {
                ThemePalette p = getPalette();
                if (p != null && btn.IsEnabled)
                {
                    btn.Background = new SolidColorBrush(p.SecondaryBtnHover);
                }
            };
            btn.MouseLeave += delegate
            {
                ThemePalette p = getPalette();
                if (p != null)
                {
                    btn.Background = new SolidColorBrush(p.SecondaryBtnBg);
                }
            };
        }

        /// <summary>
        /// Ends every process named SolmeTorServer, waiting up to 3.5 s for each to exit. It then
        /// ends every other process named SolmeTorUninstall, skipping the current one by id, with a
        /// 2 s wait each, and finally pauses 600 ms before returning. A process that has already
        /// exited or can't be killed is passed over.
        /// </summary>
        public static void KillRunningServer()
        {
            try
            {
                foreach (Process p in Process.GetProcessesByName("SolmeTorServer"))
                {
                    try
                    {
                        p.Kill();
                        p.WaitForExit(3500);
                    }
                    catch { }
                }
            }
            catch { }
            // Also stop any other running uninstaller instance before folders are deleted,
            // so a locked uninstaller exe is not left behind.
            try
            {
                int selfId = Process.GetCurrentProcess().Id;
                foreach (Process p in Process.GetProcessesByName("SolmeTorUninstall"))
                {
                    if (p.Id == selfId) continue;
                    try
                    {
                        p.Kill();
                        p.WaitForExit(2000);
                    }
                    catch { }
                }
            }
            catch { }
            try { Thread.Sleep(600); } catch { }
        }

        /// <summary>
        /// Picks the folder in a fixed order: an existing override, then this executable's own
        /// folder when it holds SolmeTorServer.exe or SolmeTorUninstall.exe, then an existing
        /// InstallLocation from the two HKCU Uninstall keys, then the first nonempty
        /// InstallLocation even if that folder is missing, then LocalAppData\SolmeTor or
        /// SolmeTorStandalone if either is present. When nothing is found it returns the
        /// LocalAppData\SolmeTor path even if that folder is absent.
        /// </summary>
        public static string ResolveTargetInstallDir(string overrideDir = null)
        {
            if (!string.IsNullOrWhiteSpace(overrideDir))
            {
                try
                {
                    // A trailing separator is trimmed, so C:\Apps\SolmeTor\ becomes
                    // C:\Apps\SolmeTor. A malformed override throws here and falls through to the
                    // next source.
                    string o = Path.GetFullPath(overrideDir).TrimEnd('\\', '/');
                    if (Directory.Exists(o)) return o;
                }
                catch { }
            }
            try
            {
                string baseDir = (AppDomain.CurrentDomain.BaseDirectory ?? "").TrimEnd('\\', '/');
                if (!string.IsNullOrEmpty(baseDir))
                {
                    string serverExe = Path.Combine(baseDir, "SolmeTorServer.exe");
                    string uninstallExe = Path.Combine(baseDir, "SolmeTorUninstall.exe");
                    if (File.Exists(serverExe) || File.Exists(uninstallExe)) return baseDir;
                }
            }
            catch { }
            // Query the HKCU Uninstall keys for InstallLocation; fall back to folder probes.
            string fromReg = "";
            string[] uninstallPaths = new string[] {
                @"Software\Microsoft\Windows\CurrentVersion\Uninstall\SolmeTor",
                @"Software\Microsoft\Windows\CurrentVersion\Uninstall\SolmeTorStandalone"
            };
            foreach (string keyPath in uninstallPaths)
            {
                try
                {
                    using (RegistryKey k = Registry.CurrentUser.OpenSubKey(keyPath))
                    {
                        if (k == null) continue;
                        object il = k.GetValue("InstallLocation");
                        if (il != null && !string.IsNullOrWhiteSpace(il.ToString()))
                        {
                            string c = il.ToString().Trim().TrimEnd('\\', '/');
                            if (Directory.Exists(c)) return c;
                            // Keeps the first registry value that names a missing folder as a
                            // fallback, used only when neither key names an existing folder.
                            if (string.IsNullOrEmpty(fromReg)) fromReg = c;
                        }
                    }
                }
                catch { }
            }
            if (!string.IsNullOrEmpty(fromReg)) return fromReg;
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string defaultDir = Path.Combine(appData, "SolmeTor");
            string legacyDir = Path.Combine(appData, "SolmeTorStandalone");
            if (Directory.Exists(defaultDir)) return defaultDir;
            if (Directory.Exists(legacyDir)) return legacyDir;
            return defaultDir;
        }

        /// <summary>
        /// Removes desktop shortcuts, Start menu folders, the two HKCU Uninstall keys, the Run
        /// values and the .gemini plugin folders under both the SolmeTor and SolmeTor Standalone
        /// names. Missing items are not errors: the false throw-on-missing arguments and the
        /// per-item catches let every removal run even when earlier ones fail. Because the
        /// Uninstall keys hold InstallLocation, ResolveTargetInstallDir must run before this.
        /// </summary>
        public static void CleanupShortcutsAndRegistry()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string[] shortcutNames = new string[] { "SolmeTor.lnk", "SolmeTor Standalone.lnk" };
            foreach (string n in shortcutNames)
            {
                try
                {
                    string p = Path.Combine(desktop, n);
                    if (File.Exists(p)) File.Delete(p);
                }
                catch { }
            }
            string programs = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            string[] startMenu = new string[] { "SolmeTor", "SolmeTor Standalone" };
            foreach (string n in startMenu)
            {
                try
                {
                    string d = Path.Combine(programs, n);
                    if (Directory.Exists(d)) Directory.Delete(d, true);
                }
                catch { }
            }
            string[] regKeys = new string[] {
                @"Software\Microsoft\Windows\CurrentVersion\Uninstall\SolmeTor",
                @"Software\Microsoft\Windows\CurrentVersion\Uninstall\SolmeTorStandalone"
            };
            foreach (string keyPath in regKeys)
            {
                try
                {
                    Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
                }
                catch { }
            }
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (k != null)
                    {
                        k.DeleteValue("SolmeTor", false);
                        k.DeleteValue("SolmeTorStandalone", false);
                    }
                }
            }
            catch { }
            try
            {
                string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string[] mcpAlternates = new string[] { "solmetor", "solmetor-standalone" };
                foreach (string mName in mcpAlternates)
                {
                    try
                    {
                        string mcp = Path.Combine(userProfile, ".gemini", "config", "plugins", mName);
                        if (Directory.Exists(mcp)) Directory.Delete(mcp, true);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts a hidden cmd.exe that keeps deleting the install folder and, when this executable
        /// runs from the temp folder, the executable itself, because neither can be removed while
        /// this process holds them. The command makes up to 15 rounds and exits once the checked
        /// paths are gone. Between rounds it pings localhost twice, a pause of roughly one second.
        /// This method returns right after starting cmd and does not wait for it.
        /// </summary>
        public static void ScheduleSelfDeleteDir(string targetDir)
        {
            try
            {
                string safeDir = "";
                if (!string.IsNullOrWhiteSpace(targetDir))
                {
                    safeDir = Path.GetFullPath(targetDir).TrimEnd('\\', '/');
                    // Paths shorter than 10 characters are dropped, so C:\ (3) or C:\Users (8)
                    // never reach rd. A folder that no longer exists is dropped too.
                    if (safeDir.Length < 10 || !Directory.Exists(safeDir))
                    {
                        safeDir = "";
                    }
                }
                string selfPath = "";
                bool selfInTemp = false;
                try
                {
                    selfPath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string temp = Path.GetFullPath(Path.GetTempPath()).TrimEnd('\\', '/');
                    selfInTemp = selfPath.StartsWith(temp + "\\", StringComparison.OrdinalIgnoreCase);
                }
                catch { }
                // With no folder to remove and no temp copy of the executable, cmd would have
                // nothing to do.
                if (string.IsNullOrEmpty(safeDir) && !selfInTemp)
                {
                    return;
                }
                StringBuilder delCmd = new StringBuilder();
                if (!string.IsNullOrEmpty(safeDir))
                {
                    // Delete the uninstaller executable first
                    string uninstallerPath = Path.Combine(safeDir, "SolmeTorUninstall.exe");
                    delCmd.Append("del /f /q \"").Append(uninstallerPath).Append("\" >nul 2>&1 & ");
                    
                    // Recursively remove the rest of the install directory
                    delCmd.Append("rd /s /q \"").Append(safeDir).Append("\" >nul 2>&1 & ");
                }
                if (selfInTemp && !string.IsNullOrEmpty(selfPath))
                {
                    delCmd.Append("del /f /q \"").Append(selfPath).Append("\" >nul 2>&1 & ");
                }
                // Stop retrying once the folder and the temporary executable are gone
                string verifier = !string.IsNullOrEmpty(safeDir)
                    ? "(if not exist \"" + safeDir + "\"" + (selfInTemp ? " if not exist \"" + selfPath + "\"" : "") + " exit /b 0)"
                    : "(if not exist \"" + selfPath + "\" exit /b 0)";
                // Example for C:\Apps\SolmeTor run from outside temp: each round deletes
                // C:\Apps\SolmeTor\SolmeTorUninstall.exe, runs rd on the folder, exits with 0 if
                // the folder no longer exists, and otherwise waits and repeats. The >nul 2>&1
                // redirects keep failures silent. %i takes a single percent sign because it runs
                // from a /c command line rather than a batch file.
                string full = "/c for /L %i in (1,1,15) do (" + delCmd.ToString() + verifier + " & ping -n 2 127.0.0.1 >nul)";
                // The working directory is the temp folder, so cmd's own current directory never
                // sits inside the folder it is deleting.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = full,
                    WorkingDirectory = Path.GetTempPath(),
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
            }
            catch { }
        }

        /// <summary>
        /// Deletes every file under targetDir except the running executable, reports progress, and
        /// prunes empty folders. When the executable is outside targetDir, it also deletes the
        /// folder itself and schedules a cmd cleanup. When the executable is inside, its file and
        /// folder are left for the caller's ScheduleSelfDeleteDir. A null or missing targetDir does
        /// nothing.
        /// </summary>
        public static void DeleteInstallFilesKeepSelf(string targetDir, Action<int, string> progressCb)
        {
            if (string.IsNullOrWhiteSpace(targetDir) || !Directory.Exists(targetDir)) return;
            string selfPath = "";
            try { selfPath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location); } catch { }
            var all = new System.Collections.Generic.List<string>();
            try { all.AddRange(Directory.GetFiles(targetDir, "*", SearchOption.AllDirectories)); } catch { }
            // A floor of 1 keeps the progress division defined. With no files the loop never runs,
            // so nothing is reported.
            int total = Math.Max(1, all.Count);
            int done = 0;
            foreach (string file in all)
            {
                done++;
                try
                {
                    if (!string.IsNullOrEmpty(selfPath) && string.Equals(Path.GetFullPath(file), selfPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Clearing attributes first lets read-only files be deleted. Each file then
                    // gets 8 tries with 100 ms between them, at most 700 ms of waiting, before it
                    // is left in place.
                    File.SetAttributes(file, FileAttributes.Normal);
                    for (int attempt = 0; attempt < 8; attempt++)
                    {
                        try
                        {
                            File.Delete(file);
                            break;
                        }
                        catch
                        {
                            if (attempt < 7) Thread.Sleep(100);
                        }
                    }
                }
                catch { }
                // Progress goes out every 20 files and on the last one, skipped files included,
                // and maps into 28–86. With 50 of 100 done: 28 + 50*58/100 = 57. On the last file:
                // 28 + 58 = 86.
                if (progressCb != null && (done % 20 == 0 || done == total))
                {
                    int bar = 28 + (int)((done * 58.0) / total);
                    progressCb(Math.Min(86, bar), I18n.T("uni_deleting_prefix") + " (" + done + "/" + total + "): " + Path.GetFileName(file));
                }
            }
            // Remove empty directories, deepest first. Enumeration can fail on reparse points,
            // so the whole sweep is guarded.
            try
            {
                string[] dirs = Directory.GetDirectories(targetDir, "*", SearchOption.AllDirectories);
                // Sorting by path length, longest first, puts each folder before its parent. A
                // parent emptied by removing its children is then removed in the same pass.
                Array.Sort(dirs, (a, b) => b.Length.CompareTo(a.Length));
                foreach (string d in dirs)
                {
                    try
                    {
                        if (Directory.GetFiles(d).Length == 0 && Directory.GetDirectories(d).Length == 0)
                        {
                            Directory.Delete(d, false);
                        }
                    }
                    catch { }
                }
            }
            catch { }
            // Recursive full-folder cleanup of the main installation after releasing executables
            try
            {
                string selectedInstall = Path.GetFullPath(targetDir).TrimEnd('\\', '/');
                // Whole-folder deletion runs only when the executable is not inside targetDir,
                // since a running executable can't be deleted. Adding a backslash to the prefix
                // keeps an executable in C:\Apps\SolmeTor2 from counting as inside
                // C:\Apps\SolmeTor.
                if (string.IsNullOrEmpty(selfPath) || !selfPath.StartsWith(selectedInstall + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    // Up to 5 tries with 120 ms between them, stopping early once the folder is
                    // gone.
                    for (int attempt = 0; attempt < 5 && Directory.Exists(selectedInstall); attempt++)
                    {
                        try
                        {
                            Directory.Delete(selectedInstall, true);
                            break;
                        }
                        catch
                        {
                            if (attempt < 4) Thread.Sleep(120);
                        }
                    }
                    ScheduleSelfDeleteDir(selectedInstall);
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes runtime workspace folders and agent wiring that live outside the install folder:
        /// project folders named in setup_provisioning.json / brain_state.json, the default
        /// solmetor folders, cached .gemini project entries pointing at them and legacy plugin folders.
        /// </summary>
        public static void CleanupSolmeTorWorkspace()
        {
            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string legacyInstall = Path.Combine(userProfile, ".solmetor_standalone");
            var projectDirCandidates = new System.Collections.Generic.List<string>();
            string[] jsonFiles = new string[] { "setup_provisioning.json", "brain_state.json" };
            foreach (string jf in jsonFiles)
            {
                try
                {
                    string p = Path.Combine(legacyInstall, jf);
                    if (!File.Exists(p)) continue;
                    string raw = File.ReadAllText(p, Encoding.UTF8);
                    // Only the first project_dir string in each file is used. JSON escapes are
                    // undone by hand, so a stored value C:\\Work\\app becomes C:\Work\app and \/
                    // becomes /.
                    var m = System.Text.RegularExpressions.Regex.Match(raw, "\"project_dir\"\\s*:\\s*\"([^\"]+)\"");
                    if (m.Success)
                    {
                        string candidate = m.Groups[1].Value.Replace("\\\\", "\\").Replace("\\/", "/").Trim();
                        if (!string.IsNullOrEmpty(candidate)) projectDirCandidates.Add(candidate);
                    }
                }
                catch { }
            }
            // Folders recorded in these files are removed whatever their name.
            var recordedDirs = new System.Collections.Generic.HashSet<string>(projectDirCandidates, StringComparer.OrdinalIgnoreCase);
            try
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Documents is added both from the system folder and as UserProfile\Documents.
                // When the two are the same path, the seen set drops the second.
                if (!string.IsNullOrEmpty(documents)) projectDirCandidates.Add(Path.Combine(documents, "solmetor"));
            }
            catch { }
            projectDirCandidates.Add(Path.Combine(userProfile, "Documents", "solmetor"));
            projectDirCandidates.Add(Path.Combine(userProfile, "solmetor"));

            // Deduplicate by normalized nonempty full path (Windows folders are case-
            // insensitive but the HashSet<string> default comparer is ordinal).
            var seen = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var removedDirs = new System.Collections.Generic.List<string>();
            foreach (string raw in projectDirCandidates)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(raw)) continue;
                    string norm = Path.GetFullPath(raw).TrimEnd('\\', '/');
                    // Normalized paths under 6 characters, such as a drive root, are skipped.
                    if (norm.Length < 6) continue;
                    if (!seen.Add(norm)) continue;
                    if (!Directory.Exists(norm)) continue;
                    // leaf is the last path segment. recordedDirs holds only the JSON values, so
                    // the fixed Documents and UserProfile candidates pass only when the leaf is
                    // solmetor. Recorded folders are matched by their raw string, not the
                    // normalized one.
                    string leaf = Path.GetFileName(norm) ?? "";
                    // Only remove recorded folders and folders named like the app, and skip ones
                    // that look like a source tree.
                    if (!leaf.Equals("solmetor", StringComparison.OrdinalIgnoreCase) &&
                        !recordedDirs.Contains(raw))
                    {
                        continue;
                    }
                    // A folder containing SolmeTorStandalone, DaniVoiceAssistant or a .git folder
                    // is kept, even when it was recorded in the JSON files.
                    if (Directory.Exists(Path.Combine(norm, "SolmeTorStandalone")) || Directory.Exists(Path.Combine(norm, "DaniVoiceAssistant")) || Directory.Exists(Path.Combine(norm, ".git"))) continue;
                    // Clear read-only attrs on the full tree before Directory.Delete so a
                    // flagged file does not leave a blank folder behind.
                    try
                    {
                        foreach (string f in Directory.GetFiles(norm, "*", SearchOption.AllDirectories))
                        {
                            try { File.SetAttributes(f, FileAttributes.Normal); }
                            catch { }
                        }
                    }
                    catch { }
                    // Six tries with 120 ms between them. Only folders that are actually gone
                    // afterwards join removedDirs, and that list drives the .gemini project
                    // cleanup below.
                    for (int attemptDir = 0; attemptDir < 6 && Directory.Exists(norm); attemptDir++)
                    {
                        try { Directory.Delete(norm, true); break; }
                        catch { if (attemptDir < 5) Thread.Sleep(120); }
                    }
                    if (!Directory.Exists(norm)) removedDirs.Add(norm);
                }
                catch { }
            }

            // Remove .gemini\config\projects\*.json whose content (percent-decoded; '\' -> '/')
            // contains any removed root.
            try
            {
                string pjDir = Path.Combine(userProfile, ".gemini", "config", "projects");
                if (Directory.Exists(pjDir) && removedDirs.Count > 0)
                {
                    foreach (string f in Directory.GetFiles(pjDir, "*.json"))
                    {
                        try
                        {
                            string content = File.ReadAllText(f, Encoding.UTF8);
                            string hay = Uri.UnescapeDataString(content).Replace('\\', '/');
                            bool hit = false;
                            foreach (string root in removedDirs)
                            {
                                string nr = root.Replace('\\', '/');
                                // The match is a case-insensitive substring test, so a file naming
                                // any path below a removed root also matches.
                                if (hay.IndexOf(nr, StringComparison.OrdinalIgnoreCase) >= 0) { hit = true; break; }
                            }
                            if (hit)
                            {
                                File.Delete(f);
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }

            string[] legacyPluginNames = new string[] { "solmetor", "solmetor-standalone" };
            foreach (string pName in legacyPluginNames)
            {
                try
                {
                    string legacyPlugin = Path.Combine(userProfile, ".gemini", "config", "plugins", pName);
                    if (Directory.Exists(legacyPlugin)) Directory.Delete(legacyPlugin, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs the removal steps with no UI and no progress callback. Order matters here: the
        /// folder is resolved before CleanupShortcutsAndRegistry deletes the Uninstall keys that
        /// hold InstallLocation, and processes are ended before their files are deleted. Workspace
        /// cleanup is not part of this sequence.
        /// </summary>
        public static void RunQuietUninstall(string overrideDir = null)
        {
            string targetDir = ResolveTargetInstallDir(overrideDir);
            KillRunningServer();
            CleanupShortcutsAndRegistry();
            DeleteInstallFilesKeepSelf(targetDir, null);
            ScheduleSelfDeleteDir(targetDir);
        }
    }
}
