/*
 * Spawns power-up visuals: a potion effect chosen by potion type, and a revive effect. Both
 * instantiate a prefab at the given pose and then turn it 90 degrees about its local X axis. The
 * potion effect is parented to the spawner and centred on it. The revive effect stays unparented
 * and hands the spawner to its UnbreakableEffect component, if it has one.
 */
using UnityEngine;

public class PowerUpEffectsController : MonoBehaviour
{
    public GameObject _healthPotionEffect;
    public GameObject _attackPowerPotionEffect;
    public GameObject _staminaPotionEffect;
    public GameObject _reviveEffect;

    public void Init()
    {
    }

    public void SpawnEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, ItemPotion.PotionType type)
    {
        GameObject powerUpEffectGo = null;

        // Only Health, AttackPowerBuff and StaminaBuff choose a prefab, and the code after the
        // switch needs one of them.
        switch (type)
        {
            case ItemPotion.PotionType.Health:
                powerUpEffectGo = Instantiate(_healthPotionEffect, initialPos, initialRot) as GameObject;
                break;

            case ItemPotion.PotionType.AttackPowerBuff:
                powerUpEffectGo = Instantiate(_attackPowerPotionEffect, initialPos, initialRot) as GameObject;
                break;

            case ItemPotion.PotionType.StaminaBuff:
                powerUpEffectGo = Instantiate(_staminaPotionEffect, initialPos, initialRot) as GameObject;
                break;
        }
        
        // Parenting and then zeroing localPosition puts the effect exactly on the spawner,
        // whatever initialPos was.
        powerUpEffectGo.transform.parent = spawnerPosition;
        powerUpEffectGo.transform.localPosition = Vector3.zero;
        powerUpEffectGo.transform.Rotate(new Vector3(1,0,0), 90);
    }

    public void SpawnReviveEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot)
    {
        GameObject reviveEffectGo = null;

        reviveEffectGo = Instantiate(_reviveEffect, initialPos, initialRot) as GameObject;

        UnbreakableEffect unbreakableEffect = reviveEffectGo.transform.GetComponent<UnbreakableEffect>();
        // Only a revive prefab with an UnbreakableEffect gets the anchor, with initialPos.y as its
        // PosY.
        if (unbreakableEffect != null)
        {
            unbreakableEffect.Anchor = spawnerPosition;
            unbreakableEffect.PosY = initialPos.y;
        }

        reviveEffectGo.transform.Rotate(new Vector3(1, 0, 0), 90);
    }

}
