/*
 * Command-line front end that either dumps an application's menu tree or invokes one menu item by
 * its path, and writes library messages to the console. The top-level code wraps Run so that any
 * exception becomes a one-line error with exit code 1. Usage errors return 2 and success returns
 * 0.
 */
using MenuDigger;
using MenuDigger.Enumerators;
using MenuDigger.Enums;
using MenuDigger.Interfaces;
using MenuDigger.Invokers;

var logger = new ConsoleLog();

try
{
    return Run(args, logger);
}
catch (Exception error)
{
    // For example "Application notepad window not found." when the app is not running.
    Console.Error.WriteLine($"error: {error.Message}");
    return 1;
}

static int Run(string[] aArgs, ILogObject aLogger)
{
    if (aArgs.Length is 2 or 3 && aArgs[0] == "dump")
    {
        var mode = EMenuEnumerationMode.Hybrid;
        // A third argument must parse, ignoring case, to a defined mode. Enum.TryParse also
        // accepts numeric text and succeeds even for numbers outside the enum, so IsDefined turns
        // those away.
        if (aArgs.Length == 3 && !(Enum.TryParse(aArgs[2], true, out mode) && Enum.IsDefined(mode)))
        {
            return PrintUsage();
        }

        var track = MenuEnumerator.DumpAllMenus(aArgs[1], aLogger, mode);
        track.PrintToConsole();
        // Prints the readable tree first, then the same track converted to the model and
        // serialized as JSON.
        Console.WriteLine(track.ToMnApplication().json());
        return 0;
    }

    if (aArgs.Length is 3 or 4 && aArgs[0] == "invoke")
    {
        // The path is split on '/', so "File/Open" becomes ["File", "Open"]. Without a fourth
        // argument, null is passed as the additional info.
        MenuInvoker.ExecuteByNames(aArgs[1], aArgs[2].Split('/'), aArgs.Length == 4 ? aArgs[3] : null!, aLogger);
        return 0;
    }

    return PrintUsage();
}

static int PrintUsage()
{
    Console.Error.WriteLine("""
        usage:
          dump APP [Win32|Uia|Hybrid]
          invoke APP "Top/Sub/Item" [additionalInfoJson]
        """);
    return 2;
}

/// <summary>
/// Writes each library message to the console as "level: message".
/// </summary>
class ConsoleLog : ILogObject
{
    public void log(ELogLevel aLevel, string aMessage) => Console.WriteLine($"{aLevel}: {aMessage}");
}
