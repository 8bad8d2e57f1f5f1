/*
 * Checks script detection by the most frequent script, lookup of a character's language, null for
 * text without letters, and the codes in enum order.
 */
using ILS.Core;

namespace ILS.Core.Tests;

public class LanguagesTests
{
    [Fact]
    public void DetectsTheMostFrequentScriptAndGivesCodes()
    {
        Assert.Equal(Language.Russian, Languages.DetectScript("ok привет"));
        Assert.Equal(Language.Hebrew, Languages.Of('ש'));
        Assert.Null(Languages.DetectScript("123 !"));
        Assert.Equal(["EN", "RU", "HE"], Enum.GetValues<Language>().Select(x => x.Code()));
    }
}
