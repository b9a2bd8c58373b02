using System;

/**
 * Marks a string field that holds a text id: the text shown is LocaleManager.GetString(id).
 */
[AttributeUsage(AttributeTargets.Field)]
public class TextIdAttribute : Attribute
{
	/// <summary>
	/// Marker only. It has no data or behaviour of its own.
	/// </summary>
	public TextIdAttribute()
	{
	}
}
