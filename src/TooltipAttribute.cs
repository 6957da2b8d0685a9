using UnityEngine;

/// <summary>
/// Tooltip attribute adds a tooltip to the property in the Unity inspector.
/// </summary>
public class
TooltipAttribute : PropertyAttribute
{
	public readonly
	string
	text;
	
	/// <summary>
	/// Text is stored unchanged; null is not checked.
	/// </summary>
	public
	TooltipAttribute( string tooltipText )
	{
		text = tooltipText;
	}
}
