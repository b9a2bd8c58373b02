// Stand-in for the sprite-based UI toolkit (EZ GUI style): SpriteText, a text label: its text (with colour tags such as "[#FFFFFF]"), colour and shown state (nothing is drawn).
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	private static readonly Regex ColorTag = new Regex(@"\[#[0-9A-Fa-f]{6}([0-9A-Fa-f]{2})?\]");

	// the text, colour tags included
	public string text = "";

	// colour of the text where no tag sets one
	public Color color = Color.white;

	// the camera the text is drawn for
	public Camera renderCamera;

	[SerializeField]
	private bool _hidden;

	// The project's text source: a text set on a label that is a text id shows as the id's text (null: shown as set).
	public static System.Func<string, string> Localize;

	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			TextChanged();
		}
	}

	// The text without its colour tags.
	public string PlainText
	{
		get { return ColorTag.Replace(text ?? "", ""); }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	// The text was changed: a real label lays out its mesh again; a text id becomes its text.
	public void TextChanged()
	{
		if (text == null)
		{
			text = "";
		}
		if (Localize != null)
		{
			text = Localize(text) ?? "";
		}
	}

	// Hides or shows the label (its renderer too, when it has one).
	public void Hide(bool tf)
	{
		_hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
		{
			r.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return _hidden;
	}
}
