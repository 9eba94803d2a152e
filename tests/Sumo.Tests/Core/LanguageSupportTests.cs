/*
 * Reads a tab-separated language file and checks how translation falls back. A missing entry uses
 * the default language, an unknown key returns the key itself, and an unknown language throws.
 * LanguageSupport is a shared singleton, so the finally block resets it for later tests.
 */
using System.IO;
using System.Text;
using Sumo.Support.Conversion;
using Xunit;

namespace Sumo.Tests.Core
{
    public class LanguageSupportTests
    {
        [Fact]
        public void LanguageFileIsReadAndKeysFallBackToTheDefaultLanguageThenToTheKey()
        {
            string file = Path.GetTempFileName();
            // The header row names the languages after KEY, and each later row holds a key and one
            // column per language. Writing UTF-8 without a BOM keeps the first cell exactly "KEY".
            File.WriteAllText(file,
                "KEY\tEnglish\tDeutsch\n" +
                "@TR_SAVE\tSave\tSpeichern\n" +
                "@TR_ONLYENGLISH\tOnly in English\t\n" +
                "@TR_UNIT\tUnit {0} of {1}\tEinheit {0} von {1}\n", new UTF8Encoding(false));
            try
            {
                LanguageSupport lang = LanguageSupport.Instance();
                lang.DefaultLanguage = "English";
                lang.InitDefault();
                lang.LanguageFile = file;
                Assert.Equal(new[] { "English", "Deutsch" }, lang.GetLanguages());

                bool changed = false;
                lang.LanguageChanged += (s, e) => changed = true;
                lang.ChangeLanguage("Deutsch");
                Assert.True(changed);
                Assert.Equal("Deutsch", lang.CurrentLanguage);

                Assert.Equal("Speichern", lang.Translate("@TR_SAVE"));
                Assert.Equal("Einheit T1 von Anlage", lang.Translate("@TR_UNIT", "T1", "Anlage"));
                // The German cell is empty, so the English text is used.
                Assert.Equal("Only in English", lang.Translate("@TR_ONLYENGLISH"));
                Assert.Equal("@TR_MISSING", lang.Translate("@TR_MISSING"));
                Assert.Equal("fallback", lang.TranslateEntryWithDefault("@TR_MISSING", "fallback"));
                // A language that is not a column in the file is rejected with ArgumentException.
                Assert.Throws<System.ArgumentException>(() => lang.ChangeLanguage("Klingon"));
            }
            finally
            {
                LanguageSupport.Instance().InitDefault();
                File.Delete(file);
            }
        }
    }
}
