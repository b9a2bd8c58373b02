using UnityEngine;

/// <summary>
/// Colors the first component found among SpriteText, PackedSprite and SimpleSprite: gray when the
/// "ViolenceEnabled" pref is 1, red for any other value.
/// </summary>
public class ViolenceControlEnabler : MonoBehaviour 
{
	private Color _redColor;
	private Color _grayColor;
	
	// Use this for initialization
	void Awake () 
	{
		//Init Colors
		_redColor = new Color(160.0f/256.0f,0f,0f);
		// The red above is 160/256 = 0.625 on the red channel. ConsistentColor compares with ==,
		// so these must stay the exact values assigned to the components.
		_grayColor = Color.gray;
		
		//Component opt
		SpriteText label = GetComponent<SpriteText>();
		PackedSprite packedSprite = GetComponent<PackedSprite>();
		SimpleSprite simpleSprite = GetComponent<SimpleSprite>();
			
		//Init color depending on the prefs
		Color newColor;
		//Display the gray color if allowed, else display the red one
		if(PlayerPrefs.GetInt("ViolenceEnabled") == 1)
		{
			//He doesn't mind violence
			newColor = _grayColor;
		}
		else
		{
			//He minds
			newColor = _redColor;
		}
			
		//Fill Color
		if(label != null)
		{
			label.Color = newColor;
		}
		else if(packedSprite != null)
		{
			packedSprite.Color = newColor;
		}
		else if(simpleSprite != null)
		{
			simpleSprite.Color = newColor;
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		//Component opt
		SpriteText label = GetComponent<SpriteText>();
		// Only a color that contradicts the pref is replaced. A color that is neither red nor gray
		// counts as consistent and is left alone.
		PackedSprite packedSprite = GetComponent<PackedSprite>();
		SimpleSprite simpleSprite = GetComponent<SimpleSprite>();
		//Init color depending on the prefs
		Color newColor;
		//Display the gray color if allowed, else display the red one
		if(PlayerPrefs.GetInt("ViolenceEnabled") == 1)
		{
			//He doesn't mind violence
			newColor = _grayColor;
		}
		else
		{
			//He minds
			newColor = _redColor;
		}
		//Fill Color
		if(label != null && !ConsistentColor(label.Color))
		{
			label.Color = newColor;
		}
		else if(packedSprite != null && !ConsistentColor(packedSprite.Color))
		{
			packedSprite.Color = newColor;
		}
		else if(simpleSprite != null && !ConsistentColor(simpleSprite.Color))
		{
			simpleSprite.Color = newColor;
		}
	}
	
	// Determines if the colors are consistent.
	private bool ConsistentColor(Color col)
	{
		// Only a pref of 2 makes gray inconsistent. With 0 or an unset key, gray stays as is.
		int violentPrefs = PlayerPrefs.GetInt("ViolenceEnabled");
		
		// There are inconsistencies when the colors does not match the user's prefs
		if((col == _redColor && violentPrefs == 1) ||
		   (col == _grayColor && violentPrefs == 2))
		{
			return false;
		}
		return true;
	}
}
