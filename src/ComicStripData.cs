using System;
using UnityEngine;

/// <summary>
/// A comic that a world-map comic event plays (WorldMapComicStripEventData._comicStripData):
/// its pages are shown in turn by the ComicStripController of the Comic scene, then the map comes back.
/// A page is a picture, a text, or both.
/// </summary>
public class ComicStripData : ScriptableObject
{
	[Serializable]
	public class Page
	{
		public Texture2D _image;
		[TextId]
		public string _textId;
		// seconds the page stays when it is not tapped; 0 or less: the comic's _secondsPerPage
		public float _seconds;

		public Texture2D Image { get { return _image; } }
		public string TextId { get { return _textId; } }
		public float Seconds { get { return _seconds; } }
	}

	public Page[] _pages;
	public float _secondsPerPage = 5f;

	public Page[] Pages { get { return _pages; } }

	public int PageCount
	{
		// A null _pages counts as no pages.
		get { return (_pages != null) ? _pages.Length : 0; }
	}

	/// <summary>The seconds the page at that index is shown for.</summary>
	public float GetPageSeconds(int index)
	{
		// Falls back to _secondsPerPage for an index out of range, a null page or a page whose
		// _seconds is 0 or less; with the default, _seconds 0 gives 5.
		if (_pages != null && index >= 0 && index < _pages.Length && _pages[index] != null && _pages[index].Seconds > 0f)
		{
			return _pages[index].Seconds;
		}
		return _secondsPerPage;
	}
}
