/*
 * Classifies characters as Hebrew, Cyrillic or ASCII Latin by code range and picks a text's most
 * frequent script. DetectScript returns null when no character matches. On a tie, the script seen
 * first wins, because grouping keeps first-seen order and the sort is stable.
 */
namespace ILS.Core;

public static class Languages
{
    public static Language? Of(char c) =>
        c is >= '\u05D0' and <= '\u05EA' ? Language.Hebrew :
        c is >= '\u0400' and <= '\u04FF' ? Language.Russian :
        c is >= 'a' and <= 'z' or >= 'A' and <= 'Z' ? Language.English :
        null;

    public static Language? DetectScript(string text) =>
        text
            .Select(Of)
            .Where(x => x is not null)
            .Select(x => x!.Value)
            .GroupBy(x => x)
            .OrderByDescending(x => x.Count())
            .Select(x => (Language?)x.Key)
            .FirstOrDefault();

    public static string Code(this Language language) =>
        language switch
        {
            Language.Russian => "RU",
            Language.Hebrew => "HE",
            _ => "EN",
        };
}
