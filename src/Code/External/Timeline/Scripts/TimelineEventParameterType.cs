/// <summary>
/// Lists the four kinds of value that a timeline event parameter can hold.
/// </summary>
public enum TimelineEventParameterType
{ 
	Int, 
	Float, 
	String, 
	Object
};
