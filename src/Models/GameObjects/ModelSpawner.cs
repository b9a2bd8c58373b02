/*
 * Builds a character from separate prefabs under this object. The body instance gets an
 * EventListener and an AnimationUtil, head and hand prefabs are attached to named nodes found
 * inside it, and two blob shadows follow the ankles. InitPlayer and InitEnemy copy prefab and
 * scale settings into the fields, then the private Init spawns from those fields, so the fields
 * are the state shared between the two steps. Afterwards, the GetNode lookups search the spawned
 * hierarchy by name for attachment, gore and floor points. ClearMemory releases the spawned
 * objects and clears the prefab fields.
 */
using UnityEngine;

public class ModelSpawner : MonoBehaviour
{
	public GameObject _modelBody = null;
	public GameObject _modelHead = null;
	public GameObject _modelLeftHand = null;
	public GameObject _modelRightHand = null;
	public GameObject _modelLeftBlobShadow = null;
	public GameObject _modelRightBlobShadow = null;

    /// <summary>
    /// Spawned copy of _modelBody, parented to this object; the head and hands end up inside its
    /// hierarchy, so the attachment lookups depend on it.
    /// </summary>
    private GameObject _modelInstance = null;
    private GameObject _modelBodyInstance = null;
    private GameObject _modelHeadInstance = null;
	private GameObject _modelLeftHandInstance = null;
	private GameObject _modelRightHandInstance = null;
	private GameObject _modelLeftBlobShadowInstance = null;
	private GameObject _modelRightBlobShadowInstance = null;
	
	private Transform _modelRootTransform = null;
	
	/// <summary>
	/// Names of child objects that GetNode searches for; each must equal a GameObject name exactly,
	/// and the first match found wins.
	/// </summary>
	private string _rootNode = "Root_M";
	private string _headNode = "pos_helmet";
	private string _leftHandNode = "pos_L_hand";
	private string _rightHandNode = "pos_R_hand";
	
	private string _neckBlood = "pos_bloodGore";
	
	private string _goreHeadLost = "gore_head_decapt";
	private string _goreHeadLost2 = "gore_head";
	private string _goreHeadBreak = "gore_neck_break";
	
	private string _leftHandFloorPoint = "pos_L_item";
	private string _rightHandFloorPoint = "pos_R_item";
	
	private string _backNode = "BackA_M";
	private string _bodyModel = "body";
	
	private string _ankleL = "Ankle_L";
	private string _ankleR = "Ankle_R";
	
	/// <summary>
	/// Applied as localScale to each spawned part; InitPlayer and InitEnemy overwrite these
	/// inspector defaults before spawning.
	/// </summary>
	public Vector3 _bodyScale = new Vector3(1f, 1f, 1f);
	public Vector3 _helmetScale = new Vector3(1f, 1f, 1f);
	public Vector3 _leftHandScale = new Vector3(1f, 1f, 1f);
	public Vector3 _rightHandScale = new Vector3(1f, 1f, 1f);
	public Vector3 _leftBlobShadowScale = new Vector3(1f, 1f, 1f);
	public Vector3 _rightBlobShadowScale = new Vector3(1f, 1f, 1f);
	
	// Each of the players body parts is drawn separately and are drawn after the skybox
	private int _playerHeadRenderQueue = 1100;
	private int _playerBodyRenderQueue = 1101;
	private int _playerRightHandRenderQueue = 1102;
	private int _playerLeftHandRenderQueue = 1103;

	// Each of the enemies body parts is layered in front of the 
	// player so they can be occluded if the players body parts 
	// intersect the them
	private int _enemyLeftHandRenderQueue = 1200;
	private int _enemyRightHandRenderQueue = 1201;
	private int _enemyBodyRenderQueue = 1202;
	private int _enemyHeadRenderQueue = 1203;
	
