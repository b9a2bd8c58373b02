/*
 * Builds a ribbon mesh behind a weapon from two tracked nodes, edge A and base B. LateUpdate adds
 * a sample to fixed-size ring buffers whenever B has moved far enough, writes the current node
 * positions into the live slot, rebuilds the mesh and then ages the samples. UpdateTimeLife drops
 * old or too-distant samples from the oldest end. EnableEffect starts recording from an empty
 * buffer, and DisableEffect makes AddSample extrapolate from the last velocity until _fadeTime
 * passes. Init must supply the nodes and the AnimationUtil whose TimeScale scales all aging.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class EnemyWeaponTrail : MonoBehaviour {

	public const int MAX_SAMPLED_POINTS = 50;
	/// <summary>
	/// This is compared against squared distance, so node B must move more than 0.1 units since the
	/// previous sample before a new one is added.
	/// </summary>
	public const float SAMPLE_DISTANCE_SQUARED_THRESHOLD = 0.01f;

	public float _lifeTime = 0.6f;
	public float _maxTrailLength = 4.0f;
	public float _fadeTime = 0.2f;

	Mesh _mesh;

	/// <summary>
	/// Ring buffers hold each sample's edge and base positions, its age and its cumulative
	/// edge-path distance from the oldest sample. _sampleStartIndex is the oldest slot,
	/// _sampleCurrentIndex is the live slot after the newest, and _sampleNumber is the count.
	/// </summary>
	Vector3[] _sampledPositionsA;
	Vector3[] _sampledPositionsB;
	float[] _sampledDistance;
	float _totalDistance;
	float[] _sampleTimeStamp;

	int _sampleCurrentIndex;
	int _sampleStartIndex;
	int _sampleNumber;

	Vector3 _sampleVelocityA;
	Vector3 _sampleVelocityB;

	float _currentFadeTime;

	GameObject _trailNodeA;
	GameObject _trailNodeB;

	bool _stopping;

	AnimationUtil _animationUtil;

	// Use this for initialization
	void Start () {
		MeshFilter meshFilter = GetComponent < MeshFilter> ();
		_mesh = meshFilter.mesh;
		_mesh.Clear();

		_sampledPositionsA = new Vector3[MAX_SAMPLED_POINTS];
		_sampledPositionsB = new Vector3[MAX_SAMPLED_POINTS];
		_sampleTimeStamp = new float[MAX_SAMPLED_POINTS];
		_sampledDistance = new float[MAX_SAMPLED_POINTS];

		for (int i = 0; i < MAX_SAMPLED_POINTS; i++) {
			_sampledPositionsA[i] = new Vector3(0.0f,0.0f,0.0f);
			_sampledPositionsB[i] = new Vector3(0.0f,0.0f,0.0f);
		}

		_sampleCurrentIndex = 0;
		_sampleStartIndex = 0;
		_sampleNumber = 0;

		// Starts in the stopping state, so no samples are added until EnableEffect is called.
		_stopping = true;
	}

	public void Init(GameObject weaponNodeEdge, GameObject weaponNodeBase, AnimationUtil animationUtil) {
		_trailNodeA = weaponNodeEdge;
		_trailNodeB = weaponNodeBase;
		_animationUtil = animationUtil;
	}

	// Update is called once per frame
	void LateUpdate () {

		if ((_trailNodeA != null) && (_trailNodeB != null)) {

			// With an empty buffer, seeds the first sample from the current nodes and points the
			// live slot at index 1.
			if (_sampleNumber == 0) {
				_sampledPositionsA[0] = _trailNodeA.transform.position;
				_sampledPositionsB[0] = _trailNodeB.transform.position;
				_sampleTimeStamp[0] = 0.0f;
				_sampleStartIndex = 0;
				_sampleCurrentIndex = 1;
				_sampleNumber = 1;
			}
			else {
				int prevIndex = GetSamplePreviousIndex();

				Vector3 diffNodeB = _sampledPositionsB[prevIndex] - _trailNodeB.transform.position;

				float diffNodeBSqMagnitude = Vector3.Dot(diffNodeB, diffNodeB);

				if (diffNodeBSqMagnitude > SAMPLE_DISTANCE_SQUARED_THRESHOLD) {
					Vector3 nodeA = _trailNodeA.transform.position;
					Vector3 nodeB = _trailNodeB.transform.position;

					AddSample(nodeA, nodeB);
				}

				// The live slot mirrors the current node positions, so the newest end of the mesh
				// stays on the weapon between samples.
				_sampledPositionsA[_sampleCurrentIndex] = _trailNodeA.transform.position;
				_sampledPositionsB[_sampleCurrentIndex] = _trailNodeB.transform.position;

				if (_sampleNumber > 1) {
					MountMesh();
				}
				else {
					_mesh.Clear();
				}

				UpdateTimeLife();
			}
		}
	}

	void AddSample(Vector3 nodeA, Vector3 nodeB) {

		if (!_stopping) {
			_sampledPositionsA[_sampleCurrentIndex] = nodeA;
			_sampledPositionsB[_sampleCurrentIndex] = nodeB;

			_sampleTimeStamp[_sampleCurrentIndex] = 0.0f;

			int prevIndex = GetSamplePreviousIndex();
			// Velocity is the movement since the previous sample divided by that sample's age, and
			// it is used later for extrapolation while stopping.
			_sampleVelocityA = (_sampledPositionsA[_sampleCurrentIndex] - _sampledPositionsA[prevIndex]) / _sampleTimeStamp[prevIndex];
			_sampleVelocityB = (_sampledPositionsB[_sampleCurrentIndex] - _sampledPositionsB[prevIndex]) / _sampleTimeStamp[prevIndex];
			
			_sampleCurrentIndex = (_sampleCurrentIndex + 1) % MAX_SAMPLED_POINTS;

			_sampleNumber ++;

			// Once the count reaches 50, the start index advances with the current index, so the
			// oldest slot is reused and the count stays at 50.
			if (_sampleNumber >= MAX_SAMPLED_POINTS) {
				_sampleNumber = MAX_SAMPLED_POINTS;
				_sampleStartIndex = (_sampleStartIndex + 1) % MAX_SAMPLED_POINTS;
			}
		}
		else {
			// While stopping, the trail keeps extending along the last velocity, scaled by frame
			// time and TimeScale, until _fadeTime has elapsed.
			if ((_sampleNumber > 1) && (_currentFadeTime < _fadeTime)) {

				int prevIndex = GetSamplePreviousIndex();
				_sampledPositionsA[_sampleCurrentIndex] = _sampledPositionsA[prevIndex] + _sampleVelocityA * Time.deltaTime * _animationUtil.TimeScale;
				_sampledPositionsB[_sampleCurrentIndex] = _sampledPositionsB[prevIndex] + _sampleVelocityB * Time.deltaTime * _animationUtil.TimeScale;

				_sampleTimeStamp[_sampleCurrentIndex] = 0.0f;

				_sampleCurrentIndex = (_sampleCurrentIndex + 1) % MAX_SAMPLED_POINTS;
				
				_sampleNumber ++;
				
				if (_sampleNumber >= MAX_SAMPLED_POINTS) {
					_sampleNumber = MAX_SAMPLED_POINTS;
					_sampleStartIndex = (_sampleStartIndex + 1) % MAX_SAMPLED_POINTS;
				}
			}
		}
	}

	void RemoveSample() {
		_sampleNumber --;

		_sampleStartIndex = (_sampleStartIndex + 1) % MAX_SAMPLED_POINTS;

		_sampleCurrentIndex = (_sampleStartIndex + _sampleNumber) % MAX_SAMPLED_POINTS;
	}

	void MountMesh() {
		// When the trail is active, the live slot counts as one more point. For example, 3 samples
		// give size 4, which means 8 vertices and 3 quads of 18 indices.
		int size = _sampleNumber;

		if (!_stopping) {
			size ++;
		}

		Vector3[] vertices = new Vector3[2 * size];
		Vector2[] uvs = new Vector2[2 * size];
		Color[] colors = new Color[2 * size];
		int[] indices = new int[6 * (size - 1)];

		_totalDistance = 0.0f;
		_sampledDistance[_sampleStartIndex] = 0.0f;
		for (int i = 0; i < size - 1; i++) {
			int indexCurrentLocal = (_sampleStartIndex + i) % MAX_SAMPLED_POINTS;
			int indexNextLocal = (_sampleStartIndex + i + 1) % MAX_SAMPLED_POINTS;

			_totalDistance += (_sampledPositionsA[indexCurrentLocal] - _sampledPositionsA[indexNextLocal]).magnitude;
			_sampledDistance[indexNextLocal] = _totalDistance;
		}

		for (int i = 0; i < size; i++) {
			int indexLocal = (_sampleStartIndex + i) % MAX_SAMPLED_POINTS;

			vertices[i * 2] = _sampledPositionsA[indexLocal];
			vertices[i * 2 + 1] = _sampledPositionsB[indexLocal];

			// U runs from 0 to 1 along the trail by distance, so segments of length 1 and 3 give u
			// values of 0, 0.25 and 1. V is 0 on the edge and 1 on the base.
			float u = Mathf.Clamp01(_sampledDistance[indexLocal] / _totalDistance);
			uvs[i * 2].x = u;
			uvs[i * 2].y = 0f;

			uvs[i * 2 + 1].x = u;
			uvs[i * 2 + 1].y = 1f;

			// Alpha fades with age: with _lifeTime at 0.6, a sample aged 0.3 has alpha 0.5.
			float alpha = 1.0f - (_sampleTimeStamp[indexLocal] / _lifeTime);
			colors[i * 2].r = 1.0f;
			colors[i * 2].g = 1.0f;
			colors[i * 2].b = 1.0f;
			colors[i * 2].a = alpha;
			
			colors[i * 2 + 1].r = 1.0f;
			colors[i * 2 + 1].g = 1.0f;
			colors[i * 2 + 1].b = 1.0f;
			colors[i * 2 + 1].a = alpha;
		}
		
		for (int i = 0; i < size - 1; i++) {
			// Each pair of consecutive samples forms a quad of two triangles over vertices 2i to
			// 2i+3.
			indices[i * 6] = i * 2;
			indices[i * 6 + 1] = i * 2 + 1;
			indices[i * 6 + 2] = i * 2 + 2;
			indices[i * 6 + 3] = i * 2 + 2;
			indices[i * 6 + 4] = i * 2 + 1;
			indices[i * 6 + 5] = i * 2 + 3;
		}
		
		_mesh.Clear();
		_mesh.vertices = vertices;
		_mesh.uv = uvs;
		_mesh.colors = colors;
		_mesh.triangles = indices;
	}

	int GetSamplePreviousIndex() {
		int prevIndex = _sampleCurrentIndex - 1;
		if (prevIndex < 0) {
			prevIndex = MAX_SAMPLED_POINTS - 1;
		}

		return prevIndex;
	}

	void UpdateTimeLife() {
		int countToRemove = 0;
		// A sample counts for removal when its cumulative distance is below this excess. For
		// example, a total of 5 with a maximum of 4 gives an excess of 1, so samples at 0 and 0.6
		// count. That many samples are then removed from the oldest end.
		float excessDistance = _totalDistance - _maxTrailLength;

		for (int i = 0; i < _sampleNumber; i++) {
			int indexLocal = (_sampleStartIndex + i) % MAX_SAMPLED_POINTS;

			_sampleTimeStamp[indexLocal] += Time.deltaTime * _animationUtil.TimeScale;

			float distanceLocal = excessDistance - _sampledDistance[indexLocal];

			if ((distanceLocal > 0.0f) || (_sampleTimeStamp[indexLocal] > _lifeTime)) {
				countToRemove++;
			}
		}

		for  (int i = 0; i < countToRemove; i++) {
			RemoveSample();
		}

		if (_stopping) {
			_currentFadeTime += Time.deltaTime * _animationUtil.TimeScale;
		}
	}

	public void EnableEffect() {
		// Clearing the count makes the next LateUpdate seed a fresh first sample.
		_sampleCurrentIndex = 0;
		_sampleStartIndex = 0;
		_sampleNumber = 0;
		_stopping = false;
	}

	public void DisableEffect() {
		// Starts the fade clock that limits extrapolation in AddSample.
		_stopping = true;
		_currentFadeTime = 0.0f;
	}

}
