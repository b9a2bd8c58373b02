/*
 * Routes combat events to a set of sibling effect controllers and to the HUD flash on the object
 * tagged "UICamera". Each effect is gated by the debug flags below and, for blood, by
 * SettingsManager's violence setting. Start must run before any other call. It initializes each
 * controller, hooks the player, enemy and blood controllers to the spawner and angle helpers here,
 * and copies the eight inspector angles into a table indexed by CombatEnums.Direction.
 * SetCharactersPosition supplies the transforms those helpers read; until both are set, the
 * helpers return 0 or null.
 */
using UnityEngine;

[RequireComponent (typeof (ParryEffectController))]
[RequireComponent (typeof (SparkEffectController))]
[RequireComponent (typeof (EnemyEffectsController))]
[RequireComponent (typeof (BloodEffectsController))]
[RequireComponent (typeof (PlayerEffectsController))]
public class GeneralEffectsController : MonoBehaviour, IGeneralEffectsController
{
	//These are for Debugging only, so i can disable these components if needed.
	public bool _screenScratch = true;
	public bool _screenFlash =  true;
	public bool _screenSwipe = true;
	public bool _playerShieldSpark = true;
	public bool _enemyShieldSpark = true;
	/// <summary>
	/// Read only once in Start into _spawnAngles, so changing these values afterwards leaves the
	/// table unchanged.
	/// </summary>
	public float _spawnAngleUp;
	public float _spawnAngleDown;
	public float _spawnAngleRight;
	public float _spawnAngleLeft;
	public float _spawnAngleUpRight;
	public float _spawnAngleUpLeft;
	public float _spawnAngleDownRight;
	public float _spawnAngleDownLeft;
	private BloodEffectsController _bloodEffectsController;
	private SparkEffectController _sparkEffectController;
	private ParryEffectController _parryEffectController;
	private PlayerEffectsController _playerEffectsController;
	private EnemyEffectsController _enemyEffectsController;
	private PowerUpEffectsController _powerupEffectsController;
    private MotionBlurController _motionBlurController;
	private HudFlash _hudFlash;
	/// <summary>
	/// Recomputed on every Parry as the midpoint of the two parry spawners.
	/// </summary>
	private Vector3 _interpolatedParryPosition;
	private float[] _spawnAngles;
	/// <summary>
	/// Null until SetCharactersPosition is called; GetEffectAngle and GetXformedSpawner check both
	/// before use.
	/// </summary>
	private Transform _playerPosition,_enemyPosition;
	public GameObject EnemySpecialAttackSparkSpawner;

	//Properties
	public Transform EnemySparkSpawner {
		// These auto-properties stay null until assigned from outside. Parry reads both parry
		// spawners, Damage reads the blood spawner, and the spawn methods read the powerup, revive
		// and feedback spawners, so those must be set before the matching calls.
		set ;
		get;
	}
	public Transform PlayerSparkSpawner{
		set;
		get;
	}

	public Transform PlayerParrySpawner{
		set;
		get;
	}

	public Transform PlayerBloodSpawner{
		set;
		get;
	}

	public Transform PotionSpawn{
		set;
		get;
	}

	public Transform EnemyParrySpawner{
		set;
		get;
	}

	public Transform PotionEffectSpawner{
		set;
		get;
	}

	public Transform ReviveSpawn{
		set;
		get;
	}

	public Transform PowerupSpawnUp{
		set;
		get;
	}

	public Transform PowerupSpawnDown{
		set;
		get;
	}

	public Transform EnemyDefenselessFeedbackSpawn{
		set;
		get;
	}

	public Transform EnemyBleedSpawner{
		set;
		get;
	}


	/// <summary>
	/// These properties wrap the public inspector fields, so toggling either one changes the same
	/// flag.
	/// </summary>
	public bool ScreenScratch {
		set{
			this._screenScratch = value;
		}
		get{
			return this._screenScratch;
		}
	}

	public bool ScreenFlash {
		set{
			this._screenFlash = value;
		}
		get{
			return this._screenFlash;
		}
	}

	public bool ScreenSwipe {
		set{
			this._screenSwipe = value;
		}
		get{
			return this._screenSwipe;
		}
	}

	public bool PlayerShieldSpark {
		set{
			this._playerShieldSpark = value;
		}
		get{
			return this._playerShieldSpark;
		}
	}

	public bool EnemyShieldSpark {
		set{
			this._enemyShieldSpark = value;
		}
		get{
			return this._enemyShieldSpark;
		}
	}

