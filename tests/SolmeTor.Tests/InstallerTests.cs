/*
 * Runs the installer's own steps against a scratch HOME and checks what they leave on disk and in
 * the current user's registry. The constructor calls Scratch.Reset before each test, so no test
 * sees folders, registry keys or a language left by another. Because HOME and the registry are
 * shared, the assembly runs these tests one at a time. Together the tests cover a fresh install
 * followed by workspace cleanup, a reinstall over existing files, folder path normalization, and
 * agent detection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using SelnoLio;
using Xunit;

namespace SolmeTor.Tests
{
    public class InstallerTests
    {
        public InstallerTests()
        {
            Scratch.Reset();
        }

        [Fact]
        public void InstallLaysOutWhatTheUninstallerFindsAndRemoves()
        {
            string dir = Scratch.Dir("apps", "SolmeTor");
            string project = Path.Combine(Scratch.Home, "t", "docs", "solmetor");

            // True asks for a desktop shortcut, and "gemini" becomes the active agent written to
            // config.json.
            Scratch.Install(dir, project, true, "gemini");

            Assert.True(File.Exists(Path.Combine(dir, "SolmeTorServer.exe")));
            Assert.True(File.Exists(Path.Combine(dir, "SolmeTorUninstall.exe")));
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(Scratch.UninstallKey))
            {
                Assert.Equal("\"" + Path.Combine(dir, "SolmeTorUninstall.exe") + "\" --quiet", k.GetValue("QuietUninstallString"));
            }
            // With no override, the resolver finds the folder that the install just recorded.
            Assert.Equal(dir, UiKit.ResolveTargetInstallDir(null));
            Assert.Contains("\"active_ide\": \"gemini\"", File.ReadAllText(Path.Combine(Scratch.Home, ".solmetor_standalone", "config.json")));
            Assert.True(Directory.Exists(project));

            // The provisioned project folder is named "solmetor", and cleanup has to remove it.
            UiKit.CleanupSolmeTorWorkspace();

            Assert.False(Directory.Exists(project));
        }

        [Fact]
        public void ReinstallOverwritesTheBinariesAndKeepsTheSettingsFolder()
        {
            string dir = Scratch.Dir("apps", "SolmeTor");
            string server = Path.Combine(dir, "SolmeTorServer.exe");
            Scratch.Write(server, "old build");
            // Extraction must still replace a binary that is marked read-only.
            File.SetAttributes(server, FileAttributes.ReadOnly);
            string cfg = Path.Combine(Scratch.Home, ".solmetor_standalone");
            Scratch.Write(Path.Combine(cfg, "keys", "pairing.key"), "secret");
            Scratch.Write(Path.Combine(cfg, "config.json"), "{\n  \"lang\": \"vi\",\n  \"active_ide\": \"gemini\"\n}\n");
            // A server exe already in the folder is enough for it to count as an existing install.
            Assert.True(InstallKit.IsInstalledIn(dir));
            var progress = new List<int>();
            string lastMsg = null;

            using (Stream payload = InstallKit.OpenPayload())
            {
                InstallKit.ExtractPayload(payload, dir, (pct, msg) => { progress.Add(pct); lastMsg = msg; });
            }
            // With "skip", active_ide keeps its earlier "gemini", while lang is rewritten to "en",
            // the language Reset set.
            InstallKit.ProvisionWorkspace(Scratch.Dir("proj"), "skip");

            using (ZipArchive zip = new ZipArchive(InstallKit.OpenPayload()))
            {
                // A matching length shows that the payload entry replaced the 9-byte "old build"
                // content.
                Assert.Equal(zip.GetEntry("SolmeTorServer.exe").Length, new FileInfo(server).Length);
            }
            // The payload holds two entries, and each one reports progress once, first at 49 and
            // then at 80.
            Assert.Equal(new[] { 49, 80 }, progress);
            Assert.StartsWith("Extracting (2/2): ", lastMsg);
            Assert.Equal("secret", File.ReadAllText(Path.Combine(cfg, "keys", "pairing.key")));
            string config = File.ReadAllText(Path.Combine(cfg, "config.json"));
            Assert.Contains("\"active_ide\": \"gemini\"", config);
            Assert.Contains("\"lang\": \"en\"", config);
        }

        [Fact]
        public void FolderFieldsAcceptOnlyRootedPaths()
        {
            Assert.Null(InstallKit.TryNormalizeDir(null));
            Assert.Null(InstallKit.TryNormalizeDir("   "));
            Assert.Null(InstallKit.TryNormalizeDir("relative/SolmeTor"));
            // Surrounding spaces and quotes are trimmed, "x/.." is resolved and the trailing slash
            // is dropped, which leaves HOME/SolmeTor.
            Assert.Equal(Path.Combine(Scratch.Home, "SolmeTor"), InstallKit.TryNormalizeDir(" \"" + Scratch.Home + "/x/../SolmeTor/\" "));
        }

        [Fact]
        public void AgentScanFindsOnlyAgentsWhoseFolderExists()
        {
            // Reset deleted .gemini, so no agent folder exists yet.
            Assert.Empty(InstallKit.DetectAgents());
            Scratch.Dir(Scratch.Home, ".gemini");
            Assert.Equal(new[] { "gemini" }, InstallKit.DetectAgents());
        }
    }
}
