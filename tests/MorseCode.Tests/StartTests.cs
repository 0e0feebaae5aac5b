/*
 * Starts the app and checks that it opens on the translation page. It then goes to each shell
 * route in turn and expects that route's page to be on screen.
 */
using Xunit;

namespace MorseCode.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTranslateAndOpensEverySection()
        {
            var host = TestPhone.StartApp();
            Assert.Contains("(TranslationPage)", host.Run("screen"));

            // The last route returns to translation, so it also checks that an earlier page can be
            // reached again.
            foreach (var (route, page) in new[]
            {
                ("//learn", "LearnPage"), ("//morseCodesList", "MorseCodesListPage"), ("//qCodesList", "QCodesListPage"),
                ("//manualSending", "ManualSendingPage"), ("//settings", "SettingsPage"), ("//about", "AboutPage"),
                ("//translateText", "TranslationPage")
            })
            {
                host.Run("go " + route);
                Assert.Contains($"({page})", host.Run("screen"));
            }
        }
    }
}