	//Unity API
	public void Start ()
	{
		//Player Effects Controller
		_playerEffectsController = this.gameObject.GetComponent<PlayerEffectsController> ();
		_playerEffectsController.Init ();
		// The player controller asks for spawners and angles through these events; the blood
		// controller below shares the spawner hook.
		_playerEffectsController.EventXformSpawner += GetXformedSpawner;
		_playerEffectsController.EventEffectAngle += GetEffectAngle;

		//Enemy Effects Controller
		_enemyEffectsController = this.gameObject.GetComponent<EnemyEffectsController> ();
		_enemyEffectsController.Init ();
		// The enemy controller fetches EnemyBleedSpawner on demand through this event, so a
		// spawner assigned after Start is still seen.
		_enemyEffectsController.EventBleedSpawner += GetBleedSpawner;

		_bloodEffectsController = this.gameObject.GetComponent<BloodEffectsController> ();
		_bloodEffectsController.Init ();
		_bloodEffectsController.EventXformSpawner += GetXformedSpawner;

		//Spark effects controller
		_sparkEffectController = this.gameObject.GetComponent<SparkEffectController> ();
		_sparkEffectController.Init ();

		//Parry effects controller
		_parryEffectController = this.gameObject.GetComponent<ParryEffectController> ();
		_parryEffectController.Init ();

		//PowerUp effect
		_powerupEffectsController = this.gameObject.GetComponent<PowerUpEffectsController>();
		_powerupEffectsController.Init();

        //MotionBlur effect
        _motionBlurController = this.gameObject.GetComponent<MotionBlurController>();

		//The spawn angles order it's important, they correspond to the enum CombatEnums.Direction
		_spawnAngles = new float[8];
		// The table runs clockwise from up: 0 up, 1 up-right, 2 right, 3 down-right, 4 down, 5
		// down-left, 6 left, 7 up-left. A Direction that casts outside 0–7 makes the lookups in
		// Scratch and the attack methods throw.
		_spawnAngles [0] = _spawnAngleUp;
		_spawnAngles [4] = _spawnAngleDown;
		_spawnAngles [2] = _spawnAngleRight;
		_spawnAngles [6] = _spawnAngleLeft;
		_spawnAngles [1] = _spawnAngleUpRight;
		_spawnAngles [7] = _spawnAngleUpLeft;
		_spawnAngles [3] = _spawnAngleDownRight;
		_spawnAngles [5] = _spawnAngleDownLeft;

		// If no object carries this tag, this line throws. If the object has no HudFlash,
		// _hudFlash stays null and the flash methods throw instead.
		GameObject hudBloodGameObject = GameObject.FindGameObjectWithTag ("UICamera");
		_hudFlash = hudBloodGameObject.GetComponent<HudFlash> ();
	}

	//Called from PlayerEffectsController, This method transforms the spawner position to the new enemy position.
	public Transform GetXformedSpawner (Transform spawner, Vector3 offSet)
	{
		// Moves the caller's own spawner to the enemy position plus the offset, then orbits it
		// about the enemy's vertical axis by GetEffectAngle, so the offset turns with the
		// player-to-enemy heading. If either transform is unset, the spawner is left untouched and
		// null is returned.
		if (_enemyPosition != null && _playerPosition != null) {
			spawner.position = new Vector3(_enemyPosition.position.x + offSet.x, _enemyPosition.position.y + offSet.y, _enemyPosition.position.z + offSet.z);
			spawner.RotateAround(_enemyPosition.position, Vector3.up, GetEffectAngle());
			return spawner;
		}

		return null;
	}

	//Called from PlayerEffectsController, This method returns the angle between the player and the enemy
	public float GetEffectAngle(){
		float angle = 0.0f;
		if (_enemyPosition != null && _playerPosition != null) {
			Vector3 direction = _enemyPosition.position - _playerPosition.position;
			// The heading is measured from world +z. An enemy straight along +z from the player
			// gives atan2 90° and an angle of 0. Along +x it gives 0° and an angle of 90. Along -x
			// it gives 180° and an angle of -90.
			angle = -(Mathf.Atan2 (direction.z, direction.x)* 180 / Mathf.PI - 90); //90 degrees is the camera angle in the worldspace.
		}
		return angle;
	}

	//Called from EnemyEffectsController, This method returns the Spawner that creates the bleed effect on the enemy
	public Transform GetBleedSpawner()
	{
		return EnemyBleedSpawner;
	}

	//Public interface
	public void SetCharactersPosition (Transform playerTransform, Transform enemyTransform)
	{
		// Stores the Transform references, so later calls read the characters' current positions,
		// not a snapshot.
		_playerPosition = playerTransform;
		_enemyPosition = enemyTransform;
	}

    public void EnableMotionBlur()
    {
        _motionBlurController.EnableMotionBlur();
    }

