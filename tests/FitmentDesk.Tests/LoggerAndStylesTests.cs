/*
 * Logger is checked to drop lines logged while it is disabled and to time-stamp the lines it
 * keeps, and AppStyles.ResolveIsLight is checked to take explicit themes as given. The assembly
 * attribute turns off parallel runs for all test classes here. The tests change static state, such
 * as Logger.IsEnabled, AppSettings.FilePath and I18n.CurrentLanguage, that other tests read.
 */
using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FitmentDesk.Tests
{
    public class LoggerAndStylesTests
    {
        [Fact]
        public void Logger_KeepsLinesOnlyWhileEnabled()
        {
            // GUID suffixes make these messages unique, so the asserts match only this test's
            // lines even if Logger already holds lines from elsewhere.
            string quiet = "quiet " + Guid.NewGuid();
            string heard = "heard " + Guid.NewGuid();
            bool was = Logger.IsEnabled;
            try
            {
                Logger.IsEnabled = false;
                Logger.Log(quiet);
                Logger.IsEnabled = true;
                Logger.Log(heard);
                Logger.LogException("Loader", new InvalidOperationException(heard + " failed"));
            }
            finally
            {
                // The finally block restores the shared flag even if a Log call throws.
                Logger.IsEnabled = was;
            }

            string[] lines = Logger.GetLines();
            Assert.DoesNotContain(lines, l => l.Contains(quiet));
            Assert.Single(lines, l => l.EndsWith(heard));
            // This assert expects the exception line to carry both the source name and the
            // exception's message.
            Assert.Single(lines, l => l.Contains("Loader") && l.Contains(heard + " failed"));
            // Each line starts with its time stamp.
            Assert.All(lines.Where(l => l.Contains(heard)), l => Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3} ", l));
        }

        [Fact]
        public void ResolveIsLight_TakesAnExplicitThemeAsItIs()
        {
            Assert.True(AppStyles.ResolveIsLight("light"));
            Assert.False(AppStyles.ResolveIsLight("dark"));
        }
    }
}
