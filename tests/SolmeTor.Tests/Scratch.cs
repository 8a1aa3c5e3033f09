using System;
using System.IO;
using Microsoft.Win32;
using SelnoLio;
using Xunit;

// The tests share HOME and the registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeTor.Tests
{
    /// <summary>
    /// Test state under HOME, which must be a scratch folder: the code under test deletes folders
    /// under the user profile.
    /// </summary>
    internal static class Scratch
    {
        public const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\SolmeTor";
        public const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static string Home
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); }
        }

        /// <summary>
        /// Clears what earlier tests left: SolmeTor's folders under HOME, its registry entries,
        /// and the language in use.
        /// </summary>
        public static void Reset()
        {
            if (!Home.StartsWith(Path.GetTempPath(), StringComparison.Ordinal))
                throw new InvalidOperationException("HOME must be a scratch folder under " + Path.GetTempPath() + "; run the tests as the README says.");
            foreach (string d in new[] { ".solmetor_standalone", ".gemini", "solmetor", "Desktop", "t", ".local/share/SolmeTor" })
            {
                string p = Path.Combine(Home, d);
                if (Directory.Exists(p)) Directory.Delete(p, true);
            }
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, false);
            I18n.CurrentLang = "en";
        }

        /// <summary>
        /// A new, existing folder under HOME/t.
        /// </summary>
        public static string Dir(params string[] parts)
        {
            string p = Path.Combine(Home, "t", Path.Combine(parts));
            Directory.CreateDirectory(p);
            return p;
        }

        public static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// The steps the installer window's worker runs, in its order.
        /// </summary>
        public static void Install(string installDir, string projectDir, bool desktopShortcut, string agent)
        {
            UiKit.KillRunningServer();
            using (Stream payload = InstallKit.OpenPayload())
            {
                InstallKit.ExtractPayload(payload, installDir, null);
            }
            InstallKit.CreateShortcutsAndRegistry(installDir, desktopShortcut);
            InstallKit.ProvisionWorkspace(projectDir, agent);
        }
    }
}
