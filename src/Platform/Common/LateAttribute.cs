using System;

/**
 * Marks an asset field (or array of assets) that is loaded late: the field may be empty and a
 * hidden string field beside it (named after it with "Id"/"Ids") holds the asset id, which
 * AssetId resolves to the loaded asset when the value is read.
 */
[AttributeUsage(AttributeTargets.Field)]
public class LateAttribute : Attribute
{
	public LateAttribute()
	{
	}
}
