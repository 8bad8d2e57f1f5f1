/*
 * Retypes text as if the same physical keys were pressed on another layout. Each character is
 * located by position in the source layout's key rows and replaced by the character at that
 * position in the target's rows. Unshifted rows are searched before shifted ones. Characters on no
 * row pass through unchanged, except ё/Ё and `/~ between Russian and other layouts.
 */
using System.Text;

namespace ILS.Core;

public sealed class StandardKeyboardMap : IKeyboardMap
{
    // On the Hebrew layout bare letters are Hebrew and Shift enters Latin.
    // English↔Russian use the standard ЙЦУКЕН↔QWERTY layouts.
    private const string English = "qwertyuiop[]asdfghjkl;'zxcvbnm,./";
    /// <summary>
    /// All six rows list the same 33 keys in the same order, so one index names one physical key
    /// across layouts.
    /// </summary>
    private const string Russian = "йцукенгшщзхъфывапролджэячсмитьбю.";
    private const string Hebrew = "/'קראטוןםפ][שדגכעיחלךף,זסבהנמצתץ.";
    private const string EnglishShift = "QWERTYUIOP{}ASDFGHJKL:\"ZXCVBNM<>?";
    private const string RussianShift = "ЙЦУКЕНГШЩЗХЪФЫВАПРОЛДЖЭЯЧСМИТЬБЮ,";
    private const string HebrewShift = "QWERTYUIOP}{ASDFGHJKL:\"ZXCVBNM><?";

    private static string Keys(Language language, bool shift) => language switch
    {
        Language.English when !shift => English,
        Language.English => EnglishShift,
        Language.Russian when !shift => Russian,
        Language.Russian => RussianShift,
        Language.Hebrew when !shift => Hebrew,
        _ => HebrewShift,
    };

    public string Convert(string text, Language source, Language target)
    {
        if (source == target)
            return text;

        var result = new StringBuilder(text.Length);

        foreach (var character in text)
        {
            // For example, English 'q' is at index 0 and becomes Russian 'й'. A character found
            // here is never treated as shifted.
            var index = Keys(source, shift: false).IndexOf(character);

            if (index >= 0)
            {
                result.Append(Keys(target, shift: false)[index]);
                continue;
            }

            index = Keys(source, shift: true).IndexOf(character);

            if (index >= 0)
            {
                // A shifted character maps to the target's shifted row, but a letter typed into
                // Hebrew uses the unshifted row. For example, English 'Q' at index 0 becomes
                // Hebrew '/'.
                result.Append(Keys(target, !(target == Language.Hebrew && char.IsLetter(character)))[index]);
                continue;
            }

            if (source == Language.Russian && character is 'ё' or 'Ё')
            {
                result.Append(character == 'ё' ? '`' : '~');
            }
            else if (target == Language.Russian && character is '`' or '~')
            {
                result.Append(character == '`' ? 'ё' : 'Ё');
            }
            else
            {
                result.Append(character);
            }
        }

        return result.ToString();
    }
}
