/*
 * Joins the command-line arguments into one text, then prints the detection verdict, each scored
 * candidate, the mixed-layout correction and the text in every case mode.
 */
using ILS.Core;

var text = string.Join(' ', args);
var detector = new LanguageDetector();

var detection = detector.Detect(text);
Console.WriteLine($"{detection.Reason} (confident: {detection.Confident})");
foreach (var candidate in detection.Candidates)
    Console.WriteLine($"{candidate.Target.Code()}: {candidate.Text} ({candidate.Score.Value:0.00})");

Console.WriteLine($"Corrected: {detector.CorrectMixed(text)}");

foreach (var mode in Enum.GetValues<CaseMode>())
    Console.WriteLine($"{mode}: {CaseConverter.Convert(text, mode)}");
