using UnityEngine;
using System;

/// <summary>
/// Range attribute adds a tooltip to the property in the Unity inspector.
/// </summary>
/// <remarks>
/// Used for float and int fields.
/// </remarks>
public class
RangedTooltipAttribute : PropertyAttribute
{
	public readonly
	float
	min;
	
	public readonly
	float
	max;
	
	public readonly
	string
	text;
	
	/// <summary>
	/// Bounds are stored as given; callers keep min no greater than max.
	/// </summary>
	public
	RangedTooltipAttribute( string tooltipText, float minValue, float maxValue )
	{
		text = tooltipText;
		min = minValue;
		max = maxValue;
	}
}
