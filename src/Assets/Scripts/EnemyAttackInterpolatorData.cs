using UnityEngine;

/// <summary>
/// AttackDir defaults to None until it is set.
/// </summary>
public class EnemyAttack
{
	public CombatEnums.Direction AttackDir = CombatEnums.Direction.None;
	public CombatEnums.AttackType AttackType;
	
	public float AttackPower;
	public float StaminaDrain;
	
	public bool PlayerCanBlock;
	public bool PlayerCanDodge;
	public bool PlayerCanParry;
	public bool PlayerCanMiss;
	public bool EnemyLastAttack;
}

/// <summary>
/// Clip properties pair a [Late] reference with a hidden id, and their getters go through
/// AssetId.Resolve.
/// </summary>
public class EnemyAttackData : ScriptableObject
{
	// Skip Attack Stance in animation, when do chained attack (skipping combo)
	public bool SkipAttackStanceIn = false;

	// Increased Cross Fade time between attacks (when executing combo)
	public bool IncreasedMiddleAttackCrossfade = true;  

	// If players can block this attack
	public bool PlayerCanBlock = true;									
	
	// If players can dodge this attack
	public bool PlayerCanDodge = true;									
	
	// If players can parry this attack
	public bool PlayerCanParry = true;
	
    // If the player can't block this attack, he has to dodge it or take it in
    public bool PlayerCanMiss = false;

    // if it is going to show the trail particles
    public bool EnableRightHandTrailFx = true;
	
	// if it is going to show the spark particles
	public bool EnableRightHandParryFx = true;
	
	// if it is going to show the spark particles
	public bool EnableLeftHandParryFx = false;
	
	// if this Enemy attack does damage, or it is preparation to apply a powered attack
	public bool CausesNoDamage = false;

	// if it is going to show the trail particles
	public bool EnableLeftHandTrailFx = false;
	
	// The type of attack, helps to know if it is a strike or something else
	public CombatEnums.AttackType AttackType;
	
	// The direction that the monster tries to hit the player
	public CombatEnums.Direction AttackDir = CombatEnums.Direction.None;

	// Anim clip for preparation
	[Late] public AnimationClip _animPreparation;
	[HideInInspector] public string _animPreparationId;
	
	public AnimationClip AnimPreparation{
		get {
			return AssetId.Resolve(_animPreparation, _animPreparationId);
		}
		set{
			_animPreparation = value;
		}
	}

	// Anim execution
	[Late] public AnimationClip _animExecution;
	[HideInInspector] public string _animExecutionId;
	
	public AnimationClip AnimExecution{
		get {
			return AssetId.Resolve(_animExecution, _animExecutionId);
		}
		set{
			_animExecution = value;
		}
	}
	// Anim overshoot
	[Late] public AnimationClip _animOvershoot;
	[HideInInspector] public string _animOvershootId;
	
	public AnimationClip AnimOvershoot{
		get {
			return AssetId.Resolve(_animOvershoot, _animOvershootId);
		}
		set{
			_animOvershoot = value;
		}
	}
	// Anim Stance Out
	[Late] public AnimationClip _animStanceOut;
	[HideInInspector] public string _animStanceOutId;
	
	public AnimationClip AnimStanceOut{
		get {
			return AssetId.Resolve(_animStanceOut, _animStanceOutId);
		}
		set{
			_animStanceOut = value;
		}
	}
	// Anim parry
	[Late] public AnimationClip _animParry;
	[HideInInspector] public string _animParryId;
	
	public AnimationClip AnimParry{
		get {
			return AssetId.Resolve(_animParry, _animParryId);
		}
		set{
			_animParry = value;
		}
	}

	[System.Serializable]
	public class EnemyAttackLinkData{
		/// <summary>
		/// Links match on this string against the previous overshoot clip's name, not on the
		/// _animOvershoot clip.
		/// </summary>
		public string _animOvershootString = string.Empty;

		[Late] public AnimationClip _animOvershoot;
		[HideInInspector] public string _animOvershootId;
		public AnimationClip AnimOvershoot{
			get {
				return AssetId.Resolve(_animOvershoot, _animOvershootId);
			}
			set{
				_animOvershoot = value;
			}
		}

		public string _animPreparationString = string.Empty;
		
