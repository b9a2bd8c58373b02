/*
 * Drives a full-screen black GUITexture through a cycle. FadeOut raises alpha from 0 to 1, Idle
 * holds it for _lifeTime while auto fade-in is on, FadeIn lowers it back to 0, and Finished hides
 * the texture. Every state change, whether from the public calls or from Update, is reported
 * through EventChangeState.
 */
using UnityEngine;

/*
 * This class controls the fade in/fade out effect,
 * it also fires events when it changes state.
 * */
public class HudFade : MonoBehaviour
{
	public GameObject _texture;
	public float _fadeOutTime = 0.1f;
	public float _fadeInTime = 0.1f;
	public float _lifeTime = 0.5f;
	public bool _keepFadeTexture;
	private GameObject _textureInstance;
	private GUITexture _guiTexture;
	private float _currentTime;
	private float _stateAlpha;
	public bool _autoFadeIn = true;
	private State _fadeState = State.Finished;
	
	public enum State{FadeOut,Idle,FadeIn,Finished};
	/// <summary>
	/// Called with the new state on every transition; it may be left null.
	/// </summary>
	public System.Action<State> EventChangeState;
	
	public bool AutoFadeIn {
		set{ 
			_autoFadeIn = value;
		}
		get{
			return _autoFadeIn;
		}
	}

	public State FadeState {
		get{
			return _fadeState;
		}
	}

	void Awake ()
	{
		_textureInstance = Object.Instantiate (_texture) as GameObject;
		if (_keepFadeTexture) {
			Object.DontDestroyOnLoad(_textureInstance);
		}
		
		_guiTexture = _textureInstance.GetComponent<GUITexture> ();
		
		_guiTexture.enabled = false;

		// The screen size is captured once here, so the overlay does not follow later resolution
		// changes.
		_guiTexture.pixelInset = new Rect (0.0f, 0.0f, Screen.width, Screen.height);

		_textureInstance.transform.position = new Vector3 (0f, 0f, 6.0f);
		
		Color guiColor = Color.black;
		guiColor.a = 0.0f;

		_guiTexture.color = guiColor;
	}
	
	
	public void FadeOut ()
	{

		_fadeState = State.FadeOut;
		_currentTime = 0;
		Color guiColor = Color.black;
		guiColor.a = 0.0f;
		_guiTexture.color = guiColor;
		// The ramp starts from this alpha, and _currentTime is zeroed, so the fade always runs the
		// full _fadeOutTime.
		_stateAlpha = _guiTexture.color.a;
		_guiTexture.enabled = true;

		if (EventChangeState != null) {
			EventChangeState(_fadeState);
		}
		
	}
	
	public void FadeIn ()
	{

		Color guiColor = Color.black;
		guiColor.a = 1.0f;

		_guiTexture.color =guiColor;

		_stateAlpha = _guiTexture.color.a;
		_guiTexture.enabled = true;
		_fadeState = State.FadeIn;

		if (EventChangeState != null) {
			EventChangeState(_fadeState);
		}
	}
	
	void Update ()
	{
		float alpha;

		Color guiColor = Color.black;

		switch (_fadeState) {
			
		case State.FadeOut:
			_currentTime += Time.deltaTime;
			// With _fadeOutTime 0.1, alpha reaches 0.5 after 0.05 s. It is clamped at 1, which
			// moves the state to Idle.
			alpha = _stateAlpha + _currentTime / _fadeOutTime;
			if (alpha >= 1.0f) {
				alpha = 1.0f;
				_stateAlpha = 1.0f;
				_currentTime = 0.0f;
				_fadeState = State.Idle;

				if (EventChangeState != null) {
					EventChangeState(_fadeState);
				}
			}


			guiColor.a = alpha;
			_guiTexture.color = guiColor;
			break;
			
		case State.Idle:
			// With auto fade-in off, the overlay stays opaque in Idle until FadeIn is called.
			if (_autoFadeIn) {
				_currentTime += Time.deltaTime;
				if (_currentTime >= _lifeTime) {
					_currentTime = 0.0f;
					_fadeState = State.FadeIn;
					
					if (EventChangeState != null) {
						EventChangeState(_fadeState);
					}
				}
			}
			break;
			
		case State.FadeIn:
			_currentTime += Time.deltaTime;
			// Alpha falls from _stateAlpha at 1/_fadeInTime per second. When it reaches 0, the
			// texture is disabled and the state becomes Finished.
			alpha = _stateAlpha - _currentTime / _fadeInTime;
			if (alpha <= 0.0f) {
				alpha = 0.0f;
				_stateAlpha = 0.0f;
				_currentTime = 0.0f;
				_guiTexture.enabled = false;
				_fadeState = State.Finished;

				if (EventChangeState != null) {
					EventChangeState(_fadeState);
				}
			}
			guiColor.a = alpha;
			_guiTexture.color = guiColor;
			break;

		}
	}

}
