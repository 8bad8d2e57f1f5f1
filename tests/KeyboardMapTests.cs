/*
 * Checks the standard keyboard map, which turns text typed on one layout into what the same keys
 * give on another, across English, Russian and Hebrew.
 */
using ILS.Core;

namespace ILS.Core.Tests;

public class KeyboardMapTests
{
    private static readonly IKeyboardMap Map = new StandardKeyboardMap();

    [Fact]
    public void ConvertsKeyByKeyBetweenLayouts()
    {
        // Punctuation moves with the keys: '?' on the English layout sits on the Russian ',' key,
        // so "ghbdtn? vbh" becomes "привет, мир".
        Assert.Equal("привет, мир", Map.Convert("ghbdtn? vbh", Language.English, Language.Russian));
        Assert.Equal("Hello", Map.Convert("Руддщ", Language.Russian, Language.English));
        Assert.Equal("שלום?", Map.Convert("akuo?", Language.English, Language.Hebrew));
        Assert.Equal(",", Map.Convert("?", Language.Hebrew, Language.Russian));
    }

    /// <summary>
    /// Hebrew letters have no case, so upper-case Latin input gives the same letters as lower-case
    /// input.
    /// </summary>
    [Fact]
    public void ShiftedLatinLettersSentToHebrewGiveBareHebrewLetters() =>
        Assert.Equal("שלום", Map.Convert("AKUO", Language.English, Language.Hebrew));

    [Fact]
    public void PairsTheYoKeyWithTheBacktickKeyBothWays()
    {
        // Shift on the Ё key pairs with '~', the shifted backtick.
        Assert.Equal("`~", Map.Convert("ёЁ", Language.Russian, Language.English));
        Assert.Equal("ёЁ", Map.Convert("`~", Language.English, Language.Russian));
    }

    [Fact]
    public void LeavesTextOnTheSameLayoutOrOffTheLayoutUnchanged()
    {
        // On the Hebrew layout a shifted key types Latin, which a key-by-key pass would turn into
        // Hebrew letters.
        Assert.Equal("Hi", Map.Convert("Hi", Language.Hebrew, Language.Hebrew));
        // Characters the map does not move, such as digits, spaces, '+' and '!', come back
        // unchanged.
        Assert.Equal("1 + 2!", Map.Convert("1 + 2!", Language.English, Language.Russian));
    }
}
