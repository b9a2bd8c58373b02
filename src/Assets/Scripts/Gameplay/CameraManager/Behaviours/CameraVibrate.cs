using UnityEngine;

// Configurações: intensidade máxima, força máxima, densidade
[System.Serializable]
public class CameraVibrate : CameraShake {

	AnimationCurve _shakeAnimX = null;
	AnimationCurve _shakeAnimY = null;

	private bool _active = false;

	public float _maxIntensity = 0.5f;
	public float _maxForce = 0.5f;
	public float _density = 0.5f;

	public override void Shake()
	{
		// Instancia curvas de animação
		_shakeAnimX = new AnimationCurve();
		_shakeAnimY = new AnimationCurve();

		// Adiciona ponto inicial de animação da curva
		float time = Time.time;
		// Keys are _maxIntensity seconds apart. _density is compared as a float, so 0.5 still adds
		// one random key, and with the defaults the shake ends 1.0 s after Shake.
		_shakeAnimX.AddKey(time, 0.0f);
		_shakeAnimY.AddKey(time, 0.0f);

		// Cria um loop para ajustar a densidade da vibração > ajusta o numero de keyframes da curva
		for (int i = 0; i < _density; i++)
		{
			time += _maxIntensity;

			Vector2 keyframePos = UnityEngine.Random.insideUnitCircle * _maxForce;
			_shakeAnimX.AddKey(time, keyframePos.x);
			_shakeAnimY.AddKey(time, keyframePos.y);
		}

		// Finaliza o shake
		time += _maxIntensity;
		_shakeAnimX.AddKey(time, 0.0f);
		_shakeAnimY.AddKey(time, 0.0f);

		// Ativa o comportamento
		_active = true;
	}

	public override void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		// Both curves exist only after Shake, and _active keeps them from being evaluated while
		// they are still null.
		if (_active)
		{
			float deltaX = _shakeAnimX.Evaluate(Time.time);
			float deltaY = _shakeAnimY.Evaluate(Time.time);
			
			Vector3 eye = localTransform.Eye;
			eye.x += deltaX;
			eye.y += deltaY;
			localTransform.Eye = eye;
			
			// The behaviour stops only once time has passed the last key of both curves.
			if (Time.time > _shakeAnimX[_shakeAnimX.length - 1].time)
			{
				if (Time.time > _shakeAnimY[_shakeAnimY.length - 1].time)
					_active = false;
			}
		}
	}

	public override void StopBehaviour()
	{
		_active = false;
	}
}
