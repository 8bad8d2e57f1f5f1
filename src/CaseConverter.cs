/*
 * Converts text to upper, lower, word-capitalized or sentence-capitalized form using
 * invariant-culture casing. Word and sentence modes first lowercase everything and then uppercase
 * only the first grapheme of each word or sentence. IsSentenceEnd judges each period from the
 * lowercased text and the period's character offset.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ILS.Core;

public static class CaseConverter
{
    public static string Convert(string text, CaseMode mode)
    {
        if (mode == CaseMode.Upper)
            return text.ToUpperInvariant();

        if (mode == CaseMode.Lower)
            return text.ToLowerInvariant();

        var lower = text.ToLowerInvariant();

        if (mode == CaseMode.Words)
        {
            return Regex.Replace(
                lower,
                @"\p{L}[\p{L}\p{M}]*(?:['’׳]\p{L}[\p{L}\p{M}]*)*",
                match => Capitalize(match.Value));
        }

        // Sentence mode.
        var result = new StringBuilder(lower.Length);
        var capitalizeNext = true;

        // Walking text elements uppercases a letter together with its combining marks.
        var enumerator = StringInfo.GetTextElementEnumerator(lower);
        var index = 0;

        while (enumerator.MoveNext())
        {
            var element = enumerator.GetTextElement();
            var upper = element.ToUpperInvariant();
            var changed = element != upper;

            result.Append(capitalizeNext && changed ? upper : element);

            // Only letters clear the flag, so spaces and digits after "!" are skipped. A letter
            // with no case form, such as Hebrew, clears it without being changed.
            if (element.Any(char.IsLetter))
                capitalizeNext = false;

            if (element == "!" || element == "?" || element == "\n" || element == "\r\n")
                capitalizeNext = true;

            if (element == "." && IsSentenceEnd(lower, index))
                capitalizeNext = true;

            // index is the UTF-16 offset of the next element in lower, which IsSentenceEnd indexes
            // into.
            index += element.Length;
        }

        return result.ToString();
    }

    private static string Capitalize(string word)
    {
        var enumerator = StringInfo.GetTextElementEnumerator(word);

        if (!enumerator.MoveNext())
            return word;

        var first = enumerator.GetTextElement();
        return first.ToUpperInvariant() + word[first.Length..];
    }

    private static bool IsSentenceEnd(string text, int index)
    {
        // A period between digits, as in "3.14", is a decimal point.
        if (index > 0 && index + 1 < text.Length &&
            char.IsDigit(text[index - 1]) &&
            char.IsDigit(text[index + 1]))
            return false;

        // In "..." only the last period can end a sentence, since the text before it ends in '.',
        // not letters.
        if (index + 1 < text.Length && text[index + 1] == '.')
            return false;

        var before = Regex.Match(text[..index], @"[\p{L}]+$").Value;

        var next = index + 1 < text.Length ? text[index + 1] : '\0';

        // A single letter before the period, such as an initial in "j. smith", does not end a
        // sentence.
        if (before.Length == 1) return false;
        string[] abbreviations = ["mr", "mrs", "ms", "dr", "prof", "г", "ул", "рис", "стр", "им"];
        if (abbreviations.Contains(before)) return false;
        // A sentence ends only at the end of the text, or before whitespace, a closing quote or a
        // parenthesis, so "file.txt" does not count.
        return index + 1 == text.Length || char.IsWhiteSpace(next) || next is '"' or ')' or '»' or '”';
    }
}
