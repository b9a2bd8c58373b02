/*
 * Keeps ten perk slots, the first two open as none and the rest locked, alongside a per-slot level
 * array that starts at -1. Save writes both arrays as integers under two tags. Load copies saved
 * values back over these constructor defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerPerks
{
    const string SAVE_TAG_PERK_SLOTS = "PerkSlots";
    const string SAVE_TAG_PERK_LEVEL_UNLOCK = "PerkUnlockedLevels";

    const int maxSlots = 10;
    const int maxAvailableSlots = 2;

    PerkSlotType[] _perkSlot;

    int[] _perkLevelForcedUnlock;

    public PlayerPerks()
    {
        _perkSlot = new PerkSlotType[maxSlots];
        for (int i = 0; i < _perkSlot.Length; i++)
        {
            if (i < maxAvailableSlots)
            {
                _perkSlot[i] = PerkSlotType.none;
            }
            else
            {
                _perkSlot[i] = PerkSlotType.locked;
            }
        }

        _perkLevelForcedUnlock = new int[maxSlots];
        for (int i = 0; i < _perkLevelForcedUnlock.Length; i++)
        {
            _perkLevelForcedUnlock[i] = -1;
        }
    }

    /// <summary>
    /// Returns the constant open-slot count, not how many slots are currently unlocked.
    /// </summary>
    public int MaxAvaliableSlots { get { return maxAvailableSlots; } }

    public PerkSlotType[] PerkSlot
    {
        // Hands out the live array, so callers change slots in place.
        get { return _perkSlot; }
    }

    public int[] PerkLevelForcedUnlock
    {
        get { return _perkLevelForcedUnlock; }
    }

    public void Save (SaveObject saveObject, SaveDocument document)
    {
        SaveArray saveArray = new SaveArray();

        if (_perkSlot != null)
        {
            foreach (PerkSlotType perk in _perkSlot)
            {
                saveArray.Add((int)perk);
            }
        }

        // Stored even when empty, so the tag always exists after saving.
        saveObject[SAVE_TAG_PERK_SLOTS] = saveArray;

        saveArray = new SaveArray();

        if (_perkLevelForcedUnlock != null)
        {
            foreach (int levelReq in _perkLevelForcedUnlock)
            {
                saveArray.Add(levelReq);
            }
        }

        saveObject[SAVE_TAG_PERK_LEVEL_UNLOCK] = saveArray;
    }

    public void Load (SaveObject saveObject, SaveDocument document)
    {
        if (saveObject == null)
        {
            return;
        }

        SaveArray saveArray = (SaveArray)saveObject[SAVE_TAG_PERK_SLOTS];

        if (saveArray != null)
        {
            // Bounded by both lengths: a 12-entry save fills only 10 slots, while a 4-entry save
            // leaves slots 4 to 9 as constructed.
            for (int i = 0; i < saveArray.Count && i < _perkSlot.Length; i++)
            {
                // Enum values were saved as ints and are cast back.
                _perkSlot[i] = (PerkSlotType)(int)saveArray[i];
            }
        }

        saveArray = (SaveArray)saveObject[SAVE_TAG_PERK_LEVEL_UNLOCK];

        if (saveArray != null)
        {
            for (int i = 0; i < saveArray.Count && i < _perkLevelForcedUnlock.Length; i++)
            {
                _perkLevelForcedUnlock[i] = (int)saveArray[i];
            }
        }
    }
}
