/*
 * Returns the window locators registered for the application, or a single BasicLocator when none
 * match, so the result is never empty.
 */
using MenuDigger.Interfaces;

namespace MenuDigger.Locators;

public class LocatorFactory: BaseFactory<IWindowLocator>
{
    public static IWindowLocator[] GetLocators(string aApplicationName, ILogObject aLogger)
    {
        var locators = GetPerAppInstances(aApplicationName, aLogger);
        if (locators.Length == 0)
        {
            return [new BasicLocator(aLogger)];
        }
        
        return locators;
    }
}
