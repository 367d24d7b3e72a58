/*
 * Returns the invokers registered for the application, or a single UiaInvoker when none match, so
 * the result is never empty.
 */
using MenuDigger.Interfaces;

namespace MenuDigger.Invokers;

public class InvokerFactory: BaseFactory<IInvoker>
{
    public static IInvoker[] GetInvokers(string aApplicationName, ILogObject aLogger)
    {
        var invokers = GetPerAppInstances(aApplicationName, aLogger);
        if (invokers.Length == 0)
        {
            return [new UiaInvoker(aLogger)];
        }
        
        return invokers;
    }
}
