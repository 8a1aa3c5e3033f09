/*
 * Checks the uninstall side against a scratch HOME: a quiet run of the uninstaller exe that was
 * installed, file deletion with banded progress, workspace cleanup driven by recorded paths, the
 * order in which the target install folder is resolved, language and preference storage in
 * HOME/.solmetor_standalone/config.json, and dark theme detection from the registry. The
 * constructor calls Scratch.Reset before each test, so each test starts with no SolmeTor folders,
 * no uninstall key and the language set to English.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using SelnoLio;
using Xunit;

namespace SolmeTor.Tests
{
    public class UninstallerTests
    {
        public UninstallerTests()
        {
            Scratch.Reset();
        }

        [Fact]
        public void QuietRunOfTheInstalledUninstallerRemovesTheInstallAndItsTraces()
        {
            string dir = Scratch.Dir("apps", "SolmeTor");
            using (Stream payload = InstallKit.OpenPayload())
            {
                InstallKit.ExtractPayload(payload, dir, null);
            }
            Scratch.Write(Path.Combine(dir, "runtime", "lib", "core.dll"), "x");
            // A read-only file in a nested folder must not stop the whole install folder from
            // being removed.
            File.SetAttributes(Path.Combine(dir, "runtime", "lib", "core.dll"), FileAttributes.ReadOnly);
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Scratch.UninstallKey))
            {
                // The recorded install location, which the quiet run then has to delete.
                k.SetValue("InstallLocation", dir);
            }
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Scratch.RunKey))
            {
                k.SetValue("SolmeTor", "x");
                // "Other" shows that only SolmeTor's own Run value is removed.
                k.SetValue("Other", "y");
            }
            // The desktop shortcut only has to exist by name; its content does not matter for
            // removal.
            string lnk = Path.Combine(Scratch.Home, "Desktop", "SolmeTor.lnk");
            Scratch.Write(lnk, "x");
            string plugin = Scratch.Dir(Scratch.Home, ".gemini", "config", "plugins", "solmetor");

            // What Main runs for --quiet, taken from the exe the installer put in place (Main
            // itself needs WPF, which Mono lacks).
            Type uiKit = Assembly.LoadFrom(Path.Combine(dir, "SolmeTorUninstall.exe")).GetType("SelnoLio.UiKit");
            uiKit.GetMethod("RunQuietUninstall").Invoke(null, new object[] { dir });

            Assert.False(Directory.Exists(dir));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Scratch.UninstallKey));
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(Scratch.RunKey))
            {
                Assert.Null(k.GetValue("SolmeTor"));
                Assert.Equal("y", k.GetValue("Other"));
            }
            Assert.False(File.Exists(lnk));
            Assert.False(Directory.Exists(plugin));
        }

        [Fact]
        public void DeletingFilesReportsProgressWithinItsBand()
        {
            string dir = Scratch.Dir("del", "SolmeTor");
            // 45 files are spread over three subfolders, d0, d1 and d2, so the folder tree is also
            // removed, not only the files.
            for (int i = 0; i < 45; i++) Scratch.Write(Path.Combine(dir, "d" + (i % 3), "f" + i + ".bin"), "x");
            int first = -1, last = -1, calls = 0;
            UiKit.DeleteInstallFilesKeepSelf(dir, (pct, msg) =>
            {
                if (first < 0) first = pct;
                last = pct;
                calls++;
            });
            // Every 20 files and the last: 20, 40, 45.
            Assert.Equal(3, calls);
            // Deletion reports stay inside a band that starts above 28 and ends at exactly 86 once
            // the last file is gone.
            Assert.True(first > 28 && last == 86, first + ".." + last);
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void WorkspaceCleanupRemovesTheRecordedFoldersButNotACheckout()
        {
            string workspace = Scratch.Dir("work", "solmetor");
            Scratch.Write(Path.Combine(workspace, "notes", "a.md"), "x");
            string otherName = Scratch.Dir("work", "myproject");
            string kept = Scratch.Dir("work", "kept");
            string checkout = Scratch.Dir(Scratch.Home, "solmetor");
            // A "solmetor" folder in HOME that holds .git is a checkout and must survive cleanup.
            Directory.CreateDirectory(Path.Combine(checkout, ".git"));
            string cfg = Path.Combine(Scratch.Home, ".solmetor_standalone");
            // The workspace path is JSON-escaped so that backslashes in a Windows path still
            // parse.
            Scratch.Write(Path.Combine(cfg, "setup_provisioning.json"), "{\n  \"project_dir\": \"" + I18n.EscapeJsonString(workspace) + "\"\n}\n");
            // brain_state.json is a second record of a project folder that cleanup reads.
            Scratch.Write(Path.Combine(cfg, "brain_state.json"), "{\"project_dir\": \"" + I18n.EscapeJsonString(otherName) + "\"}");
            string projects = Path.Combine(Scratch.Home, ".gemini", "config", "projects");
            string pointing = Path.Combine(projects, "a.json");
            Scratch.Write(pointing, "{\"root\": \"file://" + Uri.EscapeUriString(workspace) + "\"}");
            string unrelated = Path.Combine(projects, "b.json");
            Scratch.Write(unrelated, "{\"root\": \"" + kept + "\"}");

            UiKit.CleanupSolmeTorWorkspace();

            Assert.False(Directory.Exists(workspace));
            Assert.False(File.Exists(pointing));
            // A recorded folder is removed whatever its name.
            Assert.False(Directory.Exists(otherName));
            Assert.True(Directory.Exists(checkout));
            Assert.True(File.Exists(unrelated));
        }

        [Fact]
        public void TargetFolderResolvesInOrder()
        {
            string existing = Scratch.Dir("override");
            string fromReg = Scratch.Dir("registered");
            // This folder is never created.
            string missing = Path.Combine(Scratch.Home, "t", "gone");
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // No override, no registry entry, no folder: the default, even though it is missing.
            Assert.Equal(Path.Combine(appData, "SolmeTor"), UiKit.ResolveTargetInstallDir(missing));
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Scratch.UninstallKey))
            {
                // The trailing slash is stored on purpose; the resolver returns the path without
                // it.
                k.SetValue("InstallLocation", missing + "/");
            }
            // A recorded folder that is gone still wins over the folder probes.
            Assert.Equal(missing, UiKit.ResolveTargetInstallDir(null));
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Scratch.UninstallKey))
            {
                k.SetValue("InstallLocation", fromReg);
            }
            // An override of only whitespace is ignored, so the registry entry wins.
            Assert.Equal(fromReg, UiKit.ResolveTargetInstallDir("  "));
            // An existing override wins over the registry, and its trailing slash is dropped.
            Assert.Equal(existing, UiKit.ResolveTargetInstallDir(existing + "/"));
        }

        [Fact]
        public void SavedLanguageIsReadBackOnTheNextStart()
        {
            I18n.CurrentLang = "fr";
            I18n.SaveLangPreference();
            // Switching back to English means the load below has to read "fr" from the file.
            I18n.CurrentLang = "en";

            I18n.TryLoadSavedLang();

            Assert.Equal("fr", I18n.CurrentLang);
            Assert.Equal("Annuler", I18n.T("btn_cancel"));
            // A key with no translation comes back unchanged.
            Assert.Equal("no_such_key", I18n.T("no_such_key"));
        }

        [Fact]
        public void UnknownSavedLanguageIsIgnoredAndUnknownLanguageFallsBackToEnglish()
        {
            // A saved language the code does not know is skipped, and the current language stays
            // as it was.
            Scratch.Write(Path.Combine(Scratch.Home, ".solmetor_standalone", "config.json"), "{\"lang\": \"xx\"}");
            I18n.CurrentLang = "de";
            I18n.TryLoadSavedLang();
            Assert.Equal("de", I18n.CurrentLang);

            I18n.CurrentLang = "xx";
            // An unknown current language gives English text.
            Assert.Equal("Cancel", I18n.T("btn_cancel"));
        }

        [Fact]
        public void SavingPreferencesKeepsOtherFieldsAndNeverSavesSkip()
        {
            string config = Path.Combine(Scratch.Home, ".solmetor_standalone", "config.json");
            Scratch.Write(config, "{\n  \"theme\": \"dark\",\n  \"lang\": \"en\"\n}\n");

            I18n.SaveConfigPreferences("ja", "gemini");
            // The second call replaces lang with "ko"; "skip" leaves active_ide at "gemini", and
            // theme survives both writes.
            I18n.SaveConfigPreferences("ko", "skip");

            string json = File.ReadAllText(config);
            Assert.Contains("\"theme\": \"dark\"", json);
            Assert.Contains("\"lang\": \"ko\"", json);
            Assert.Contains("\"active_ide\": \"gemini\"", json);
            // "ja" must not remain anywhere in the file after it is replaced.
            Assert.DoesNotContain("ja", json);
            Assert.DoesNotContain("skip", json);
        }

        [Fact]
        public void DarkThemeFollowsWindowsAppsSetting()
        {
            const string personalize = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
            // With no Personalize key, the theme is treated as light.
            Registry.CurrentUser.DeleteSubKeyTree(personalize, false);
            Assert.False(ThemeHelper.IsWindowsDarkTheme());
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(personalize))
            {
                // A value of 0 for AppsUseLightTheme means dark; 1 means light.
                k.SetValue("AppsUseLightTheme", 0, RegistryValueKind.DWord);
                Assert.True(ThemeHelper.IsWindowsDarkTheme());
                k.SetValue("AppsUseLightTheme", 1, RegistryValueKind.DWord);
                Assert.False(ThemeHelper.IsWindowsDarkTheme());
            }
        }
    }
}