	/// <summary>
	/// Optional pivot whose y position gives the ground height for the blob shadows; when it is
	/// null, the spawner's own transform is used.
	/// </summary>
	private Transform _combatPosition = null;
	
	private AnimationUtil _animationUtil;
	
    /// <summary>
    /// Read-only handles onto the spawned objects; they stay null until InitPlayer or InitEnemy
    /// runs, and a part whose prefab is null is never assigned.
    /// </summary>
    public GameObject ModelInstance{ get {return _modelInstance;}}
    public GameObject ModelBodyInstance{ get {return _modelBodyInstance;}}
    public GameObject ModelHeadInstance { get { return _modelHeadInstance; } }
    public GameObject ModelRightHandInstance { get { return _modelRightHandInstance; } }
    public GameObject ModelLeftHandInstance { get { return _modelLeftHandInstance; } }
    public GameObject ModelRightFootInstance { get { return _modelRightBlobShadowInstance; } }
    public GameObject ModelLeftFootInstance { get { return _modelLeftBlobShadowInstance; } }
    public Transform ModelRootTransform { get { return _modelRootTransform; } }

    
    /// <summary>
    /// Returns the AnimationUtil that Init adds to the body instance, or null if no body prefab was
    /// spawned.
    /// </summary>
    public AnimationUtil GetAnimationUtil()
    {
        return _animationUtil;
    }
	
	void SetRenderQueue( Transform model, int renderQueue )
	{
	}

	/// <summary>
	/// Calls ClearMemory on the body's EventListener first, while the instance still exists. It
	/// then passes the head, hands and shadows to Utils.SafeDestroy before the body mesh and the
	/// root instance. The prefab fields are nulled at the end, but the instance fields keep their
	/// values.
	/// </summary>
	public void ClearMemory()
	{
		if (_modelInstance != null)
		{
			EventListener eventListener = _modelInstance.GetComponent<EventListener>();
			if(eventListener != null)
			{
				eventListener.ClearMemory();
				eventListener = null;
			}
		}

        Utils.SafeDestroy(_modelHeadInstance);
        Utils.SafeDestroy(_modelLeftHandInstance);
        Utils.SafeDestroy(_modelRightHandInstance);
        Utils.SafeDestroy(_modelLeftBlobShadowInstance);
        Utils.SafeDestroy(_modelRightBlobShadowInstance);
        Utils.SafeDestroy(_modelBodyInstance);
        Utils.SafeDestroy(_modelInstance);

		_modelBody = null;
		_modelHead = null;
		_modelLeftHand = null;
		_modelRightHand = null;
		_modelLeftBlobShadow = null;
		_modelRightBlobShadow = null;
	}
	
