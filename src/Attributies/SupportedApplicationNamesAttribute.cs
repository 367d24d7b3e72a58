/*
 * Non-inherited class attribute holding application names; an explicit null array becomes empty,
 * so Names is never null.
 */
using System;

namespace MenuDigger.Attributies;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class SupportedApplicationNamesAttribute : Attribute
{
    public string[] Names { get; }
    public SupportedApplicationNamesAttribute(params string[] names)
    {
        Names = names ?? Array.Empty<string>();
    }
}