    public void DisableMotionBlur()
    {
        _motionBlurController.DisableMotionBlur();
    }

	public void QuickFlash ()
	{
		if (_screenFlash) {
			_hudFlash.Flash (HudFlash.Type.Quick);
		}
	}

	public void Flash ()
	{
		if (_screenFlash) {
			_hudFlash.Flash (HudFlash.Type.Regular);
		}
	}

	public void LongFlash ()
	{
		if (_screenFlash) {
			_hudFlash.Flash (HudFlash.Type.Long);
		}
	}

	public void RotateEffectsPosition (float angle, Transform enemyTransform)
	{
		_playerEffectsController.RotateEffectsPosition (angle, enemyTransform);
	}

	public void Drain (GameObject effect, AudioClip sfx)
	{
		_playerEffectsController.Drain (GetEffectAngle (), effect, sfx);
	}

	public void Bleed (GameObject effect, AudioClip sfx)
	{
		_enemyEffectsController.Bleed (effect, sfx);
	}

	public void StopBleed ()
	{
		_enemyEffectsController.StopBleed ();
	}

	public void Scratch (float angle, CombatEnums.Direction direction)
	{
		// The incoming angle is replaced by the table entry for the hit direction.
		angle = _spawnAngles [(int)direction];

		// The flash depends only on _screenFlash, so it still shows when the scratch itself is
		// switched off.
		QuickFlash ();

		if (_screenScratch) {
			_playerEffectsController.Scratch (angle, direction);
		}
	}

	public void Attack (float angle, CombatEnums.Direction direction)
	{
		angle = _spawnAngles [(int)direction];

		QuickFlash ();

		// Blood depends on the violence setting and the swipe on _screenSwipe; either can show
		// without the other.
		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.HitEnemy(angle);
		}

