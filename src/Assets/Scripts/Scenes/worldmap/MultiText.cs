using UnityEngine;

/**
 * A text shown by several labels at once (e.g. a text and its shadow): sets the text of every
 * SpriteText below this object.
 */
public class MultiText : MonoBehaviour
{
	/**
	 * Sets the text of every label.
	 *
	 * @param text text to show
	 */
	public void SetText(string text)
	{
		SpriteText[] labels = GetComponentsInChildren<SpriteText>(true);
		
		for(int i = 0; i < labels.Length; i++)
		{
			labels[i].Text = text;
		}
	}
}
