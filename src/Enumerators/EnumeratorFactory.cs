/*
 * Chooses the menu enumerators to run for an application. Enumerators registered for the
 * application name are used on their own when there are any; otherwise the enumeration mode
 * selects Win32, UIA, or both.
 */
using System;
using System.Collections.Generic;

using MenuDigger.Enums;
using MenuDigger.Interfaces;

namespace MenuDigger.Enumerators;

public class EnumeratorFactory : BaseFactory<IMenuEnumerator>
{
    public static IMenuEnumerator[] GetEnumerators
    (
        EMenuEnumerationMode aMode,
        string aApplicationName,
        ILogObject aLogger
    )
    {
        List<IMenuEnumerator> lResult = [];

        IMenuEnumerator[] lPerAppInstances = GetPerAppInstances(aApplicationName, aLogger);
        // A non-empty per-application set is returned before the switch, so the mode is ignored
        // and an out-of-range mode does not throw.
        if (lPerAppInstances.Length != 0)
        {
            return lPerAppInstances;
        }

        switch (aMode)
        {
            case EMenuEnumerationMode.Win32:
                lResult.Add(new Win32MenuEnumerator(aLogger));
                break;
            case EMenuEnumerationMode.Uia:
                lResult.Add(new UiaMenuEnumerator(aLogger));
                break;
            // Hybrid yields an array ordered Win32 first, then UIA.
            case EMenuEnumerationMode.Hybrid:
                lResult.Add(new Win32MenuEnumerator(aLogger));
                lResult.Add(new UiaMenuEnumerator(aLogger));
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(aMode), aMode, null);
        }

        return lResult.ToArray();
    }
}
