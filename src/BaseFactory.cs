/*
 * Discovers, by reflection over its own assembly, each concrete class assignable to T whose
 * SupportedApplicationNames attribute lists the requested application, and creates an instance of
 * it. GetPerAppInstances filters the types and reads their names through
 * GetSupportedApplicationNamesOrEmpty. TryCreateInstance builds each object, preferring a
 * constructor that takes ILogObject over a parameterless one. Types that fail to construct are
 * skipped, so the result can be empty.
 */
using System.Reflection;
using MenuDigger.Attributies;
using MenuDigger.Interfaces;

namespace MenuDigger;

public class BaseFactory<T> where T : class
{
    /// <summary>
    /// Creates instances of all non-abstract classes implementing <typeparamref name="T"/>
    /// that support the specified application.
    /// </summary>
    protected static T[] GetPerAppInstances(string aApplicationName, ILogObject aLogger)
    {
        var types = typeof(BaseFactory<T>).Assembly.GetTypes()
            .Where(aType => aType.IsClass
                            && !aType.IsAbstract
                            && typeof(T).IsAssignableFrom(aType));

        var instances = new List<T>();

        foreach (var type in types)
        {
            // Matching ignores case and blank names. A class marked "OUTLOOK" matches "outlook",
            // while a class without the attribute gets an empty list and never matches.
            var matchesApp = GetSupportedApplicationNamesOrEmpty(type)
                .Any(aName => !string.IsNullOrWhiteSpace(aName)
                              && aName.Equals(aApplicationName, StringComparison.OrdinalIgnoreCase));

            if (!matchesApp) continue;

            if (TryCreateInstance(type, aLogger, out var instance) && instance is not null)
            {
                instances.Add(instance);
            }
        }

        return instances.ToArray();
    }

    private static bool TryCreateInstance(Type aInstanceType, ILogObject aLogger, out T? aInstance)
    {
        aInstance = null;
        // Any exception from a constructor, including the wrapper that Invoke throws, is swallowed
        // and reported as false.
        try
        {
            // Prefer ctor with ILogObject if available
            var ctorWithLogger = aInstanceType.GetConstructor(new[] { typeof(ILogObject) });
            if (ctorWithLogger != null)
            {
                aInstance = (T)ctorWithLogger.Invoke(new object?[] { aLogger });
                return true;
            }

            var defaultCtor = aInstanceType.GetConstructor(Type.EmptyTypes);
            if (defaultCtor is null)
                return false;

            aInstance = (T)Activator.CreateInstance(aInstanceType)!;
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// With inherit: false, a subclass is selected only by its own attribute, never by one on its
    /// base class.
    /// </summary>
    private static string[] GetSupportedApplicationNamesOrEmpty(Type aType)
    {
        return aType
            .GetCustomAttribute<SupportedApplicationNamesAttribute>(inherit: false)?
            .Names ?? Array.Empty<string>();
    }
}
