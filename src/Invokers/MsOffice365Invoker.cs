/*
 * Runs an Office ribbon command by walking a path of names: the first name picks a tab item, the
 * second a same-named group inside that tab's panel, and later names are resolved recursively
 * below that group. Extra info from the caller may replace the path, and its AutomationId is tried
 * when path resolution fails. The element reached is executed with the pattern the caller asks
 * for.
 */
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Definitions;
using MenuDigger.Attributies;
using MenuDigger.Bases;
using MenuDigger.Enumerators;
using MenuDigger.Enums;
using MenuDigger.Extensions;
using MenuDigger.Interfaces;
using MenuDigger.Model;

namespace MenuDigger.Invokers;

[SupportedApplicationNames("WINWORD", "EXCEL", "POWERPNT")]
public class MsOffice365Invoker(ILogObject aLogger) : WindowLocatorHelper, IInvoker
{
	private readonly ILogObject mLogger = aLogger;

	public string Name => "MS Office 365 Invoker";

	public bool ExecuteElement(string aApplicationName, string[] aPath, AdditionalInfo aAdditionalInfo, EPatternType aPatternForLast)
	{
		Window window = GetWindow(aApplicationName, mLogger);

		// A TruePath in the extra info takes precedence over the path that was passed in.
		var path = aAdditionalInfo?.TruePath ?? aPath;

		// The AutomationId kept by the enumerator is tried when the path leads nowhere.
		return executeByPath(aApplicationName, window, path, aPatternForLast)
		       || (aAdditionalInfo?.AutomationId is { } automationId
		           && executeByAutomationId(aApplicationName, window, automationId));
	}

	private bool executeByPath(string aApplicationName, Window aMainWindow, string[] aPath, EPatternType aPatternForLast)
	{
		// An empty path does nothing and still counts as success.
		if (aPath.Length == 0)
		{
			return true;
		}

		var tabItem = aMainWindow.FindAllDescendants(a => 
				a.ByControlType(ControlType.TabItem)
					.And(a.ByName(aPath[0], PropertyConditionFlags.None)))
			.FirstOrDefault();
		if (tabItem == null)
		{
			return false;
		}

		tabItem.Focus();

		// A one-name path stops after focusing the tab and counts as success.
		if (aPath.Length == 1)
		{
			return true;
		}

		// The tab's panel is found as a Group carrying the tab's own name; if it is missing,
		// target stays null and the call fails.
		var tabPanel = aMainWindow.FindAllDescendants(a => 
				a.ByControlType(ControlType.Group)
					.And(a.ByName(tabItem.Name, PropertyConditionFlags.None)))
			.FirstOrDefault();

		var target = tabPanel?.FindAllDescendants(a => 
				a.ByControlType(ControlType.Group)
					.And(a.ByName(aPath[1], PropertyConditionFlags.None)))
			.FirstOrDefault();
		if (target == null)
		{
			return false;
		}

		// Names 0 and 1 are already used by the tab and the group, so the search starts at depth
		// 2; with a two-name path the group itself is returned.
		var foundElement = GetElement(target, aPath, 2);
		if (foundElement == null)
		{
			mLogger.log(ELogLevel.Error, $"Cannot find target element {string.Join(",", aPath)} for application ${aApplicationName}.");
			return false;
		}

		// The final control is run with the pattern the caller asked for.
		foundElement.ExecuteElementByPattern(aPatternForLast);

		return true;
	}

	private bool executeByAutomationId(string aApplicationName, Window aMainWindow, string aAutomationId)
	{
		// Only Edit controls with this AutomationId match, and they are run with Invoke, or a
		// click when Invoke is unsupported.
		var target = aMainWindow.FindAllDescendants(a => 
				a.ByAutomationId(aAutomationId, PropertyConditionFlags.None)
					.And(a.ByControlType(ControlType.Edit)))
			.FirstOrDefault();
		if (target == null)
		{
			mLogger.log(ELogLevel.Error, $"Cannot find target element with AutomationId {aAutomationId} for application ${aApplicationName}.");
			return false;
		}

		target.ExecuteElementByPattern(EPatternType.Invoke);

		return true;
	}

	/// <summary>
	/// Recursively resolves an element by traversing the UI automation tree path.
	/// Handles expand/collapse patterns and navigates through levels by name.
	/// </summary>
	/// <param name="aParent">Parent automation element to search in.</param>
	/// <param name="aPath">Complete path of element names to traverse.</param>
	/// <param name="aDepth">Current depth level in the path array.</param>
	/// <returns>Automation element found at the specified path, or null if not found.</returns>
	private static AutomationElement GetElement(AutomationElement aParent, string[] aPath, int aDepth)
	{
		if (aDepth >= aPath.Length)
		{
			return aParent;
		}

		var currentName = aPath[aDepth];
		Console.WriteLine(currentName);

		// Expanding first lets the children of a collapsed control be listed.
		if (aParent.Patterns.ExpandCollapse.IsSupported)
		{
			aParent.ExecuteElementByPattern(EPatternType.ExpandCollapse);
		}

		// Children whose control type is Unknown, including those whose type cannot be read, are
		// skipped, as are Edit controls.
		var children = aParent
			.FindAllChildren()
			.Where(aChild => aChild.GetSafeControlType() is not (ControlType.Unknown or ControlType.Edit))
			.ToArray();

		// A "-" in the path asks for an unnamed child, since GetSafeName returns "-" when no name
		// is available.
		if (currentName == "-")
		{
			return children
				.Where(aChild => aChild.GetSafeName() == "-")
				.Select(aChild => aDepth == aPath.Length - 1 ? aChild : GetElement(aChild, aPath, aDepth + 1))
				.OfType<AutomationElement>().FirstOrDefault();
		}

		// Each child with this name is tried in order, and the search backtracks when its subtree
		// does not resolve.
		foreach (var child in children.Where(aChild => aChild.GetSafeName() == currentName))
		{
			var result = aDepth == aPath.Length - 1 ? child : GetElement(child, aPath, aDepth + 1);

			if (result != null)
			{
				return result;
			}
		}

		// If no named child resolves, an unnamed child stands in for the name. For example, in
		// Home, Font, Bold, a Bold button whose name cannot be read still matches.
		return children
			.Where(aChild => aChild.GetSafeName() == "-")
			.Select(aChild => aDepth == aPath.Length - 1 ? aChild : GetElement(aChild, aPath, aDepth + 1))
			.OfType<AutomationElement>().FirstOrDefault();
	}
}