	/// <summary>
	/// Spawns the body first, because _modelRootTransform and every attachment node are looked up
	/// in the body's hierarchy; the head, hands and shadows follow. The player flag chooses
	/// EventListener.IsPlayer and whether player or enemy queue values go to SetRenderQueue. A node
	/// named _rootNode must exist, because GetNode's result is dereferenced without a check. The
	/// same holds for the head, hand and ankle nodes whenever their prefab is set. Each call
	/// instantiates new parts and does not destroy earlier ones.
	/// </summary>
	private void Init(bool player)
	{
		// This instance should only be created once
		if (_modelBody != null)
		{
			// Create the body prefab
			_modelInstance = Instantiate(_modelBody) as GameObject;
			EventListener eventListenerScript=_modelInstance.AddComponent<EventListener>();
			if (player) eventListenerScript.IsPlayer=true;
			else eventListenerScript.IsPlayer=false;
			// The parent is set first, so the zeroed local position and rotation place the body
			// exactly on this object.
			_modelInstance.transform.parent = gameObject.transform;
			_modelInstance.transform.localPosition = Vector3.zero;
			_modelInstance.transform.localRotation = Quaternion.identity;
			_modelInstance.transform.localScale = _bodyScale;
			
            // Transform.Find with a plain name only looks at direct children, so the body mesh
            // object must sit one level below the instance root.
            if (_modelInstance.transform.Find(_bodyModel) != null)
            {
                _modelBodyInstance = _modelInstance.transform.Find(_bodyModel).gameObject;
				_modelBodyInstance.layer = (int)Globals.Layers.Model;

                // Add box colliders for collision detection with other enemies' weapons and the player's weapons only at the highest graphics setting,
				// since this is expensive and we can save a huge amount of time on the devices which don't support bumped diffuse graphics
				if (GfxQualitySettings.Quality >= GfxQualitySettings.GfxQuality.High)
				{
					_modelBodyInstance.AddComponent<BoxCollider>();
					Vector3 size = _modelBodyInstance.GetComponent<BoxCollider>().size;
					// The collider starts at whatever size AddComponent gives it, and only its
					// width is cut to a third: for example, (0.9, 1.8, 0.4) becomes (0.3, 1.8,
					// 0.4).
					Vector3 newSize = new Vector3(size.x / 3, size.y, size.z);
					_modelBodyInstance.GetComponent<BoxCollider>().size = newSize;
				}
			}

			// A queue value is only requested when the body mesh was found; without it, the
			// instance also gets no collider.
			if (player && _modelBodyInstance != null)
			{
				SetRenderQueue(_modelBodyInstance.transform, _playerBodyRenderQueue);
			}
			else if (_modelBodyInstance != null)
			{
				SetRenderQueue(_modelBodyInstance.transform, _enemyBodyRenderQueue);
			}

			_animationUtil = _modelInstance.AddComponent<AnimationUtil>();
		}
		else if (player)
		{
			Debug.LogError("ModelSpawner: Missing Player body model!");
		}
		else
		{
			Debug.LogError("ModelSpawner: Missing Enemy body model!");
		}
		
		_modelRootTransform = GetNode(_rootNode).transform;
		
		if (_modelHead != null)
		{
			// Create the head prefab
			_modelHeadInstance = Instantiate(_modelHead) as GameObject;
			// Setting parent keeps the world pose from Instantiate, and only position and scale
			// are reset afterwards. Unlike the hands, the head therefore keeps its instantiated
			// world rotation.
			_modelHeadInstance.transform.parent = GetNode(_headNode).transform;
			_modelHeadInstance.transform.localPosition = Vector3.zero;
			_modelHeadInstance.transform.localScale = _helmetScale;
			_modelHeadInstance.layer = (int)Globals.Layers.Model;
			
			// Add box colliders for collision detection with other enemies' weapons and the player's weapons only at the highest graphics setting,
			// since this is expensive and we can save a huge amount of time on the devices which don't support bumped diffuse graphics
			if (GfxQualitySettings.Quality >= GfxQualitySettings.GfxQuality.High)
			{
				_modelHeadInstance.AddComponent<BoxCollider>();
				Vector3 size = _modelHeadInstance.GetComponent<BoxCollider>().size;
				// Width and height shrink to two thirds while depth is kept: (0.3, 0.3, 0.3)
				// becomes (0.2, 0.2, 0.3).
				Vector3 newSize = new Vector3(size.x / 3 * 2, size.y / 3 * 2, size.z);
				_modelHeadInstance.GetComponent<BoxCollider>().size = newSize;
			}
			
			if (player)
			{
				SetRenderQueue(_modelHeadInstance.transform, _playerHeadRenderQueue);
			}
			else
			{
				SetRenderQueue(_modelHeadInstance.transform, _enemyHeadRenderQueue);
			}
		}
		
		if (_modelLeftHand != null)
		{
			// Create the left hand prefab
			_modelLeftHandInstance = Instantiate(_modelLeftHand) as GameObject;
			_modelLeftHandInstance.transform.parent = GetNode(_leftHandNode).transform;
			_modelLeftHandInstance.transform.localPosition = Vector3.zero;
			_modelLeftHandInstance.transform.localRotation = Quaternion.identity;
			_modelLeftHandInstance.transform.localScale = _leftHandScale;
			_modelLeftHandInstance.layer = (int)Globals.Layers.Model;
			
			if (player)
			{
				SetRenderQueue(_modelLeftHandInstance.transform, _playerLeftHandRenderQueue);
			}
			else
			{
				SetRenderQueue(_modelLeftHandInstance.transform, _enemyLeftHandRenderQueue);
			}
		}
		
		if (_modelRightHand != null)
		{
			// Create the right hand prefab
			_modelRightHandInstance = Instantiate(_modelRightHand) as GameObject;
			_modelRightHandInstance.transform.parent = GetNode(_rightHandNode).transform;
			_modelRightHandInstance.transform.localPosition = Vector3.zero;
			_modelRightHandInstance.transform.localRotation = Quaternion.identity;
			_modelRightHandInstance.transform.localScale = _rightHandScale;
			_modelRightHandInstance.layer = (int)Globals.Layers.Model;
			
			if (player)
			{
				SetRenderQueue(_modelRightHandInstance.transform, _playerRightHandRenderQueue);
			}
			else
			{
				SetRenderQueue(_modelRightHandInstance.transform, _enemyRightHandRenderQueue);
			}
		}
		
		// Don't set the blob shadows for low graphics levels
		if (GfxQualitySettings.Quality > GfxQualitySettings.GfxQuality.Fallback &&
			_modelLeftBlobShadow !=  null && _modelRightBlobShadow != null)
		{
			// Both shadow prefabs must be set, or neither shadow is spawned. The shadows are not
			// parented to the model. Each gets its ankle transform and a ground height read once
			// from basePivot here: for example, a combat position at y = 2 passes 2 to both
			// BlobShadow.Init calls.
			_modelLeftBlobShadowInstance = Instantiate(_modelLeftBlobShadow) as GameObject;
			_modelLeftBlobShadowInstance.transform.localScale = _leftBlobShadowScale;
			Transform basePivot = _combatPosition != null ? _combatPosition : gameObject.transform;
			
			_modelLeftBlobShadowInstance.GetComponent<BlobShadow>().Init(GetNode(_ankleL).transform, basePivot.position.y);

			_modelRightBlobShadowInstance = Instantiate(_modelRightBlobShadow) as GameObject;
			_modelRightBlobShadowInstance.transform.localScale = _rightBlobShadowScale;
			_modelRightBlobShadowInstance.GetComponent<BlobShadow>().Init(GetNode(_ankleR).transform, basePivot.position.y);
		}
	}
	
