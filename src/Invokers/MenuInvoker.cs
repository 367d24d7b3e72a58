/*
 * Runs a menu command by its name path. It parses the optional JSON extra data, takes the
 * application's invokers, logs their names and asks each one in turn to execute the element.
 */
using MenuDigger.Enums;
using MenuDigger.Invokers;
using MenuDigger.Model;
using System.Linq;
using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;
using MenuDigger.Interfaces;
using MenuDigger.Enumerators;
using System.Runtime.CompilerServices;

namespace MenuDigger.Invokers
{
    public static class MenuInvoker
    {
        public static void ExecuteByNames(string aApplicationName, string[] aNamesPath, string aAdditionalInfo, ILogObject aLogger, EPatternType aPatternForLast =EPatternType.Invoke)
        {
            // A null string skips parsing and passes null on to the invokers.
            var additionalInfo = aAdditionalInfo == null ? null : AdditionalInfo.FromJson(aAdditionalInfo);
            
            var invokers = InvokerFactory.GetInvokers(aApplicationName, aLogger);
            // Provide list of invokers(used for logging information)
            var invokerList = string.Join(", ", invokers.Select(aInvoker => aInvoker.Name));
            aLogger.log(ELogLevel.Info, $"Using {invokerList} invoker(s) for application '{aApplicationName}'.");
            
            // Any stops at the first invoker that reports success, so later invokers are not
            // called, and the boolean outcome is not returned.
            invokers.Any(aInvoker => aInvoker.ExecuteElement(aApplicationName, aNamesPath, additionalInfo, aPatternForLast));
        }
    }
}
