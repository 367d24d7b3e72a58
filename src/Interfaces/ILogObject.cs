/*
 * Single-method logging sink that takes a severity level and message text.
 */
using MenuDigger.Enumerators;

namespace MenuDigger.Interfaces;

public interface ILogObject
{
    void log(ELogLevel aLevel, string aMessage);
}
