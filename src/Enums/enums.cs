/*
 * Choices for the menu enumeration mode, the menu item kind, and the UI Automation pattern.
 */
namespace MenuDigger.Enums;

public enum EMenuEnumerationMode
{
    Win32,
    Uia,
    Hybrid
}

public enum EMenuItemType
{
    Win32,
    Uia
}

public enum EPatternType
{
    Invoke,
    ExpandCollapse,
    Selection,
    None
}
