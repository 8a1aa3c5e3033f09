/*
 * Entry point of an uninstaller that reads its switches and then, when started outside the temp
 * folder without --from-temp, copies its own executable into the temp folder, relaunches that copy
 * with --from-temp and the resolved target directory, and exits. The process that goes on takes a
 * named mutex so only one instance works at a time. Quiet mode passes the requested directory to
 * UiKit.RunQuietUninstall; otherwise a WPF window runs until it is closed.
 */
using System;
using System.IO;
using System.Windows;

namespace SelnoLio
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Moves the working directory into temp; any failure is ignored and startup
                // continues.
                Directory.SetCurrentDirectory(Path.GetTempPath());
            }
            catch
            {
            }

            bool fromTemp = false;
            bool quiet = false;
            string requestedDir = null;

            if (args != null)
            {
                // A later switch overrides an earlier one, and a bare --dir consumes the next
                // argument by advancing i, or is ignored when it comes last.
                for (int i = 0; i < args.Length; i++)
                {
                    // k is lowercased only for matching, while values are cut from a so paths keep
                    // their case: "--DIR=\"C:\\A B\"" matches, Substring(6) yields the quoted
                    // path, and the quotes are trimmed.
                    string a = (args[i] ?? "").Trim();
                    string k = a.ToLowerInvariant();
                    if (k == "--from-temp")
                        fromTemp = true;
                    else if (k == "--quiet" || k == "/quiet" || k == "/s" || k == "--silent")
                        quiet = true;
                    else if (k.StartsWith("--dir="))
                        requestedDir = a.Substring(6).Trim().Trim(new char[] { '"' });
                    else if (k == "--dir" && i + 1 < args.Length)
                        requestedDir = (args[++i] ?? "").Trim().Trim(new char[] { '"' });
                }
            }

            string exePath = "";
            bool runningFromTemp = false;
            try
            {
                exePath = Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string tempRoot = Path.GetFullPath(Path.GetTempPath()).TrimEnd('\\', '/');
                runningFromTemp = exePath.StartsWith(tempRoot + "\\", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
            }

            // Launched from install folder via shell extension: relaunch from %TEMP% so we do not hold the folder lock.
            if (!fromTemp && !runningFromTemp && !string.IsNullOrEmpty(exePath) && File.Exists(exePath))
            {
                bool relayBlockedBySingleton = false;
                try
                {
                    // OpenExisting throws when no such mutex exists, leaving the flag false;
                    // success means another instance is running, so this launcher exits without
                    // relaying.
                    System.Threading.Mutex existing = System.Threading.Mutex.OpenExisting("Local\\SolmeTorUninstallerSingleInstance");
                    try
                    {
                        relayBlockedBySingleton = true;
                    }
                    finally
                    {
                        existing.Dispose();
                    }
                }
                catch
                {
                }

                if (relayBlockedBySingleton)
                    return;

                try
                {
                    string target = UiKit.ResolveTargetInstallDir(requestedDir);
                    // The process id makes each launcher's copy name distinct, and Copy with
                    // overwrite replaces any leftover file of that name.
                    string tempUninst = Path.Combine(Path.GetTempPath(),
                        "SolmeTorUninstall_Runner_" + System.Diagnostics.Process.GetCurrentProcess().Id + ".exe");
                    File.Copy(exePath, tempUninst, true);
                    // The target is quoted so paths with spaces reach the copy as one argument.
                    string relayArgs = "--from-temp --dir=\"" + target + "\"" + (quiet ? " --quiet" : "");
                    var psi = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = tempUninst,
                        Arguments = relayArgs,
                        WorkingDirectory = Path.GetTempPath(),
                        UseShellExecute = false
                    };
                    System.Diagnostics.Process.Start(psi);
                    return;
                }
                catch
                {
                    // No silent stop: the uninstall goes on in this process (it may fail on the locked exe).
                }
            }

            bool createdNew;
            // createdNew is false when another process created the mutex first; this instance then
            // schedules the self-delete and exits.
            using (var singleInstance = new System.Threading.Mutex(true, "Local\\SolmeTorUninstallerSingleInstance", out createdNew))
            {
                if (!createdNew)
                {
                    UiKit.ScheduleSelfDeleteDir(null);
                    return;
                }

                if (quiet)
                {
                    UiKit.RunQuietUninstall(requestedDir);
                    return;
                }

                var app = new System.Windows.Application
                {
                    ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown
                };
                var window = new UninstallWindow(ThemePalette.Create(ThemeHelper.IsWindowsDarkTheme()), requestedDir);
                window.Closed += delegate { app.Shutdown(); };
                app.MainWindow = window;
                app.Run(window);
            }
        }
    }
}
