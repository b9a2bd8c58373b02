/// <summary>
/// Marks the kind of a saved value; Invalid is the first member, so an unset default reads as
/// Invalid.
/// </summary>
public enum SaveValueType
{
	Invalid,
	Object,
	Array,
	String,
	Number,
	Bool
}
