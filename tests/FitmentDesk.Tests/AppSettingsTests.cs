/*
 * AppSettings is checked on three things: its five settings survive a Save and Load, it falls back
 * to defaults when the file is missing or is not valid JSON, and it counts only a non-blank key
 * other than the demo key as purchased. The static FilePath is shared by every test, so the
 * constructor redirects it and Dispose puts it back and removes the temporary folder. xUnit builds
 * a new instance for each test, so each test gets its own folder.
 */
using System;
using System.IO;
using Xunit;

namespace FitmentDesk.Tests
{
    /// <summary>
    /// Every test points AppSettings at a folder of its own, never at the user's settings file.
    /// </summary>
    public class AppSettingsTests : IDisposable
    {
        /// <summary>
        /// This field initializer runs before the constructor body overwrites FilePath, so it holds
        /// the path that was in use before this test, and Dispose restores that path.
        /// </summary>
        private readonly string _savedPath = AppSettings.FilePath;
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, which gives each instance a
        /// distinct folder under the temp directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fitmentdesk-tests-" + Guid.NewGuid().ToString("N"));

        public AppSettingsTests()
        {
            AppSettings.FilePath = Path.Combine(_dir, "FitmentDesk", "settings.json");
        }

        public void Dispose()
        {
            AppSettings.FilePath = _savedPath;
            // The existence check matters because a test that only loads may never create the
            // folder. The recursive delete also removes the nested FitmentDesk folder and the file
            // inside it.
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void SaveThenLoad_KeepsEverySetting()
        {
            new AppSettings
            {
                BaseUrl = "http://127.0.0.1:5080",
                ApiKey = "fitment_demo_key",
                Language = "de",
                Theme = "dark",
                EnableLogging = true
            }.Save();

            AppSettings loaded = AppSettings.Load();

            Assert.Equal("http://127.0.0.1:5080", loaded.BaseUrl);
            Assert.Equal("fitment_demo_key", loaded.ApiKey);
            Assert.Equal("de", loaded.Language);
            Assert.Equal("dark", loaded.Theme);
            Assert.True(loaded.EnableLogging);
        }

        [Fact]
        public void Load_GivesTheDefaults_WhenTheFileIsMissingOrBroken()
        {
            // Nothing has been written yet in this test's fresh folder, so this call covers the
            // missing-file case.
            AssertDefaults(AppSettings.Load());

            // File.WriteAllText does not create directories, so the folder has to exist before the
            // broken content is written.
            Directory.CreateDirectory(Path.GetDirectoryName(AppSettings.FilePath));
            File.WriteAllText(AppSettings.FilePath, "{ not json");
            AssertDefaults(AppSettings.Load());
        }

        private static void AssertDefaults(AppSettings settings)
        {
            Assert.StartsWith("https://", settings.BaseUrl);
            Assert.Equal("", settings.ApiKey);
            Assert.Equal("system", settings.Theme);
            Assert.False(settings.EnableLogging);
            Assert.False(settings.HasApiKey);
        }

        /// <summary>
        /// The rows cover four cases: an empty key and a whitespace-only key count as no key, the
        /// demo key counts as a key but not as purchased, and any other key counts as both.
        /// </summary>
        [Theory]
        [InlineData("", false, false)]
        [InlineData("   ", false, false)]
        [InlineData("fitment_demo_key", true, false)]
        [InlineData("purchased-key-123", true, true)]
        public void OnlyAKeyOtherThanTheDemoKeyCountsAsPurchased(string key, bool hasKey, bool isVip)
        {
            var settings = new AppSettings { ApiKey = key };
            Assert.Equal(hasKey, settings.HasApiKey);
            Assert.Equal(isVip, settings.IsVip);
        }
    }
}