		if (_screenSwipe) {
			_playerEffectsController.Attack (angle, direction);
		}

	}

	public void LastAttack (float angle, CombatEnums.Direction direction)
	{
		angle = _spawnAngles [(int)direction];

		QuickFlash ();

		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.HitEnemy(angle);
		}

		if (_screenSwipe) {
			_playerEffectsController.LastAttack (angle, direction);
		}

	}

	public void CriticalAttack (float angle, CombatEnums.Direction direction)
	{
		angle = _spawnAngles [(int)direction];

		QuickFlash ();

		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.HitEnemy(angle);
		}

		if (_screenSwipe) {
			// Both the critical spark, placed at the player controller's spawn position, and the
			// swipe depend on _screenSwipe.
			_sparkEffectController.CriticalSparkEffect (_playerEffectsController.GetSpawnPosition (), angle);
			_playerEffectsController.CriticalAttack (angle, direction);
		}
	}

	public void SpecialAttackDamage (float angle,CombatEnums.SpecialCameraPosition specialCameraPosition)
	{
		Flash ();
		_playerEffectsController.SpecialAttackDamage (angle, specialCameraPosition);
	}

	public void SpecialAttackStun (float angle)
	{
		Flash ();
		// The spark comes from the public EnemySpecialAttackSparkSpawner object at a fixed -90.
		_sparkEffectController.SparkEffect (EnemySpecialAttackSparkSpawner.transform, -90f);
	}

	public void SparkOnEnemy (float angle, CombatEnums.Direction direction)
	{
		if (_enemyShieldSpark) {
			// Each shield spark spawns at its preset spawner with a fixed -90, whatever the hit
			// direction.
			_sparkEffectController.SparkEffect (EnemySparkSpawner, -90.0f);
		}
	}

	public void SparkOnPlayer (float angle, CombatEnums.Direction direction)
	{
		if (_playerShieldSpark) {
			_sparkEffectController.SparkEffect (PlayerSparkSpawner, -90.0f);
		}
	}

	public void Parry (float angle, CombatEnums.Direction direction)
	{
		Flash ();

		//Interpolated parry position
		_interpolatedParryPosition = (PlayerParrySpawner.position + EnemyParrySpawner.position) * 0.5f;

		//I need to reverse the enum sign and invert the heading angle (rotate 180 degress to the inverted vertical combat axe.)
		int newDirection = (int)direction + 4;
		// Adding 4 picks the opposite direction, and each step is 45° minus 180. For example Up
		// (0) → 4 → 0°, Right (2) → 6 → 90°, and Down (4) → 8 % 8 = 0 → -180°. The negated value
		// goes to the effect.
		float newAngle = (newDirection%8)*45-180; //In clockwise order

		// One parry effect covers both sides, so it plays if either shield spark flag is on.
		if (_playerShieldSpark || _enemyShieldSpark) {
			_parryEffectController.Hit (_interpolatedParryPosition, -newAngle);
		}
	}

	public void Damage (CombatEnums.Direction direction)
	{
		//hit direction
		//I need to reverse the enum sign and invert the heading angle (rotate 180 degress to the inverted vertical combat axe.)
		int newDirection = (int)direction + 4;
		// Uses the same opposite-direction formula as Parry. Both the blood hit and the
		// directional damage need violence enabled.
		float newAngle = (newDirection%8)*45-180; //In clockwise order

		if (SettingsManager.Instance.ViolenceEnabled) {
			_bloodEffectsController.HitPlayer (PlayerBloodSpawner, -newAngle);
			_bloodEffectsController.Damage(direction);
		}

	}

	public void FlowEnemyBlood(Transform spawnPoint, string bodyPart)
	{
		_bloodEffectsController.FlowEnemyBlood( spawnPoint, bodyPart );
	}

	public void BloodPoolOnEnemy(Transform bloodPoolNode)
	{
		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.BloodPoolOnEnemy(bloodPoolNode);
		}
	}

	public void BloodPoolOnPlayer(Transform bloodPoolNode)
	{
		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.BloodPoolOnPlayer(bloodPoolNode);
		}
	}

	public void FadeBloodPoolOnPlayer()
	{
		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.FadeBloodPoolOnPlayer();
		}
	}

	public void Restart ()
	{
		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_bloodEffectsController.Restart ();
		}

		if(SettingsManager.Instance.ViolenceEnabled)
		{
			_playerEffectsController.Restart ();
		}

        _motionBlurController.Restart();
	}

	public void Enable (bool enablePlayerFx, bool enableBloodFx)
	{
		// Both controllers are toggled only when violence is on and the blood controller exists;
		// otherwise the player toggle is skipped as well.
		if(SettingsManager.Instance.ViolenceEnabled && this._bloodEffectsController != null)
		{
			_playerEffectsController.Enable (enablePlayerFx);
			_bloodEffectsController.Enable (enableBloodFx);
		}
	}

	public void SpawnPotionEffect(ItemPotion.PotionType type){

		//The position it's set to the space between the spawners
		Vector3 middlePosition = new Vector3();
		// The potion effect spawns halfway between the upper and lower powerup spawners.
		middlePosition = (PowerupSpawnUp.transform.position + PowerupSpawnDown.transform.position) / 2.0f;
		//The rotation looks at the camera always
		Quaternion rotation = new Quaternion ();
		rotation = PowerupSpawnUp.transform.rotation;
		rotation.SetLookRotation (Vector3.up);

		_powerupEffectsController.SpawnEffect (PowerupSpawnUp, middlePosition, rotation, type);
	}

	public void SpawnReviveEffect (){

		//The position 
		Vector3 reviveSpawnPosition = new Vector3();
		// The revive effect uses the lower powerup spawner's position but hands over ReviveSpawn
		// as its transform.
		reviveSpawnPosition = PowerupSpawnDown.transform.position;

		//The rotation looks at the camera always
		Quaternion rotation = new Quaternion ();
		rotation = ReviveSpawn.transform.rotation;
		rotation.SetLookRotation (Vector3.up);

		_powerupEffectsController.SpawnReviveEffect (ReviveSpawn.transform, reviveSpawnPosition, rotation);
	}

	public void SpawnEnemyDefenselessFeedBackEffect(Vector3 enemyPosition, EnemyEffectsController.EffectType type, CombatEnums.FightStyles fightStyle ){

		//The position of the spawn will be always on the Y axis of the player, no matter the eventual enemy Z distance difference.
		//This is to avoid the effect to be spawned too far ( when the enemy is too close ) or lost when zooming ( when the enemy is too far )
		Vector3 feedbackSpawnPosition = new Vector3();
		feedbackSpawnPosition = EnemyDefenselessFeedbackSpawn.transform.position;
		// Only the height follows the enemy; x and z stay at the feedback spawner.
		feedbackSpawnPosition.y = enemyPosition.y;

		//The rotation looks at the camera always
		Quaternion rotation = new Quaternion ();
		rotation = EnemyDefenselessFeedbackSpawn.transform.rotation;
		rotation.SetLookRotation (Vector3.up);

		_enemyEffectsController.SpawnDefenselessAttackEffect (EnemyDefenselessFeedbackSpawn.transform, feedbackSpawnPosition, type, fightStyle);
	}

	public bool CanSpawnCommonDefenselessFeedback(){
		// Passes through the enemy controller's flag without changing it.
		return _enemyEffectsController.EnableCommonEffect;
	}

}
