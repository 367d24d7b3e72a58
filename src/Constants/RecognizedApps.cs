/*
 * Fixed application name strings that callers can pass or compare as application names.
 */
namespace MenuDigger.Constants;

public static class RecognizedApps
{
    public const string OUTLOOK = "OUTLOOK";
    public const string WORD = "WINWORD";
    public const string EXCEL = "EXCEL";
    public const string POWERPOINT = "POWERPNT";
}