	/// <summary>
	/// Copies the enemy's prefabs and scales over the inspector values, then spawns with enemy
	/// queue values and IsPlayer false.
	/// </summary>
	public void InitEnemy(EnemyData.EnemyVisualData enemyVisualData, Transform combatPosition)
	{
		_modelBody = enemyVisualData.EnemyBody;
		_modelHead = enemyVisualData.EnemyHelmet;
		_modelLeftHand = enemyVisualData.EnemyLeftHand;
		_modelRightHand = enemyVisualData.EnemyRightHand;
		_modelLeftBlobShadow = enemyVisualData.EnemyLeftBlobShadow;
		_modelRightBlobShadow = enemyVisualData.EnemyRightBlobShadow;
		_bodyScale = enemyVisualData.BodyScale;
		_helmetScale = enemyVisualData.HelmetScale;
		_leftHandScale = enemyVisualData.LeftHandScale;
		_rightHandScale = enemyVisualData.RightHandScale;
		_leftBlobShadowScale = enemyVisualData.LeftBlobShadowScale;
		_rightBlobShadowScale = enemyVisualData.RightBlobShadowScale;
		_combatPosition = combatPosition;
		
		Init(false);
	}
	
	/// <summary>
	/// Same as InitEnemy but from player data; ModelHead and HeadScale fill the _modelHead and
	/// _helmetScale fields.
	/// </summary>
	public void InitPlayer(PlayerConfig.PlayerVisual playerVisualData, Transform combatPosition)
	{
		_modelBody = playerVisualData.ModelBody;
		_modelHead = playerVisualData.ModelHead;
		_modelLeftHand = playerVisualData.ModelLeftHand;
		_modelRightHand = playerVisualData.ModelRightHand;
		_modelLeftBlobShadow = playerVisualData.ModelLeftBlobShadow;
		_modelRightBlobShadow = playerVisualData.ModelRightBlobShadow;
		_bodyScale = playerVisualData.BodyScale;
		_helmetScale = playerVisualData.HeadScale;
		_leftHandScale = playerVisualData.LeftHandScale;
		_rightHandScale = playerVisualData.RightHandScale;
		_leftBlobShadowScale = playerVisualData.LeftBlobShadowScale;
		_rightBlobShadowScale = playerVisualData.RightBlobShadowScale;
		_combatPosition = combatPosition;
		
		Init(true);
	}
	