		[Late] public AnimationClip _animPreparation;
		[HideInInspector] public string _animPreparationId;
		public AnimationClip AnimPreparation{
			get {
				return AssetId.Resolve(_animPreparation, _animPreparationId);
			}
			set{
				_animPreparation = value;
			}
		}
		
		public float _animTime; // Can be set in any inspect settings but will effect
								// based on the attacks chosen, Varies based on attack speed.

		public float AnimTime{
			get {
				return _animTime;
			}
			set{
				_animTime = value;
			}
		}
        
		public string AnimOvershootString{
			get {
				return _animOvershootString;
			}
			set{
				_animOvershootString = value;
			}
		}
        
		public string AnimPreparationString{
			get {
				return _animPreparationString;
			}
			set{
				_animPreparationString = value;
			}
		}
	}

	public EnemyAttackLinkData[] AttackLinkData;
	
	// Time of the preparation, So the player can sense a coming attack
	public float PreparationTime;
	
	// Time of the execution, Where the monster is trying to attack player
	// Also the anim is stopped if the player parry, dodge or block the attack
	public float ExecutionTime;
	
	// Time OverShoot starts executing where execition time ends,
	// Overshoot is the situation where the monster body continues to move
	// even after the death blow was suposed to be delivered.
	public float OvershootTime;
	
	// Time of the OuStanceOut, StaceOut is the situation when the monster returns 
	// body to a idle standing position after the attack. 
	public float StanceOutTime;
	
	// Time that the player has to evade from a succesfull enemy attack
	public float ParryTime;
	
	// Time in a normalized scale (0 to 1) inside or ouside Execution time to apply damage.
	public float ApplyDamageTime;

	// Set the window time to execute a parry attack on the player
	public float ParryWindowTime;
	
	/// <summary>
	/// Lerped between easy and hard by GetUnbreakableEffectTime.
	/// </summary>
	public float UnbreakableEffectTime = 0;
}

/// <summary>
/// Flags, type, direction and clips come only from AttackEasy, and only the times are lerped toward
/// AttackHard. AttackEasy must be set for every getter, and AttackHard for the interpolated ones.
/// </summary>
public class EnemyAttackInterpolatorData: ScriptableObject
{
	/// This is a helper class that stands between the Enemy script and its Monster Attacks.
	/// Bassicaly, it looks if this monster attack has a equivalent on the monsterAttarckHard   
	/// and it interpolates between values based on the difficulty   
	/// The interpolation is done on this ATTACK game object. 
	
	public EnemyAttackData AttackEasy = null;
	public EnemyAttackData AttackHard = null;

	public EnemyAttackData GetAttackEasy(){
		return AttackEasy;
	}
	
	public EnemyAttackData GetAttackHard(){
		return AttackHard;
	}

	public bool GetSkipAttackStanceIn(){
		return AttackEasy.SkipAttackStanceIn;
	}

	public bool GetIncreasedMiddleAttackCrossfade(){
		return AttackEasy.IncreasedMiddleAttackCrossfade;
	}
	
	// Return is the player can block this attack
	public bool GetPlayerCanBlock(){
		return AttackEasy.PlayerCanBlock;
	}
	
	// Return if the player can dodge this attack
	public bool GetPlayerCanDodge(){
		return AttackEasy.PlayerCanDodge;
	}

	// Return if the player can parry this attack
	public bool GetPlayerCanParry(){
		return AttackEasy.PlayerCanParry;
	}
	
	public bool GetEnableRightHandParryFx(){
		return AttackEasy.EnableRightHandParryFx;
	}

	public bool GetEnableLeftHandParryFx(){
		return AttackEasy.EnableLeftHandParryFx;
	}

    // Return if the player can't block this attack, he has to dodge it or take it in
    public bool GetPlayerCanMiss()
    {
        return AttackEasy.PlayerCanMiss;
    }

    // Return True if it is going to show the trail particles
    public bool GetEnableRightTrailFx() {
		return AttackEasy.EnableRightHandTrailFx;
	}
	
	public bool GetEnableLeftTrailFx() {
		return AttackEasy.EnableLeftHandTrailFx;
	}

	// If this Enemy attack does damage, or it is preparation to apply a powered attack
	public bool GetCausesNoDamage(){
		return AttackEasy.CausesNoDamage;
	}
	
