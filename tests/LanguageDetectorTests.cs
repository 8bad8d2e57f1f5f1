/*
 * Exercises LanguageDetector: conversion with the source taken from the script, confident
 * detection and its reasons, and the limits set by short text, disabled languages, an explicit
 * source and automatic typing. It also covers word-by-word correction of mixed text, scoring, the
 * protection rules, and plausibility checks that reach known words through their inflected forms.
 */
using ILS.Core;

namespace ILS.Core.Tests;

public class LanguageDetectorTests
{
    // Loading the three word models is the slow part, so the tests share one detector.
    private static readonly LanguageDetector Detector = new();

    /// <summary>
    /// No source is passed, so the Latin script of the input makes the detector read it as typed on
    /// the English layout.
    /// </summary>
    [Fact]
    public void ConvertToTakesTheSourceFromTheScript() =>
        Assert.Equal("привет", Detector.ConvertTo("ghbdtn", Language.Russian));

    [Fact]
    public void DetectsAConfidentSwitchAndKeepsCorrectText()
    {
        var detection = Detector.Detect("ghbdtn vbh");
        Assert.True(detection.Confident);
        Assert.Equal("привет мир", detection.Best!.Text);
        Assert.Equal("EN → RU", detection.Reason);
        // Three candidates come back, as many as the Language enum has members.
        Assert.Equal(3, detection.Candidates.Count);

        var kept = Detector.Detect("hello world");
        Assert.False(kept.Confident);
        // Text that already reads as English is not switched, and the reason reports the ambiguous
        // case with the original kept.
        Assert.Equal("Неоднозначно — исходный текст сохранён", kept.Reason);
    }

    [Fact]
    public void DetectNeverSwitchesShortTextOrToALanguageThatIsNotEnabled()
    {
        // Two letters are too short for a confident switch.
        Assert.False(Detector.Detect("ds").Confident);
        var detection = Detector.Detect("ghbdtn vbh", enabledLanguages: [Language.English, Language.Hebrew]);
        Assert.False(detection.Confident);
        // Russian is not enabled, so no Russian candidate appears and nothing is confident.
        Assert.DoesNotContain(detection.Candidates, x => x.Target == Language.Russian);
    }

    [Fact]
    public void DetectUsesAnExplicitSourceInPlaceOfTheScript()
    {
        // Most of the letters are Cyrillic, so the script alone would read the text as Russian.
        var detection = Detector.Detect("привет vbh", source: Language.English);
        Assert.True(detection.Confident);
        Assert.Equal("привет мир", detection.Best!.Text);
        // Without the explicit source, the mostly Cyrillic text is taken as Russian and is not
        // switched.
        Assert.False(Detector.Detect("привет vbh").Confident);
    }

    [Fact]
    public void AutomaticTypingKeepsProtectedOrPlausibleText()
    {
        // Without automatic typing both inputs switch; with it, the all-caps text stays because it
        // is protected, like "NASA", and the text holding the real word "here" stays because it is
        // plausible.
        Assert.True(Detector.Detect("GHBDTN VBH").Confident);
        Assert.False(Detector.Detect("GHBDTN VBH", automaticTyping: true).Confident);
        Assert.True(Detector.Detect("ghbdtn vbh here").Confident);
        Assert.False(Detector.Detect("ghbdtn vbh here", automaticTyping: true).Confident);
    }

    [Fact]
    public void CorrectMixedFixesOnlyTheWrongLayoutWords()
    {
        Assert.Equal("привет world", Detector.CorrectMixed("ghbdtn world"));
        // The all-caps "RFR" is protected and kept, while the words on either side are converted.
        Assert.Equal("привет RFR дела", Detector.CorrectMixed("ghbdtn RFR ltkf"));
    }

    [Fact]
    public void ScoresKnownWordsAboveUnknownOnesAndOtherScriptsLow()
    {
        var known = Detector.Score("hello", Language.English);
        var unknown = Detector.Score("xqzvk", Language.English);
        Assert.True(known.Value > unknown.Value);
        Assert.Equal(1, known.KnownRatio);
        Assert.Equal(0, unknown.KnownRatio);
        // Text with no letters scores -20, and text written in another script scores -15.
        Assert.Equal(-20, Detector.Score("123 ...", Language.English).Value);
        Assert.Equal(-15, Detector.Score("привет", Language.English).Value);
    }

    /// <summary>
    /// Each protected case hits one rule: digits mixed with letters, a URL scheme, '@', a backslash
    /// path, an underscore, a dotted domain, or all capitals.
    /// </summary>
    [Theory]
    [InlineData("hello", false)]
    [InlineData("a1", true)]
    [InlineData("http://site", true)]
    [InlineData("me@site", true)]
    [InlineData(@"c:\temp", true)]
    [InlineData("snake_case", true)]
    [InlineData("site.com", true)]
    [InlineData("NASA", true)]
    public void IsProtectedFollowsEachRule(string text, bool expected) =>
        Assert.Equal(expected, LanguageDetector.IsProtected(text));

    /// <summary>
    /// A run of 129 characters is protected by length alone.
    /// </summary>
    [Fact]
    public void IsProtectedKeepsLongText() => Assert.True(LanguageDetector.IsProtected(new string('a', 129)));

    [Fact]
    public void ShouldPreserveFindsPlausibleWordsThroughTheirForms()
    {
        // Inflected or prefixed forms of known words count as plausible: a Russian case ending, an
        // English -ing form with a doubled consonant, and a Hebrew prefix letter.
        Assert.False(Detector.ShouldPreserve("ghbdtn", Language.English));
        Assert.True(Detector.ShouldPreserve("работами", Language.Russian));
        Assert.True(Detector.ShouldPreserve("dropping", Language.English));
        Assert.True(Detector.ShouldPreserve("כשלום", Language.Hebrew));
    }
}