	/// <summary>
	/// Returns the first GameObject below rootNode whose name equals nodeName, or null when
	/// rootNode is null or nothing matches. GetComponentsInChildren includes rootNode itself and
	/// skips inactive objects, which is why rootNode is excluded explicitly. When names repeat, the
	/// first in depth-first order wins.
	/// </summary>
	public GameObject GetNode(string nodeName, GameObject rootNode)
	{
		if (rootNode == null)
		{
			return null;
		}
		
		Transform[] nodes = rootNode.GetComponentsInChildren<Transform>();
		foreach (Transform node in nodes)
		{
			if (node.gameObject != rootNode && node.gameObject.name == nodeName)
			{
				return node.gameObject;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Searches this object's whole hierarchy, which holds the spawned body, head and hands but not
	/// the blob shadows, since those are never parented here.
	/// </summary>
	public GameObject GetNode(string nodeName)
	{
		return GetNode(nodeName, gameObject);
	}

	public GameObject GetLeftHandNode()
    {
       return GetNode(_leftHandNode);
   	}

    // Returns a reference to a node within the hand
	public GameObject GetLeftHandNode(string nodeName)
	{
		// Narrowing the search to the hand node makes a name that also exists elsewhere resolve to
		// the copy inside the hand. If the hand node is missing, the inner GetNode receives null
		// and returns null.
		GameObject leftHandRoot = GetNode(_leftHandNode);
		return GetNode(nodeName, leftHandRoot);
	}
	
    public GameObject GetRightHandNode()
    {
        return GetNode(_rightHandNode);
    }

	// Returns a reference to a node within the hand
	public GameObject GetRightHandNode(string nodeName)
	{
		// Same narrowing as GetLeftHandNode, under the right hand attachment node.
		GameObject rightHandRoot = GetNode(_rightHandNode);
		return GetNode(nodeName, rightHandRoot);
	}
	
	public GameObject GetGoreHeadLostNode()
	{
		// Tries the first decapitation node name and falls back to the second, so models using
		// either name work; it returns null if neither exists.
		GameObject result = GetNode(_goreHeadLost);
		if (result == null)
		{
			result = GetNode(_goreHeadLost2);
		} 

		return result;
	}

    public GameObject GetGoreHeadBreakNode()
    {
        return GetNode(_goreHeadBreak);
    }
	
	public GameObject GetNeckBloodNode()
	{
		return GetNode(_neckBlood);
	}

    /// <summary>
    /// Floor points are looked up across the whole hierarchy by their own names, not through the
    /// hand nodes.
    /// </summary>
    public GameObject GetLeftHandFloorNode()
    {
        return GetNode(_leftHandFloorPoint);
    }

    public GameObject GetRightHandFloorNode()
    {
        return GetNode(_rightHandFloorPoint);
    }

    public GameObject GetBackNode()
    {
        return GetNode(_backNode);
    }
}