	// Return the type of attack?
	public CombatEnums.AttackType GetAttackType() {
		return AttackEasy.AttackType; 
	}

	// Return the direction the monster is attacking
	public CombatEnums.Direction GetAttackDir() {
		return AttackEasy.AttackDir; 
	}
	
	// Return the animation clip of the attack preparation
	public AnimationClip GetAnimPreparation(){
		return AttackEasy.AnimPreparation;
	}

	/// <summary>
	/// A dificulty of 0 reads AttackEasy and any other value reads AttackHard. Returns the first
	/// valid link whose overshoot string equals the previous clip's name. Returns null when there
	/// is none or the previous clip is null.
	/// </summary>
	public EnemyAttackData.EnemyAttackLinkData GetAnimPreparationLink(AnimationClip previousAnimOvershoot, int dificulty)
	{
		EnemyAttackData.EnemyAttackLinkData data = null;
		EnemyAttackData enemyData;
		
		// We expect a mono difficulty so we choose between easy and hard
		if (dificulty == 0)
			enemyData = AttackEasy;
		else
			enemyData = AttackHard;
		
		if (previousAnimOvershoot != null && enemyData.AttackLinkData != null)
		{
			for (int i = 0; i < enemyData.AttackLinkData.Length; i++)
			{
				// Both strings must be non-empty and the preparation clip must resolve. Renaming
				// the clip breaks the match.
				if (enemyData.AttackLinkData[i] != null && enemyData.AttackLinkData[i].AnimOvershootString != string.Empty && enemyData.AttackLinkData[i].AnimPreparationString != string.Empty && enemyData.AttackLinkData[i].AnimOvershootString == previousAnimOvershoot.name && enemyData.AttackLinkData[i].AnimPreparation != null)
				{
					data = enemyData.AttackLinkData[i];
					break;
				}
			}
		}

		return data;
	}

	// Return the animation clip of the attack execution
	public AnimationClip GetAnimExecution() {
		return AttackEasy.AnimExecution;
	}

	
	// Return the animation clip of the attack overshoot
	public AnimationClip GetAnimOvershoot() {
		return AttackEasy.AnimOvershoot;
	}

	// Return the animation clip of the attack stance out
	public AnimationClip GetAnimStanceOut() {
		return AttackEasy.AnimStanceOut;
	}
	
	// Return the animation clip of the attack parry
	public AnimationClip GetAnimParry() {
		return AttackEasy.AnimParry;
	}

	// Return Final Preparation Time (Easy, Hard interpolation included)
	public float GetPreparationTime(float difficulty){
		// Mathf.Lerp clamps difficulty to 0..1, so out-of-range values give the easy or hard time.
		return Mathf.Lerp(AttackEasy.PreparationTime, AttackHard.PreparationTime, difficulty);
	}

	// Return Final Execution Time (Easy, Hard interpolation included)
	public float GetExecutionTime(float difficulty) {
		return Mathf.Lerp(AttackEasy.ExecutionTime, AttackHard.ExecutionTime, difficulty);
	}

	public float GetAnimLinkTime(float difficulty, EnemyAttackData.EnemyAttackLinkData linkEasy, EnemyAttackData.EnemyAttackLinkData linkHard) {
		// Both links must be non-null.
		return Mathf.Lerp(linkEasy.AnimTime, linkHard.AnimTime, difficulty);
	}

	// ANIMATION OVERSHOOT
	// Return Final Overshoot Time (Easy, Hard interpolation included)
	public float GetOvershootTime(float difficulty) {
		return Mathf.Lerp(AttackEasy.OvershootTime, AttackHard.OvershootTime, difficulty);
	}

	// ANIMATION STANCE OUT	
	// Return Final StanceOut Time (Easy, Hard interpolation included)
	public float GetStanceOutTime(float difficulty) {
		return Mathf.Lerp(AttackEasy.StanceOutTime, AttackHard.StanceOutTime, difficulty);
	}
	
	// Return Final Parry Time
	public float GetParryTime() {
		// Easy value only; not interpolated.
		return AttackEasy.ParryTime;
	}

