/*
 * I18n's rules are pinned down here: translation follows the static CurrentLanguage and falls back
 * to Ukrainian, formatting happens only when arguments are passed, language names map to codes,
 * and the website link is built with or without campaign parameters. CurrentLanguage is static, so
 * the field captures it when xUnit builds the instance for each test and Dispose restores it. That
 * keeps one test's language from leaking into the next.
 */
using System;
using Xunit;

namespace FitmentDesk.Tests
{
    public class I18nTests : IDisposable
    {
        private readonly string _language = I18n.CurrentLanguage;

        public void Dispose() => I18n.CurrentLanguage = _language;

        [Fact]
        public void Translate_UsesTheCurrentLanguageAndFallsBackToUkrainian()
        {
            I18n.CurrentLanguage = "en";
            Assert.Equal("Make / Brand", I18n.Translate("lbl_brand"));

            // Unknown codes, and known ones in another case, get the Ukrainian text.
            I18n.CurrentLanguage = "fr";
            Assert.Equal("Марка", I18n.Translate("lbl_brand"));
            I18n.CurrentLanguage = "EN";
            Assert.Equal("Марка", I18n.Translate("lbl_brand"));
        }

        [Fact]
        public void Translate_FormatsOnlyWhenArgumentsAreGiven_AndReturnsUnknownKeysAsTheyAre()
        {
            I18n.CurrentLanguage = "en";
            Assert.Equal("✓ Success! Connected in 120 ms", I18n.Translate("msg_conn_success", 120));
            // With no arguments the {0} placeholder comes back literally rather than being
            // formatted away.
            Assert.Equal("✓ Success! Connected in {0} ms", I18n.Translate("msg_conn_success"));
            // An unknown key comes back unchanged even when arguments are given, and the extra
            // arguments cause no format error.
            Assert.Equal("no_such_key", I18n.Translate("no_such_key", 1, 2));
        }

        [Theory]
        [InlineData("uk", "UA")]
        [InlineData("Uk", "UA")]
        [InlineData("de", "DE")]
        [InlineData("fr", "FR")]
        [InlineData(null, "")]
        public void GetLanguageCode_MapsUkrainianToUaAndUppercasesTheRest(string lang, string expected)
        {
            Assert.Equal(expected, I18n.GetLanguageCode(lang));
        }

        /// <summary>
        /// The path segment is the lowercased code, so "RU" gives /ru. Ukrainian under either name,
        /// null and the unknown "xx" all give the root page, and an empty tag behaves like no tag.
        /// </summary>
        [Theory]
        [InlineData("uk", "https://vehicle-data.example/")]
        [InlineData("UA", "https://vehicle-data.example/")]
        [InlineData(null, "https://vehicle-data.example/")]
        [InlineData("xx", "https://vehicle-data.example/")]
        [InlineData("RU", "https://vehicle-data.example/ru")]
        [InlineData("pl", "https://vehicle-data.example/pl")]
        public void GetWebsiteUrl_WithoutCampaignTag_GivesTheLanguagePage(string lang, string expected)
        {
            Assert.Equal(expected, I18n.GetWebsiteUrl(lang));
            Assert.Equal(expected, I18n.GetWebsiteUrl(lang, ""));
        }

        [Fact]
        public void GetWebsiteUrl_WithCampaignTag_AppendsTheEscapedTag()
        {
            // Four fixed utm parameters follow the language page, and the tag is percent-escaped:
            // the space becomes %20 and the ampersand %26, so it cannot start a new query
            // parameter.
            Assert.Equal(
                "https://vehicle-data.example/en?utm_source=fitment_desk&utm_medium=desktop_app&utm_campaign=fitment_api&utm_content=demo%20banner%26x",
                I18n.GetWebsiteUrl("en", "demo banner&x"));
        }
    }
}
