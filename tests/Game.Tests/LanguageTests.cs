/*
 * Localized text is read through EG_Core: GetString and the constants' GetString give the text of
 * the current language, and SetNewLanguage switches it. The core is built anew for each test by
 * the field initializer. Dispose puts the global language back to English, because the setting is
 * static and would otherwise carry into later tests.
 */
using System;
using welvalin;
using Xunit;

namespace Game.Tests
{
    public class LanguageTests : IDisposable
    {
        private readonly EG_Core core = TestCore.Build();

        public void Dispose()
        {
            CoreConstants.globalLanguageSelected = LanguageType.ENGLISH;
        }

        [Fact]
        public void KeysGiveTheCurrentLanguageTextThenTheNewOneAfterSetNewLanguage()
        {
            Assert.Equal("Loading...", Constants.NakedStrings.LoadingText.GetString());
            core.SetNewLanguage(LanguageType.DEUTSCH);
            Assert.Equal(LanguageType.DEUTSCH, core.GetLanguage());
            Assert.Equal("Lädt...", Constants.NakedStrings.LoadingText.GetString());
            Assert.Equal("Drücke %s, um diesen Controller zu verwenden", core.GetString("ControllerPressButtonToChangeGamepad"));
            // A quoted text over several lines, split as the third boss's awake decision does.
            Assert.Equal(new[] { "Sentinel Alpha", "Sentinel Beta", "Sentinel Gamma" }, core.GetString(Constants.NakedStrings.BossName + "3").Split('\n'));
        }

        [Fact]
        public void UnknownKeyAndUnsupportedLanguageLeaveTextAsItWas()
        {
            // A key with no entry comes back unchanged as its own text.
            Assert.Equal("NoSuchKey", core.GetString("NoSuchKey"));
            // NONE is not taken, so the language stays English.
            core.SetNewLanguage(LanguageType.NONE);
            Assert.Equal(LanguageType.ENGLISH, core.GetLanguage());
            Assert.Equal("Loading...", core.GetString(Constants.NakedStrings.LoadingText));
        }
    }
}
