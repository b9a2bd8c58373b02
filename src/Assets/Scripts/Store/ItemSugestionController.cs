/*
 * Builds lists of store entries to suggest to the player: equipment upgrades per slot, health
 * potions, potion packs and currency packs. Every search starts from the whole store database and
 * appends matching StoreData to a caller-owned ArrayList passed by ref. For equipment, the store
 * entries of one slot that the player's level allows are gathered, the player's highest-scoring
 * owned item of that slot is found, and the lowest-scoring store item that still beats it and
 * reaches the enemy score is picked. GetAllSuggestedItens runs this for four slots, then puts the
 * entries of the item with the largest gain over what is equipped first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PiecemealMobile;
using UnityEngine;

public static class ItemSugestionController
{
	/// <summary>
	/// Projects the store database unchanged; the query is deferred, so it reads the database when
	/// it is enumerated.
	/// </summary>
	static void GetStoreElements(ref IEnumerable<StoreData> queryStore)
	{
		var ListStore = GameManager.Instance.StoreDatabase;
		queryStore = from i in ListStore select i;
	}

	/// <summary>
	/// Returns the highest-scoring candidate; because of &gt;=, a later item with an equal score
	/// replaces an earlier one, so ties go to the last in list order. An empty list gives null.
	/// </summary>
	static ItemEquippable FindBestItemOnStore(ref ArrayList selectedCandidates){
		ItemEquippable itemCandidate = null;

		//SEACH MAX ON STORE
		foreach (StoreData store in selectedCandidates)
		{
			ItemEquippable storeItem = store.ItemData as ItemEquippable;
			if (itemCandidate == null || storeItem.GetScore() >= itemCandidate.GetScore())
			{
				itemCandidate = storeItem;
			}
		}

		return itemCandidate;
	}

	/// <summary>
	/// Returns the owned item with the highest score, settling equal scores through the profile's
	/// equipment priority; null when the player owns nothing in this slot.
	/// </summary>
	static ItemEquippable FindBestItemOwnedByPlayer(ArrayList ownedItens, EquippableItensPriority equippamentPriority){
		ItemEquippable worstItemSelected = null;

		//SEACH MAX ON PLAYER
		foreach (ItemInventory item in ownedItens)
		{
			ItemEquippable inventoryItem = item.ItemData as ItemEquippable;
			if (worstItemSelected == null)
			{
				worstItemSelected = inventoryItem;
			}
			else if (inventoryItem.GetScore() > worstItemSelected.GetScore())
			{
				worstItemSelected = inventoryItem;
			}
			else if(inventoryItem.GetScore() == worstItemSelected.GetScore()){
				worstItemSelected = ItemData.SelectHigherPriorityBetween(inventoryItem, worstItemSelected, equippamentPriority);
			}
		}

		return worstItemSelected;
	}

	static ArrayList ExtractStoreInformation(IEnumerable<StoreData> queryStore, ItemEquippable.EquipType type, PlayerProfile playerProfile, bool fullStore){
		ArrayList selectedCandidates = new ArrayList();
		// Filter by item type and player's level
		foreach (StoreData store in queryStore)
		{
			ItemEquippable item = store.ItemData as ItemEquippable;
			// The implicit bool check skips entries whose ItemData is not an ItemEquippable, since
			// the as-cast then yields null.
			if (item
				&& ItemEquippable.GetEquipType(item) == type
				&& store.RequiredLevel <= playerProfile.CurrentLevel)
			{
				// Filter store items that should appear on this store type
				if (store.VisibleOnMiniStore || (fullStore && store.SugestedItem))
				{
					selectedCandidates.Add(store);
				}
			}
		}

		return selectedCandidates;
	}

	static ArrayList ExtractPlayerInformation(PlayerProfile playerProfile, ItemEquippable.EquipType type){
		var ListItemInventory = from i in playerProfile.PlayerInventory where i.ItemData select i;

		ArrayList ownedItens = new ArrayList();
		// Filter by item type
		foreach (ItemInventory item in ListItemInventory)
		{
			ItemEquippable inventoryItem = item.ItemData as ItemEquippable;
			if (inventoryItem && ItemEquippable.GetEquipType(inventoryItem) == type)
			{
				ownedItens.Add(item);
			}
		}

		return ownedItens;
	}

	/// <summary>
	/// Picks the lowest-scoring candidate whose score is above the best owned item and at least
	/// enemyScore. Example: owned 10, enemy 12, candidates 11, 14 and 20: 11 fails the enemy test,
	/// and 14 wins over 20 as the smaller score.
	/// </summary>
	static ItemEquippable FindRecomendedItem(ArrayList selectedCandidates, ItemEquippable recomendedItem, ItemEquippable worstItemOwned, float enemyScore, bool fullStore){
		ItemEquippable candidate = null;

		//SEARCH IF ANY ITEM IS CHEAPER
		foreach(StoreData element in selectedCandidates)
		{
			ItemEquippable item = element.ItemData as ItemEquippable;

			bool valid = false;

			// An item counts if any of its own store entries suits this store type, not only the
			// entry being iterated.
			for(int i=0; i<item.StoreData.Count(); ++i){
				if (item.StoreData[i].VisibleOnMiniStore || (fullStore && item.StoreData[i].SugestedItem)){
					valid = true;
				}
			}

			if(valid){
				float itemScore = item.GetScore();
				if (itemScore > worstItemOwned.GetScore() && itemScore >= enemyScore) 
				{
					if(candidate == null || itemScore < candidate.GetScore())
					{
						candidate = item;
					}
				}
			}
		}
		return candidate;
	}

	public static void GetSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, float enemyScore, ItemEquippable.EquipType type, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements( ref queryStore);

		//getting the best on the store
		ArrayList selectedCandidates = new ArrayList();
		
		//SELECT CANDIDATES
		selectedCandidates = ExtractStoreInformation(queryStore, type, playerProfile, fullStore);

		ArrayList ownedItens = new ArrayList();

		//SELECT OWNED	
		ownedItens = ExtractPlayerInformation(playerProfile, type);
		
		ItemEquippable worstItemOwned = FindBestItemOwnedByPlayer(ownedItens, playerProfile.EquippamentPriority);

		ItemEquippable recomendedItem = null;		
		ItemEquippable storeItem = null;
		storeItem = FindBestItemOnStore(ref selectedCandidates);
		recomendedItem = storeItem;

		// Nothing is added when the store has no candidate or the player owns nothing in this
		// slot.
		if (storeItem == null || worstItemOwned == null)
			return;

		recomendedItem = FindRecomendedItem(selectedCandidates, recomendedItem, worstItemOwned, enemyScore, fullStore);

		float worstItemOwnedScore = worstItemOwned.GetScore();
		float storeItemScore = storeItem.GetScore();
        
		// Also requires the best store item to beat the owned one and the owned one to fall below
		// the enemy score; every store entry of the chosen item is then passed to AddItemToList.
		if (recomendedItem != null && worstItemOwnedScore < storeItemScore && worstItemOwnedScore < enemyScore) 
		{
			for (int i = 0; i < recomendedItem.StoreData.Count(); i++)
			{
				AddItemToList(ref result, recomendedItem.StoreData[i], fullStore);
			}
		}
    }

	public static void GetSpecialSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
	{
		// Ignores the profile and slot and always suggests health potions.
		GetPotionSugestion(ref result, ItemPotion.PotionType.Health, fullStore);
	}

	static void AddItemToList(ref ArrayList list, StoreData data, bool fullStore){
		// The full store admits only entries flagged SugestedItem and the mini store only
		// VisibleOnMiniStore; an entry already in the list is not added twice.
		if ((fullStore && data.SugestedItem) || (!fullStore && data.VisibleOnMiniStore))
		{
			if (!list.Contains(data)){
				list.Add(data);
			}
		}
	}

    /// <summary>
    /// Sums the scores of what is equipped in the first four EquipType values and divides by four.
    /// </summary>
    static float GetPlayerEquipAvarage(PlayerProfile playerProfile)
    {
        float average = 0;
        float equipTypeCount = 4f;
        for (int i =0; i < 4; ++i )
        {
            average += playerProfile.GetItemEquipped((ItemEquippable.EquipType)i).GetScore();
        }

		return (average/equipTypeCount);
    }

	public static void GetAllSuggestedItens(ref ArrayList result, PlayerProfile playerProfile, float enemyScore, bool fullStore, ThreatLevelData threat = null)
	{
		ArrayList items = new ArrayList();

		// Ratio of the player's equipment score to the enemy score, for example 30 / 40 = 0.75.
		float myPlayerScore = playerProfile.GetEquipmentScore()/enemyScore;

		bool worthSearch = true;
		if (!fullStore && threat != null) {
			int idx = 0;
			// Takes the first threat level whose Limit is at or above the ratio; idx stays 0 if
			// none is. With limits 0.5, 1.0, 1.5 and ratio 1.2, idx is 2, so the mini store skips
			// the equipment search.
			for ( var i = 0 ; i < threat.Level.Count(); i++ ) {
				if (myPlayerScore <= threat.Level[i].Limit ) {
					idx = i;
					break;
				}
			}

			if( idx > 1)
			{
				worthSearch = false;
			}
		}

		if(worthSearch){
			// Weapon
			GetSuggestedItemOfType (ref items, playerProfile, enemyScore, ItemEquippable.EquipType.Weapon, fullStore);
			// Armor
			GetSuggestedItemOfType (ref items, playerProfile, enemyScore, ItemEquippable.EquipType.Armor, fullStore);
			// Shield
			GetSuggestedItemOfType (ref items, playerProfile, enemyScore, ItemEquippable.EquipType.Shield, fullStore);
			// Helmet
			GetSuggestedItemOfType (ref items, playerProfile, enemyScore, ItemEquippable.EquipType.Helmet, fullStore);
        }
        
		ItemEquippable biggerGap = null;
		float gapSize = 0;
		
		for(int i = 0; i < items.Count; ++i)
		{
			StoreData storeData = (StoreData)items[i];
			ItemEquippable thisStoreItem = (ItemEquippable)storeData.ItemData;
			ItemEquippable playerEquipped = playerProfile.GetItemEquipped(ItemData.GetEquipType(storeData.ItemData));
			
			float gap = thisStoreItem.GetScore() - playerEquipped.GetScore();
			// Keeps the item with the largest score gain over what is equipped in its slot; equal
			// gains are settled by equipment priority. Example: weapon gain 5 and armor gain 8
			// make armor the pick.
			if(biggerGap == null || gap > gapSize)
			{
				gapSize = gap;
				biggerGap = thisStoreItem;
			}
			else if(gap == gapSize)
			{
				ItemEquippable highest = ItemData.SelectHigherPriorityBetween(biggerGap, thisStoreItem, playerProfile.EquippamentPriority);
				biggerGap = highest;
			}

        }

		if(biggerGap != null)
		{
			// The biggest-gap item's entries go into result first, then the remaining found
			// entries in search order, both filtered again by level and store type; result is
			// appended to, not cleared.
			foreach (StoreData data in biggerGap.StoreData)
			{
				if(data.RequiredLevel <= playerProfile.CurrentLevel)
				{
					if(data.VisibleOnMiniStore || (fullStore && data.SugestedItem))
					{
						result.Add(data);
					}
				}
			}
			
			foreach  (StoreData data in items)
			{
				if(!biggerGap.StoreData.Contains(data) && data.RequiredLevel <= playerProfile.CurrentLevel)
				{
					if(data.VisibleOnMiniStore || (fullStore && data.SugestedItem))
					{
						result.Add(data);
					}
				}
			}
        }
        items.Clear();
    }

	public static void GetCurrenciesPacks(ref ArrayList result, bool fullStore)
	{
		//GET STORE
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements(ref queryStore);

		foreach (StoreData store in queryStore)
		{
			if (ItemData.GetItemType(store.ItemData) == ItemData.ItemType.Currency)
			{
				AddItemToList(ref result, store, fullStore);
			}
		}
	}

	/// <summary>
	/// Moves the first card whose store item id matches to depth zDistance, keeping x and y, and
	/// returns its previous world position so the caller can restore it; returns the zero vector
	/// when no card matches.
	/// </summary>
	public static Vector3 MoveCardBuyButton(ref ItemCardController[] cardControllerList, string itemId, float zDistance) {
		Vector3 itemOriginalPos = new Vector3(0f,0f,0f);
		for (int i = 0; i < cardControllerList.Length; ++i) {
			if(cardControllerList[i].StoreItemData.ItemData.Id == itemId) {
				itemOriginalPos = cardControllerList[i].transform.position;
				cardControllerList[i].transform.position = new Vector3(cardControllerList[i].transform.position.x, cardControllerList[i].transform.position.y, zDistance);
				break;
			}
		}
		return itemOriginalPos;
	}

	//Get Potion
	public static void GetPotionSugestion(ref ArrayList result, ItemPotion.PotionType type, bool fullStore){
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements( ref queryStore);

		foreach (StoreData store in queryStore)
		{
			ItemConsumablePack consumablePack = 
				store.ItemData as ItemConsumablePack;
			
			ItemPotion potion = null;
			
			// Only consumable packs of potion type yield a potion, and only potions of the
			// requested type add their store entries.
			if (consumablePack && consumablePack.Type == ItemConsumablePack.ConsumableType.Potion)
			{
				potion = consumablePack.ConsumableObject as ItemPotion;
			}
			if (potion && potion.Type == type){
				for(int i = 0; i < consumablePack.StoreData.Count(); ++i){
					AddItemToList(ref result, consumablePack.StoreData[i], fullStore);
				}
			}
		}
	}

	//Get Potion Pack
	public static void GetPotionPackSugestion(ref ArrayList result, bool fullStore){
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements( ref queryStore);

		foreach (StoreData store in queryStore)
		{
			//Detemine if it is a potion
			ItemSet potionPack = store.ItemData as ItemSet;
			if (potionPack)
			{
				bool valid = false;
				// An element that is null or not an ItemPotion sets valid, so only sets made
				// entirely of potions are added.
				for(int i = 0; i < potionPack.Elements.Length; ++i) {
					ItemPotion potion = potionPack.Elements[i] as ItemPotion;
					if (potion == null) {
						valid = true;
						break;
					}
				}
				if (!valid) {
					for(int i = 0; i < potionPack.StoreData.Count(); ++i){
						AddItemToList(ref result, potionPack.StoreData[i], fullStore);
					}
				}
			}
		}
	}
}