	// Return Time to apply attack damage on actor after anim execution starts (Easy, Hard interpolation included)
	public float GetDamageTimeInExecution(float difficulty){
		// ApplyDamageTime is a fraction of each side's execution time. Easy 0.5 × 0.8s = 0.4s and
		// hard 0.3 × 0.6s = 0.18s, so difficulty 0.5 gives 0.29s.
		float timeEasy = AttackEasy.ApplyDamageTime * AttackEasy.ExecutionTime;
		float timeHard = AttackHard.ApplyDamageTime * AttackHard.ExecutionTime;

		return Mathf.Lerp(timeEasy, timeHard, difficulty);
	}

	// Return the window duration to the player parry this attack
	public float GetParryWindowDuration(float difficulty, EnemyAttackData.EnemyAttackLinkData linkDataEasy, EnemyAttackData.EnemyAttackLinkData linkDataHard)
	{
		// get the attack animation time
		float totalTimeEasy = GetPreparationTime(0) + GetExecutionTime(0);
		// The conversion factors always use preparation plus execution, even when a link is given.
		// The link only changes the totals used afterwards.
		float totalTimeHard = GetPreparationTime(1) + GetExecutionTime(1);
		
		// since time is going to be normalized, we need a conversion factor
		// to go from world time to normalized time and vice-versa
		float convertionFactorEasy = AttackEasy.ParryWindowTime / totalTimeEasy;
		float convertionFactorHard = AttackHard.ParryWindowTime / totalTimeHard;
		
		// A link counts only when both easy and hard links are present.
		if (linkDataEasy != null && linkDataHard != null){
			totalTimeEasy = GetAnimLinkTime(0, linkDataEasy, linkDataHard) + GetExecutionTime(0);
			totalTimeHard = GetAnimLinkTime(1, linkDataEasy, linkDataHard) + GetExecutionTime(1);
			
			// Capped at 1 so the window never exceeds the full link-plus-execution time.
			if (convertionFactorEasy > 1) convertionFactorEasy = 1;
			if (convertionFactorHard > 1) convertionFactorHard = 1;
		}
		
		// check for unitialized times
		if (totalTimeEasy <= 0 || totalTimeHard <= 0){
			Debug.LogError("EnemyAttackInterpolatorAsset: Problem with the attack animation time");
			return 0;
		}
		
		// get the window duration in a normalized time (0 to 1)
		float windowDuration = Mathf.Lerp(convertionFactorEasy, convertionFactorHard, difficulty);
		
		// convert to real world window time (0 to anim.time)		
		float totalTime = GetPreparationTime(difficulty) + GetExecutionTime(difficulty);
		
		// Must use the same total time basis as the block above.
		if (linkDataEasy != null && linkDataHard != null){
			totalTime = GetAnimLinkTime(difficulty, linkDataEasy, linkDataHard) + GetExecutionTime(difficulty);
		}
		
		// returns the window duration
		return windowDuration * totalTime;
	}
	
	/// <summary>
	/// lastAttackData must be non-null. The window is placed at the end, so it closes exactly when
	/// execution ends. A 1.2s total with a 0.36s window starts at 0.84s.
	/// </summary>
	public float GetParryWindowStart(float difficulty, EnemyAttackInterpolatorData lastAttackData)
	{
		// total anim time (prepare + execute)
		EnemyAttackData.EnemyAttackLinkData linkDataEasy = GetAnimPreparationLink(lastAttackData.GetAnimOvershoot(), 0);
		// Both lookups use the previous attack's easy overshoot clip. Only the link table differs
		// between them.
		EnemyAttackData.EnemyAttackLinkData linkDataHard = GetAnimPreparationLink(lastAttackData.GetAnimOvershoot(), 1);

		// If only one side finds a link, it falls back to preparation time.
		if (linkDataEasy != null && linkDataHard != null) {
			return  GetAnimLinkTime(difficulty, linkDataEasy, linkDataHard) + GetExecutionTime(difficulty)
			- GetParryWindowDuration(difficulty, linkDataEasy, linkDataHard);
		}
		
		// total anim time (prepare + execute) - parry window duration
		return  GetPreparationTime(difficulty) + GetExecutionTime(difficulty) - GetParryWindowDuration(difficulty, linkDataEasy, linkDataHard);
	}

	public float GetUnbreakableEffectTime(float difficulty) {
		return Mathf.Lerp(AttackEasy.UnbreakableEffectTime, AttackHard.UnbreakableEffectTime, difficulty);
	}
}
