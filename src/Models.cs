/*
 * Shared language and case-mode enums and the contract for keyboard layout conversion.
 */
namespace ILS.Core;

public enum Language { English, Russian, Hebrew }
public enum CaseMode { Upper, Lower, Sentence, Words }
public interface IKeyboardMap { string Convert(string text, Language source, Language target); }
