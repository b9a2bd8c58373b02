using System.Collections.Generic;

/// <summary>
/// Searches of one list in another.
/// </summary>
public class ListSearch<T>
{
	/// <summary>
	/// True when the history ends with the sequence, item by item: the last
	/// sequence.Count entries of the history are the sequence (a combo is the
	/// last swipes made, so an older match followed by other swipes does not count).
	/// </summary>
	public static bool Contains(List<T> history, List<T> sequence)
	{
		if (history == null || sequence == null || sequence.Count == 0 || sequence.Count > history.Count)
		{
			return false;
		}

		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		int start = history.Count - sequence.Count;
		for (int i = 0; i < sequence.Count; i++)
		{
			if (!comparer.Equals(history[start + i], sequence[i]))
			{
				return false;
			}
		}
		return true;
	}
}
