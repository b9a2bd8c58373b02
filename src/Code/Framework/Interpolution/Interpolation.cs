/// <summary>
/// Defines a float source that callers read with Current and restart with Reset.
/// </summary>
public interface Interpolation
{
	void Reset ();
	float Current();
}
