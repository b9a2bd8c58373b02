using UnityEngine;

/// <summary>
/// The viewer of the Comic scene (GameManager state CINEMATIC). It plays the comic of the current
/// world-map event (WorldMapManager.CurrentEventData, a WorldMapComicStripEventData): each page is
/// shown in turn and goes on with a tap or when its time is over; after the last page
/// GameManager.OnCinematicFinished marks the comic watched and brings the map back.
/// The device's back key skips the comic: GameManager.BackKey calls OnCinematicFinished in this state.
/// </summary>
public class ComicStripController : MonoBehaviour
{
	public SimpleSprite _page;
	public SpriteText _lblText;
	public SpriteText _lblPageNumber;
	// a tap right after a page comes in does not skip it
	public float _tapIgnoreTime = 0.3f;

	private ComicStripData _comicStripData;
	private int _pageIndex = -1;
	private float _pageTimer;
	private float _tapIgnoreTimer;
	private bool _finished = false;

	void Start()
	{
		WorldMapComicStripEventData comicEvent = null;
		if (WorldMapManager.Instance != null)
		{
			comicEvent = WorldMapManager.Instance.CurrentEventData as WorldMapComicStripEventData;
		}
		if (comicEvent != null)
		{
			_comicStripData = comicEvent.ComicStripData;
		}

		// A missing or empty comic ends the cinematic at once, so the map comes back.
		if (_comicStripData == null || _comicStripData.PageCount == 0)
		{
			Debug.LogWarning("ComicStripController: the current event has no comic to play");
			Finish();
			return;
		}
		ShowPage(0);
	}

	void Update()
	{
		// _pageIndex stays -1 until the first page is shown, so after Start ends early for an
		// empty comic Update does nothing.
		if (_finished || _pageIndex < 0)
		{
			return;
		}

		_pageTimer -= Time.deltaTime;
		_tapIgnoreTimer -= Time.deltaTime;

		// A page moves on when its time runs out, or on a tap once _tapIgnoreTime has passed since
		// the page came in.
		if (_pageTimer <= 0f || (_tapIgnoreTimer <= 0f && Input.GetMouseButtonDown(0)))
		{
			NextPage();
		}
	}

	private void NextPage()
	{
		if (_pageIndex + 1 < _comicStripData.PageCount)
		{
			ShowPage(_pageIndex + 1);
		}
		else
		{
			Finish();
		}
	}

	private void ShowPage(int index)
	{
		_pageIndex = index;
		_pageTimer = _comicStripData.GetPageSeconds(index);
		_tapIgnoreTimer = _tapIgnoreTime;

		ComicStripData.Page page = _comicStripData.Pages[index];
		// A null page entry shows neither picture nor text; only the page number changes.
		Texture2D image = (page != null) ? page.Image : null;
		string textId = (page != null) ? page.TextId : null;

		if (_page != null)
		{
			if (image != null)
			{
				_page.SetTexture(image);
			}
			_page.Hide(image == null);
		}
		if (_lblText != null)
		{
			_lblText.Text = string.IsNullOrEmpty(textId) ? string.Empty : LocaleManager.GetString(textId);
			_lblText.Hide(string.IsNullOrEmpty(textId));
		}
		if (_lblPageNumber != null)
		{
			_lblPageNumber.Text = (index + 1).ToString() + "/" + _comicStripData.PageCount.ToString();
		}
	}

	private void Finish()
	{
		// Finish is reached from Start and from NextPage; this guard makes OnCinematicFinished run
		// only once.
		if (_finished)
		{
			return;
		}
		_finished = true;
		if (GameManager.Instance != null)
		{
			GameManager.Instance.OnCinematicFinished();
		}
	}
}
