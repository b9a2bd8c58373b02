/*
 * Stretches and rotates a sprite-based dotted line so it spans two world-map points projected into
 * UI space. The Line setter records the sprite's starting width, and scaling later divides by it,
 * so Line must be set before UpdateSizeAndRotation or ResizeAndRotateLine runs.
 * UpdateSizeAndRotation first moves the line to the projected midpoint of Flag1 and Flag2. It then
 * resizes and rotates the line only when it overlaps the camera's horizontal screen span.
 */
using UnityEngine;

public class DottedLineView
{
	private float _spriteOriginalSize;
	private Vector3 _originalPosition;
	private Camera _uiCamera;
	private GameObject _line;
	private Vector3 _flag1;
	private Vector3 _flag2;

	public DottedLineView(Camera uiCamera)
	{
		_uiCamera = uiCamera;
	}

	public Vector3 OriginalPosition
	{
		get
		{
			return _originalPosition;
		}

		set
		{
			_originalPosition = value;
		}
	}

	public GameObject Line
	{
		get
		{
			return _line;
		}

		set
		{
			_line = value;
			// This width is the divisor for texture scaling. For example, an original width of 100
			// and a projected distance of 250 give a texture scale of 2.5, so the dots repeat
			// instead of stretching.
			_spriteOriginalSize = _line.GetComponent<SpriteRoot>().width;
		}
	}

	public Vector3 Flag1
	{
		get
		{
			return _flag1;
		}

		set
		{
			_flag1 = value;
		}
	}

	public Vector3 Flag2
	{
		get
		{
			return _flag2;
		}

		set
		{
			_flag2 = value;
		}
	}

	public void UpdateSizeAndRotation()
	{
		// The left and right screen edges at mid-height on the near clip plane, converted to world
		// space, bound the overlap test below.
		Vector3 leftXUIBorder = _uiCamera.ScreenToWorldPoint(new Vector3(0, _uiCamera.GetScreenHeight() / 2, _uiCamera.nearClipPlane));
		Vector3 rightXUIBorder = _uiCamera.ScreenToWorldPoint(new Vector3(_uiCamera.GetScreenWidth(), _uiCamera.GetScreenHeight() / 2, _uiCamera.nearClipPlane));

		UpdateUIPosition();
		// The line's full bounds width is used as a margin on both sides, so a line that is partly
		// off screen is still resized.
		if (_line.transform.position.x + _line.renderer.bounds.size.x >= leftXUIBorder.x &&
		    _line.transform.position.x - _line.renderer.bounds.size.x <= rightXUIBorder.x)
		{
			ResizeAndRotateLine();
		}

	}

	private void UpdateUIPosition()
	{
		Vector3 newPosition = _line.transform.position;
		newPosition = Utils.GetUIPosFrom3DPointWorldMap((_flag2 + _flag1) / 2, _uiCamera);
		newPosition.z = 25.1f;
		_line.transform.position = newPosition;

	}

	public void ResizeAndRotateLine()
	{
		float new_size = 0;
		float new_size_percent = 0;

		Vector3 flag1 = Utils.GetUIPosFrom3DPointWorldMap(_flag1, _uiCamera);
		Vector3 flag2 = Utils.GetUIPosFrom3DPointWorldMap(_flag2, _uiCamera);
		// Z is zeroed so that length and angle are measured in the XY plane only.
		flag1.z = 0;
		flag2.z = 0;

		new_size = (flag2 - flag1).magnitude;

		if (new_size < 0)
		{
			new_size *= -1;
		}

		SpriteRoot sprite = _line.GetComponent<SpriteRoot>();

		// The texture scale follows the length ratio, keeping dot spacing constant whatever the
		// distance.
		new_size_percent = new_size / _spriteOriginalSize;

		sprite.SetSize(new_size, sprite.height);

		float new_tex_scale_x = new_size_percent;
		float cur_tex_scale_y = sprite.renderer.material.mainTextureScale.y;
		sprite.renderer.material.mainTextureScale = new Vector2(new_tex_scale_x, cur_tex_scale_y);

		// Atan2(x, y) measures the angle from the +Y axis in degrees, and subtracting 90 measures
		// it from +X instead. For example, direction (1,0) gives 90-90=0 with no rotation, and
		// (0,1) gives -90, so the line turns a quarter turn about Z to point up.
		float gammaRad = Mathf.Atan2((flag2 - flag1).x, (flag2 - flag1).y) * Mathf.Rad2Deg;
		gammaRad -= 90;

		// Rotation is reset before rotating, so each call sets an absolute angle instead of adding
		// to the previous one.
		_line.transform.rotation = Quaternion.identity;
		_line.transform.RotateAround(new Vector3(0f, 0f,1f), -gammaRad * Mathf.Deg2Rad);
	}
}
