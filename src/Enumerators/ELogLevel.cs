/*
 * Log severity levels; their numeric values rise from Trace (0) to Error (4).
 */
namespace MenuDigger.Enumerators;

public enum ELogLevel
{
    Trace,
    Debug,
    Info,
    Warn,
    Error
}
