using FlaUI.Core.AutomationElements;
using FlaUI.Core.Conditions;
using FlaUI.Core.Definitions;
using MenuDigger.Enums;
using MenuDigger.Model;

namespace MenuDigger.Extensions;

public static partial class AutomationElementExtensions
{
	private const int PropertyRetryDelayMilliseconds = 50;

	/// <summary>
	/// Tries to get a child menu container or return null.
	/// </summary>
	public static AutomationElement TryGetChildMenuContainer(this AutomationElement aOwnerMenuItem)
	{
		try
		{
			// A failed lookup yields null, so callers fall back to searching visible menus.
			return aOwnerMenuItem.FindFirstChild(aCf => aCf.ByControlType(ControlType.Menu));
		}
		catch
		{
			return null;
		}
	}

	public static MenuItemTrack ToMenuItemTrack(this AutomationElement aElement, string[] aParentPath)
	{
		var name = aElement.GetSafeName();

		// The parent path is copied, and the caller's array is left unchanged.
		List<string> appendedPath = [.. aParentPath];
		appendedPath.Add(name);

		// ExpandCollapse is recorded for any element that supports it, otherwise Invoke, even if
		// the element is really a leaf.
		var pattern = aElement.Patterns.ExpandCollapse.IsSupported
			? EPatternType.ExpandCollapse
			: EPatternType.Invoke;

		return MenuItemTrack.CreateUiaInstance(
			aElement.GetRuntimeIdString(),
			name,
			pattern,
			[.. appendedPath],
			aElement.GetSafeAutomationId());
	}

	/// <summary>
	/// Gets the safe name of the automation element, with a retry mechanism for unavailable addressing.
	/// </summary>
	/// <param name="aElement">The UI automation element to get the name from</param>
	/// <param name="aRetry">Internal flag to prevent infinite retry loops</param>
	/// <returns>The element name or "-" if not available</returns>
	public static string GetSafeName(this AutomationElement aElement, bool aRetry = false, string aEmptyReplacement = NoNameReplacement)
	{
		try
		{
			// Whitespace-only names are treated as missing and replaced.
			if (aElement.Properties.Name.TryGetValue(out var name) && !string.IsNullOrWhiteSpace(name))
			{
				return name;
			}
		}
		catch
		{
			// A failed read is retried once after 50 ms. A second failure returns the replacement
			// without throwing.
			if (!aRetry)
			{
				Thread.Sleep(PropertyRetryDelayMilliseconds);
				return aElement.GetSafeName(true, aEmptyReplacement);
			}
		}

		return aEmptyReplacement;
	}

	/// <summary>
	/// Gets the safe AutomationId of the automation element.
	/// </summary>
	/// <param name="aElement">The UI automation element to get the AutomationId from</param>
	/// <returns>The AutomationId or null if not available</returns>
	public static string GetSafeAutomationId(this AutomationElement aElement)
	{
		try
		{
			if (aElement.Properties.AutomationId.TryGetValue(out var automationId) && !string.IsNullOrWhiteSpace(automationId))
			{
				return automationId;
			}
		}
		catch
		{
		}

		return null;
	}

	/// <summary>
	/// Gets the ControlType of the automation element safely.
	/// </summary>
	/// <param name="aElement">The UI automation element to get the ControlType from</param>
	/// <returns>The ControlType or ControlType.Unknown if not available</returns>
	public static ControlType GetSafeControlType(this AutomationElement aElement)
	{
		try
		{
			return aElement.ControlType;
		}
		catch
		{
			return ControlType.Unknown;
		}
	}

	/// <summary>
	/// Gets the runtime ID string of the automation element.
	/// </summary>
	/// <param name="aElement">The UI automation element to get the runtime ID from</param>
	/// <returns>The runtime ID as a string, or a new GUID string if not available</returns>
	public static string GetRuntimeIdString(this AutomationElement aElement)
	{
		try
		{
			// Runtime id parts are joined with "-", so {42, 1234, 5} becomes "42-1234-5".
			if (aElement.Properties.RuntimeId.TryGetValue(out var runtimeId) && runtimeId != null && runtimeId.Length > 0)
			{
				return string.Join("-", runtimeId);
			}
		}
		catch
		{
		}

		// Fallback to a new GUID when runtime id can't be read
		return Guid.NewGuid().ToString("N");
	}

	#region Pattern

