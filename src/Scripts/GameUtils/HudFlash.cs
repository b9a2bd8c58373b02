/*
 * Shows a full-screen white GUITexture flash whose alpha starts at half of the chosen initial
 * alpha and falls linearly to zero over the chosen lifetime, after which the texture is disabled.
 * A new flash restarts the timer and replaces the current one.
 */
using UnityEngine;

/*
 * This class controls both quick and slow flash effect on the Hud
 * */
public class HudFlash : MonoBehaviour
{
	public GameObject _texture;
	public float _quickFlashLifeTime = 0.05f;
	public float _quickFlashInitialAlpha = 0.3f;
	public float _regularFlashLifeTime = 0.15f;
	public float _regularFlashInitialAlpha = 0.5f;
	public float _longFlashLifeTime = 0.4f;
	public float _longFlashInitialAlpha = 1.0f;
	private float _lifeTime;
	private float _initialAlpha;
	private GameObject _textureInstance;
	private GUITexture _guiTexture;
	private float _currentTime;
	
	public enum Type
	{
		Quick,
		Regular,
		Long
	}
	
	void Awake ()
	{
		_textureInstance = Object.Instantiate (_texture) as GameObject;
		_guiTexture = _textureInstance.GetComponent<GUITexture> ();
		_guiTexture.enabled = false;
		_guiTexture.pixelInset = new Rect (0.0f, 0.0f, Screen.width, Screen.height);

		//The hud effect only is set in the z axis to be out of the near/far planes.
		_textureInstance.transform.position = new Vector3 (0f, 0f, 5.0f);
	}

	//Default flash
	public void Flash ()
	{
		// Without a type, the quick settings are used.
		SetupFlash (_quickFlashInitialAlpha, _quickFlashLifeTime);
	}

	//Flash selector
	public void Flash (Type type)
	{
		// Each type selects its own alpha and lifetime from the inspector values.
		switch (type) {
			case Type.Quick:
				SetupFlash (_quickFlashInitialAlpha, _quickFlashLifeTime);
				break;
			case Type.Regular:
				SetupFlash (_regularFlashInitialAlpha, _regularFlashLifeTime);
				break;
			case Type.Long:
				SetupFlash (_longFlashInitialAlpha, _longFlashLifeTime);
				break;
		}
	}
	
	private void SetupFlash (float initialAlpha, float lifeTime)
	{
		_initialAlpha = initialAlpha;
		_lifeTime = lifeTime;
		
		_guiTexture.enabled = true;
		Color guiColor = Color.white;
		// Every flash is drawn at half its configured alpha; the quick preset starts at 0.3 × 0.5
		// = 0.15.
		guiColor.a = _initialAlpha * 0.5f;
		_guiTexture.color = guiColor;
		
		_currentTime = 0;
	}

	private void Update ()
	{
		if (_guiTexture.enabled) {
			Color guiColor = Color.white;
			_currentTime += Time.deltaTime;
			// With the quick preset, alpha is 0.075 after 0.025 s. Past 0.05 s it goes negative
			// and the texture is disabled.
			float alpha = (1.0f - _currentTime / _lifeTime) * _initialAlpha * 0.5f;
			if (alpha < 0.0f) {
				_guiTexture.enabled = false;
			} else {
				guiColor.a = alpha;
				_guiTexture.color = guiColor;
			}
		}
	}
}
