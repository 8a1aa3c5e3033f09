using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace SelnoLio
{
    /// <summary>
    /// The installer's steps, kept out of the window so they run without WPF. UiKit's uninstall
    /// steps remove what these create.
    /// </summary>
    internal static class InstallKit
    {
        private const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\SolmeTor";

        /// <summary>
        /// Coding agents the installer can hand the workspace to; each is present when the user
        /// profile holds a folder of its id with a leading dot, whose SolmeTor entries the
        /// uninstaller cleans.
        /// </summary>
        private static readonly string[] KnownAgents = new string[] { "gemini" };

        /// <summary>
        /// The default project folder, Documents\solmetor, which the uninstaller's workspace
        /// option also looks for.
        /// </summary>
        public static string DefaultProjectDir()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "solmetor");
        }

        /// <summary>
        /// Gives the full path of a folder the user typed or picked, or null when it is empty, not
        /// rooted or not a valid path.
        /// </summary>
        public static string TryNormalizeDir(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            try
            {
                string trimmed = raw.Trim().Trim('"');
                if (!Path.IsPathRooted(trimmed)) return null;
                string full = Path.GetFullPath(trimmed).TrimEnd('\\', '/');
                return full.Length > 0 ? full : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A folder holding either exe counts as installed, the same test that
        /// UiKit.ResolveTargetInstallDir makes for its own folder.
        /// </summary>
        public static bool IsInstalledIn(string dir)
        {
            if (string.IsNullOrWhiteSpace(dir)) return false;
            return File.Exists(Path.Combine(dir, "SolmeTorServer.exe")) || File.Exists(Path.Combine(dir, "SolmeTorUninstall.exe"));
        }

        /// <summary>
        /// Ids of the known agents whose folder exists under the user profile, in table order.
        /// </summary>
        public static List<string> DetectAgents()
        {
            List<string> found = new List<string>();
            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            foreach (string id in KnownAgents)
            {
                try
                {
                    if (Directory.Exists(Path.Combine(userProfile, "." + id))) found.Add(id);
                }
                catch { }
            }
            return found;
        }

        /// <summary>
        /// The payload.zip embedded in SolmeTorSetup.exe. Its absence is an install error.
        /// </summary>
        public static Stream OpenPayload()
        {
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("payload.zip");
            if (s == null) throw new FileNotFoundException(I18n.T("err_missing_payload"));
            return s;
        }

        /// <summary>
        /// Extracts every entry into installDir, overwriting what is there, and reports progress
        /// from 18 to 80 percent after each entry.
        /// </summary>
        public static void ExtractPayload(Stream payload, string installDir, Action<int, string> progressCb)
        {
            string root = Path.GetFullPath(installDir);
            Directory.CreateDirectory(root);
            using (ZipArchive zip = new ZipArchive(payload, ZipArchiveMode.Read))
            {
                // At least 1 to avoid dividing by zero on an empty archive.
                int total = Math.Max(1, zip.Entries.Count);
                int done = 0;
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    done++;
                    string dest = Path.Combine(root, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    // An entry with no file name is a folder.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(dest);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        // Read-only flags left by an earlier install would make the overwrite fail.
                        if (File.Exists(dest)) File.SetAttributes(dest, FileAttributes.Normal);
                        entry.ExtractToFile(dest, true);
                    }
                    if (progressCb != null)
                    {
                        int bar = 18 + (int)((done * 62.0) / total);
                        progressCb(bar, I18n.T("step_extracting_prefix") + " (" + done + "/" + total + "): " + entry.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Start Menu folder with the server and uninstall shortcuts, the desktop shortcut when
        /// asked, and the Uninstall registry entry. Shortcuts need Windows' shell; without it they
        /// are skipped. A registry failure is an install error.
        /// </summary>
        public static void CreateShortcutsAndRegistry(string installDir, bool desktopShortcut)
        {
            string serverExe = Path.Combine(installDir, "SolmeTorServer.exe");
            string uninstallExe = Path.Combine(installDir, "SolmeTorUninstall.exe");
            object shell = null;
            try { shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell")); }
            catch { }
            if (shell != null)
            {
                try
                {
                    string menuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "SolmeTor");
                    Directory.CreateDirectory(menuDir);
                    CreateShortcut(shell, Path.Combine(menuDir, "SolmeTor.lnk"), serverExe, installDir);
                    CreateShortcut(shell, Path.Combine(menuDir, I18n.T("shortcut_uninstall")), uninstallExe, installDir);
                }
                catch { }
                if (desktopShortcut)
                {
                    string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    CreateShortcut(shell, Path.Combine(desktop, "SolmeTor.lnk"), serverExe, installDir);
                }
            }

            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(UninstallKeyPath))
            {
                k.SetValue("DisplayName", "SolmeTor");
                k.SetValue("DisplayVersion", "1.1.17");
                k.SetValue("InstallLocation", installDir);
                k.SetValue("UninstallString", "\"" + uninstallExe + "\"");
                k.SetValue("QuietUninstallString", "\"" + uninstallExe + "\" --quiet");
            }
        }

        private static void CreateShortcut(object shell, string lnkPath, string targetPath, string workDir)
        {
            try
            {
                object lnk = shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { lnkPath });
                Type t = lnk.GetType();
                t.InvokeMember("TargetPath", BindingFlags.SetProperty, null, lnk, new object[] { targetPath });
                t.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, lnk, new object[] { workDir });
                t.InvokeMember("Save", BindingFlags.InvokeMethod, null, lnk, null);
            }
            catch { }
        }

        /// <summary>
        /// Creates the project folder, records it in ~/.solmetor_standalone/setup_provisioning.json
        /// for the server and the uninstaller, and saves the language and agent choice. Other files
        /// in ~/.solmetor_standalone are left as they are.
        /// </summary>
        public static void ProvisionWorkspace(string projectDir, string agentChoice)
        {
            Directory.CreateDirectory(projectDir);
            string configDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solmetor_standalone");
            Directory.CreateDirectory(configDir);
            string json = "{\n  \"project_dir\": \"" + I18n.EscapeJsonString(projectDir) + "\"\n}\n";
            File.WriteAllText(Path.Combine(configDir, "setup_provisioning.json"), json, new UTF8Encoding(false));
            I18n.SaveConfigPreferences(I18n.CurrentLang, agentChoice);
        }

        /// <summary>
        /// Starts the installed server; a failure to start is ignored.
        /// </summary>
        public static void LaunchServer(string installDir)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.Combine(installDir, "SolmeTorServer.exe"),
                    WorkingDirectory = installDir,
                    UseShellExecute = false
                });
            }
            catch { }
        }
    }
}
