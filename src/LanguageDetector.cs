/*
 * Detects text typed in the wrong keyboard layout and converts it. Each language gets a word model
 * built from an embedded frequency list, and the model scores text by known words and trigram
 * likelihood. Detect converts the text into every allowed layout through the keyboard map and
 * scores each result in its target language. It switches only when one result clearly beats both
 * the runner-up and the unconverted text. CorrectMixed applies the same decision to each token and
 * falls back to the whole-text verdict.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
namespace ILS.Core;

public sealed class LanguageDetector
{
    /// <summary>
    /// All models are built in the constructor, so a missing language resource makes construction
    /// fail.
    /// </summary>
    private readonly Dictionary<Language, WordModel> _models;
    private readonly IKeyboardMap _map;
    public LanguageDetector(IKeyboardMap? map = null)
    {
        _map = map ?? new StandardKeyboardMap();
        _models = Enum.GetValues<Language>().ToDictionary(x => x, x => new WordModel(x));
    }
    public TextScore Score(string text, Language language) => _models[language].Score(text);
    public Detection Detect(string text, Language? source = null, bool automaticTyping = false,
        IEnumerable<Language>? enabledLanguages = null)
    {
        var origin = source ?? Languages.DetectScript(text) ?? Language.English;
        // The origin is always added even when it isn't enabled, so the Single lookup below finds
        // exactly one unconverted candidate.
        var allowed = (enabledLanguages ?? Enum.GetValues<Language>()).ToHashSet();
        var candidates = Enum.GetValues<Language>()
            .Where(x => allowed.Contains(x) || x == origin)
            .Select(target =>
            {
                var converted = _map.Convert(text, origin, target);
                return new Candidate(origin, target, converted, Score(converted, target));
            }).OrderByDescending(x => x.Score.Value).ToArray();
        var best = candidates[0];
        var original = candidates.Single(x => x.Target == origin);
        // With only one candidate the margin stays 0, which fails the 2.2 threshold.
        var margin = candidates.Length > 1 ? best.Score.Value - candidates[1].Score.Value : 0;
        var switchMargin = best.Score.Value - original.Score.Value;
        // Scores of 5.0 for the best, 2.5 for the runner-up and 1.0 for the original give margins
        // of 2.5 and 4.0, and both pass 2.2.
        var confident = best.Target != origin && best.Score.LetterCount >= 3 && best.Score.KnownRatio >= .65 &&
            margin >= 2.2 && switchMargin >= 2.2;
        // Automatic typing vetoes a switch when the source text already holds a plausible word or
        // IsProtected matches.
        if (automaticTyping && (ShouldPreserve(text, origin) || IsProtected(text))) confident = false;
        // The best candidate and all ranked candidates are returned whether or not the result is
        // confident.
        return new Detection(text, best, candidates, confident,
            confident ? $"{origin.Code()} → {best.Target.Code()}" : "Неоднозначно — исходный текст сохранён");
    }
    public string ConvertTo(string text, Language target, Language? source = null)
        => _map.Convert(text, source ?? Languages.DetectScript(text) ?? Language.English, target);
    public bool ShouldPreserve(string text, Language source) => _models[source].HasPlausibleWord(text);
    public string CorrectMixed(string text, IEnumerable<Language>? enabledLanguages = null)
    {
        var allowed = (enabledLanguages ?? Enum.GetValues<Language>()).ToArray();
        // The whole-text verdict supplies the fallback source and target for tokens that can't be
        // decided on their own.
        var whole = Detect(text, enabledLanguages: allowed);
        return Regex.Replace(text, @"\S+", match =>
        {
            if (IsProtected(match.Value)) return match.Value;
            // A token without a detectable script takes the origin chosen for the whole text.
            var sourceLanguage = Languages.DetectScript(match.Value) ?? whole.Best.Source;
            if (ShouldPreserve(match.Value, sourceLanguage)) return match.Value;
            var local = Detect(match.Value, automaticTyping: true, enabledLanguages: allowed);
            if (local.Confident) return local.Best.Text;
            // The fallback needs an enabled target and a converted token that is at least 80%
            // known. The original must also be under 80% known, or have at most two letters and
            // share the whole text's source; && binds tighter than || in that clause.
            if (whole.Confident)
            {
                var converted = _map.Convert(match.Value, sourceLanguage, whole.Best.Target);
                var original = Score(match.Value, sourceLanguage);
                var replacement = Score(converted, whole.Best.Target);
                if (allowed.Contains(whole.Best.Target) && replacement.KnownRatio >= .8 &&
                    (original.KnownRatio < .8 || original.LetterCount <= 2 && sourceLanguage == whole.Best.Source))
                    return converted;
            }
            return match.Value;
        });
    }
    /// <summary>
    /// 'USA' is protected because it has two or more letters and all are uppercase; 'A' is not
    /// protected.
    /// </summary>
    public static bool IsProtected(string text) => text.Length > 128 || text.Any(char.IsDigit) ||
        text.Contains("://") || text.Contains('@') || text.Contains('\\') || text.Contains('_') ||
        Regex.IsMatch(text, @"\.(com|net|org|co\.il|exe|dll)\b", RegexOptions.IgnoreCase) ||
        text.Where(char.IsLetter).ToArray() is { Length: > 1 } letters && letters.All(char.IsUpper);
    private sealed class WordModel
    {
        private readonly Language _language;
        private readonly Dictionary<string, long> _words = new(StringComparer.Ordinal);
        /// <summary>
        /// _total sums every trigram weight and is the denominator of each trigram probability.
        /// </summary>
        private readonly Dictionary<string, double> _trigrams = new(StringComparer.Ordinal);
        private double _total;
        public WordModel(Language language)
        {
            _language = language;
            var code = language switch { Language.Russian => "ru", Language.Hebrew => "he", _ => "en" };
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                $"ILS.Core.Data.{code}.txt") ?? throw new InvalidOperationException($"Missing language resource: {code}");
            using var reader = new StreamReader(stream, Encoding.UTF8);
            for (string? line; (line = reader.ReadLine()) is not null;)
            {
                var index = line.LastIndexOf(' ');
                // The word is everything before the last space. Lines with no space, only a
                // leading space, or a tail that isn't an integer are skipped.
                if (index <= 0 || !long.TryParse(line.AsSpan(index + 1), out var frequency)) continue;
                var word = Normalize(line[..index]);
                // Words are skipped if any character is assigned by Languages.Of to another
                // language, except the three listed marks.
                if (word.Length == 0 || word.Any(c => Languages.Of(c) != language &&
                    c is not ('\'' or '׳' or '״'))) continue;
                // Duplicate words keep the larger frequency, while their trigram weights are added
                // again for each line.
                _words[word] = Math.Max(_words.GetValueOrDefault(word), frequency);
                var padded = "^" + word + "$";
                // A frequency of 99 adds a weight of 2 to each trigram; 'cat' pads to '^cat$',
                // which gives '^ca', 'cat' and 'at$'.
                var weight = Math.Log10(frequency + 1);
                for (var i = 0; i + 3 <= padded.Length; i++)
                {
                    var gram = padded.Substring(i, 3);
                    _trigrams[gram] = _trigrams.GetValueOrDefault(gram) + weight;
                    _total += weight;
                }
            }
        }
        public TextScore Score(string text)
        {
            var tokens = Tokens(text).ToArray();
            // Text without any token that contains a letter scores -20.
            if (tokens.Length == 0) return new(-20, 0, 0);
            double value = 0; int known = 0, letters = 0;
            foreach (var token in tokens)
            {
                letters += token.Count(char.IsLetter);
                if (token.Any(c => Languages.Of(c) != _language &&
                    c is not ('\'' or '׳' or '״')))
                {
                    // A token with foreign characters costs a flat 15 and skips the dictionary
                    // lookup.
                    value -= 15;
                    continue;
                }
                var frequency = Frequency(token);
                if (frequency > 0)
                {
                    known++;
                    // A frequency of 999 scores 3 + 3 = 6.
                    value += 3 + Math.Log10(frequency + 1);
                    continue;
                }
                var padded = "^" + token + "$";
                double sum = 0; int count = 0;
                for (var i = 0; i + 3 <= padded.Length; i++)
                {
                    // The .1 keeps the log of unseen trigrams finite; the token's score is the
                    // mean log probability of its trigrams.
                    sum += Math.Log10((_trigrams.GetValueOrDefault(padded.Substring(i, 3)) + .1) / (_total + 1));
                    count++;
                }
                value += count > 0 ? sum / count : -8;
            }
            // Value and known ratio are averages per token, while letters is a total over all
            // tokens.
            return new(value / tokens.Length, (double)known / tokens.Length, letters);
        }
        private static readonly char[] BoundaryPunctuation = ".,;:!?\"'‘’“”„()[]{}«»…".ToCharArray();
        private static IEnumerable<string> Tokens(string text) => Regex.Matches(Normalize(text), @"\S+")
            .Select(x => x.Value.Trim(BoundaryPunctuation)).Where(x => x.Any(char.IsLetter));
        /// <summary>
        /// Tokens shorter than 3 characters never count as plausible.
        /// </summary>
        public bool HasPlausibleWord(string text) => Tokens(text).Any(token => token.Length >= 3 && IsPlausible(token));
        private bool IsPlausible(string token)
        {
            if (Known(token)) return true;
            if (token.Any(c => Languages.Of(c) != _language)) return false;
            if (_language == Language.Russian)
            {
                string[] endings = ["иями", "ями", "ами", "иях", "ах", "ях", "иям", "ям", "ам", "ием", "ем", "ом",
                    "ов", "ев", "ью", "ию", "ия", "я", "ю", "у", "а", "е", "и", "ы", "ой", "ей"];
                // Every matching ending is tried, so list order doesn't change the result:
                // 'книгами' strips 'ами' to 'книг', which is accepted if 'книга' is known.
                foreach (var ending in endings)
                {
                    if (!token.EndsWith(ending, StringComparison.Ordinal)) continue;
                    var stem = token[..^ending.Length];
                    if (stem.Length >= 4 && (Known(stem) || Known(stem + "ь") || Known(stem + "а") || Known(stem + "я")))
                        return true;
                }
                string[] adjectives = ["ыми", "ими", "ого", "его", "ому", "ему", "ая", "яя", "ую", "юю", "ое", "ее", "ые",
                    "ие", "ой", "ей", "ым", "им", "ом", "ем", "ых", "их"];
                foreach (var ending in adjectives)
                {
                    if (!token.EndsWith(ending, StringComparison.Ordinal)) continue;
                    var stem = token[..^ending.Length];
                    if (stem.Length >= 4 && (Known(stem + "ый") || Known(stem + "ий") || Known(stem + "ой"))) return true;
                }
                // As a last resort, a Russian token needs 4 or more characters, a listed vowel and
                // a model score of at least -4.5.
                return token.Length >= 4 && token.Any(c => "аеёиоуыэюя".Contains(c)) && Score(token).Value >= -4.5;
            }
            if (_language == Language.English)
            {
                foreach (var ending in new[] { "ing", "ed", "es", "s" })
                {
                    if (!token.EndsWith(ending, StringComparison.Ordinal)) continue;
                    var stem = token[..^ending.Length];
                    if (stem.Length < 4) continue;
                    if (Known(stem) || Known(stem + "e")) return true;
                    // 'stopped' strips 'ed' to 'stopp', then its doubled letter is dropped to try
                    // 'stop'.
                    if (stem.Length > 4 && stem[^1] == stem[^2])
                    {
                        if (Known(stem[..^1])) return true;
                    }
                }
            }
            else if (token.Length >= 4)
            {
                // For other languages, either one listed leading letter or ו plus another listed
                // letter is stripped, and the remainder is looked up.
                if ("ובכלמשה".Contains(token[0]) && Known(token[1..])) return true;
                if (token.Length >= 5 && token[0] == 'ו' && "בכלמשה".Contains(token[1]) && Known(token[2..])) return true;
            }
            return false;
        }
        private long Frequency(string word)
        {
            var value = _words.GetValueOrDefault(word);
            // With this fallback, 'don't' also matches a 'dont' entry.
            if (value == 0 && _language == Language.English && word.Contains('\''))
                value = _words.GetValueOrDefault(word.Replace("'", ""));
            return value;
        }
        private bool Known(string word) => Frequency(word) > 0;
        private static string Normalize(string text)
        {
            // Combining marks are dropped except the breve U+0306, so 'ё' becomes 'е' while 'й'
            // recomposes intact.
            var decomposed = text.ToLowerInvariant().Normalize(NormalizationForm.FormD);
            var builder = new StringBuilder();
            foreach (var c in decomposed)
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark || c == '\u0306')
                    builder.Append(c);
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
