/*
 * Records for a text's score, a conversion candidate between two languages, and a detection with
 * its reasoning.
 */
namespace ILS.Core;

public sealed record TextScore(double Value, double KnownRatio, int LetterCount);

public sealed record Candidate(Language Source, Language Target, string Text, TextScore Score);

public sealed record Detection(
    string Original,
    Candidate? Best,
    IReadOnlyList<Candidate> Candidates,
    bool Confident,
    string Reason);