	/// <summary>
	/// Executes an automation element using its best available pattern.
	/// Prioritizes Selection pattern, then Toggle, then Invoke patterns, and finally falls back to synthetic mouse click if no patterns are available.
	/// </summary>
	/// <param name="aElement">The UI automation element to execute</param>
	private static void ExecuteElementBySelection(this AutomationElement aElement)
	{
		if (aElement.Patterns.SelectionItem.IsSupported)
		{
			var selectionPattern = aElement.Patterns.SelectionItem.Pattern;
			// Select runs only when the item is not already selected, which makes a repeat call
			// harmless. Toggle, by contrast, flips the state on every call.
			if (selectionPattern.IsSelected.Value != true)
			{
				selectionPattern.Select();
			}

			return;
		}

		if (aElement.Patterns.Toggle.IsSupported)
		{
			aElement.Patterns.Toggle.Pattern.Toggle();
			return;
		}

		if (aElement.Patterns.Invoke.IsSupported)
		{
			aElement.Patterns.Invoke.Pattern.Invoke();
			return;
		}

		SafeClick(aElement);
	}

	/// <summary>
	/// Executes an automation element using Invoke patterns or falls back to mouse click.
	/// If Invoke pattern is supported, uses it; otherwise performs synthetic mouse click.
	/// </summary>
	/// <param name="aElement">The UI automation element to invoke</param>
	private static void ExecuteElementByInvoke(this AutomationElement aElement)
	{
		if (aElement.Patterns.Invoke.IsSupported)
		{
			aElement.Patterns.Invoke.Pattern.Invoke();
			return;
		}

		SafeClick(aElement);
	}

	/// <summary>
	/// Executes an automation element by expanding collapsed elements or falls back to mouse click.
	/// If ExpandCollapse pattern is supported and element is collapsed/partially expanded, expands it; otherwise performs synthetic mouse click.
	/// </summary>
	/// <param name="aElement">The UI automation element to expand or click</param>
	private static void ExecuteElementByExpandCollapse(this AutomationElement aElement)
	{
		if (aElement.Patterns.ExpandCollapse.IsSupported)
		{
			var expCollPattern = aElement.Patterns.ExpandCollapse.Pattern;
			// An element that is already Expanded or is a LeafNode gets no action and no click.
			switch (expCollPattern.ExpandCollapseState.Value)
			{
				case ExpandCollapseState.Collapsed or ExpandCollapseState.PartiallyExpanded:
					expCollPattern.Expand();
					break;
			}

			return;
		}

		SafeClick(aElement);
	}

	/// <summary>
	/// Executes an automation element using the specified interaction pattern.
	/// Dispatches to the appropriate pattern-specific execution method.
	/// </summary>
	/// <param name="aElement">The UI automation element to execute</param>
	/// <param name="aPattern">The pattern type to use (Invoke, ExpandCollapse, or Selection)</param>
	/// <exception cref="NotSupportedException">Thrown when an unsupported pattern type is specified</exception>
	public static void ExecuteElementByPattern(this AutomationElement aElement, EPatternType aPattern)
	{
		switch (aPattern)
		{
			case EPatternType.Invoke:
				ExecuteElementByInvoke(aElement);
				break;

			case EPatternType.ExpandCollapse:
				ExecuteElementByExpandCollapse(aElement);
				break;

			case EPatternType.Selection:
				ExecuteElementBySelection(aElement);
				break;

			default:
				// Any pattern value other than the three handled ones throws before touching the
				// element.
				throw new NotSupportedException($"Unsupported pattern: {aPattern}");
		}
	}

	#endregion

	/// <summary>
	/// Nameless elements are reported as "-". Path steps of "-" in MsOffice365Invoker rely on this
	/// value.
	/// </summary>
	public const string NoNameReplacement = "-";

	/// <summary>
	/// Clicks the element; a failed click is ignored.
	/// </summary>
	public static void SafeClick(this AutomationElement aElement)
	{
		try
		{
			aElement.Click();
		}
		catch
		{
		}
	}

	public static bool IsVisible(this AutomationElement aElement)
	{
		try
		{
			if (aElement.Properties.IsOffscreen.TryGetValue(out var offscreen))
			{
				return !offscreen;
			}
		}
		catch
		{
		}
        
		// An unreadable IsOffscreen value counts as not visible.
		return false;
	}

	public static void ExpandOrClickToOpen(this AutomationElement aElement)
	{
		if (aElement.Patterns.ExpandCollapse.IsSupported)
		{
			var pattern = aElement.Patterns.ExpandCollapse.Pattern;
			var state = pattern.ExpandCollapseState.Value;
			// Expanded or leaf items are clicked instead, because some items open their panel only
			// on a click.
			if (state == ExpandCollapseState.Collapsed || state == ExpandCollapseState.PartiallyExpanded)
			{
				pattern.Expand();
			}
			else
			{
				// fallback: klik (niektore polozky otvoria panel klikom, nie Expand)
				SafeClick(aElement);
			}
		}
		else
		{
			// fallback: simulovany klik
			SafeClick(aElement);
		}
	}
}
