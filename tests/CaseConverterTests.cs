/*
 * Checks CaseConverter.Convert in each case mode, with extra cases for where sentence mode may
 * start a sentence and for apostrophes in word mode.
 */
using ILS.Core;

namespace ILS.Core.Tests;

public class CaseConverterTests
{
    [Theory]
    [InlineData(CaseMode.Upper, "HELLO WORLD. THIS IS IT")]
    [InlineData(CaseMode.Lower, "hello world. this is it")]
    [InlineData(CaseMode.Sentence, "Hello world. This is it")]
    [InlineData(CaseMode.Words, "Hello World. This Is It")]
    public void ConvertsInEachMode(CaseMode mode, string expected) =>
        Assert.Equal(expected, CaseConverter.Convert("hELLO world. this IS it", mode));

    [Fact]
    public void SentenceModeStartsSentencesOnlyAtRealEnds()
    {
        // Both '\n' and "\r\n" count as sentence ends, the same as '!' and '?'.
        Assert.Equal("A! B? C\nD\r\nE", CaseConverter.Convert("a! b? c\nd\r\ne", CaseMode.Sentence));
        // Abbreviations, initials and a decimal point all contain a period, yet none of them
        // starts a new sentence, so the letters after them stay lower case.
        Assert.Equal("See mr. smith, г. москва, j. doe, 3.14 ok",
            CaseConverter.Convert("see mr. smith, г. москва, j. doe, 3.14 ok", CaseMode.Sentence));
        // The leading quote and digit are skipped, and the first letter after them is capitalized.
        Assert.Equal("\"3 Cats\" sat", CaseConverter.Convert("\"3 cats\" sat", CaseMode.Sentence));
    }

    [Fact]
    public void WordsModeKeepsApostropheWordsWhole() =>
        Assert.Equal("Don't Stop", CaseConverter.Convert("don't stop", CaseMode.Words));
}
