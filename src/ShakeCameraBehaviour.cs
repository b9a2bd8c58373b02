/*
 * Picks one of six serialized shake presets by enum and starts it. Update drives only the most
 * recently started preset, while StopBehaviour stops all six. Before the first Start, _currentImp
 * is null and Update does nothing.
 */
using UnityEngine;

[System.Serializable]
public class ShakeCameraBehaviour : ICameraBehaviour {

    public enum ShakeConfig {NONE,ENEMY_BLOCK,PLAYER_BLOCK,PLAYER_DAMAGE_LOW,PLAYER_DAMAGE_HIGH,PLAYER_HIT_SWIPE,REGULAR };

    public CameraOscilate     _enemyBlock;
	public CameraVibrate      _playerBlock;
    public CameraVibrate      _PlayerDamageLow;
    public CameraVibrate      _PlayerDamageHigh;
    public CameraVibrate      _PlayerHitSwipe;
    public CameraVibrate _regular;

    /// <summary>
    /// Holds the most recently started preset. Starting another one replaces it here, and no stop
    /// call is made on the old one.
    /// </summary>
    CameraShake _currentImp;

    public void Start(CameraShake imp)
    {
        _currentImp = imp;
        _currentImp.Shake();
    }   

    public void Start(ShakeConfig id)
    {
        // NONE, and any value without a case, starts nothing and leaves _currentImp unchanged.
        switch (id)
        {
            case ShakeConfig.ENEMY_BLOCK:
                Start(_enemyBlock);
                break;
            case ShakeConfig.PLAYER_BLOCK:
                Start(_playerBlock);
                break;
            case ShakeConfig.PLAYER_DAMAGE_LOW:
                Start(_PlayerDamageLow);
                break; 
            case ShakeConfig.PLAYER_DAMAGE_HIGH:
                Start(_PlayerDamageHigh);
                break;
            case ShakeConfig.PLAYER_HIT_SWIPE:
                Start(_PlayerHitSwipe);
                break;
            case ShakeConfig.REGULAR:
                Start(_regular);
                break;
        }
    }

    public void Update(CameraTransform localTransform,CameraTransform globalTransform)
    {

        if (_currentImp != null)
        {
            _currentImp.Update(localTransform, globalTransform);
        }

    }

    public void StopBehaviour()
    {
        
         // Each preset is stopped directly, so every one of these serialized fields has to be
         // assigned. _currentImp stays set, and Update keeps forwarding to it.
         _enemyBlock.StopBehaviour();
         _playerBlock.StopBehaviour();
         _PlayerDamageLow.StopBehaviour();
         _PlayerDamageHigh.StopBehaviour();
         _regular.StopBehaviour ();
         _PlayerHitSwipe.StopBehaviour();

    }

}
