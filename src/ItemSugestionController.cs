/*
 * Builds lists of store entries to suggest to the player, always adding them to a caller-supplied
 * ArrayList. For an equipment type it gathers the store candidates and owned items of that type
 * and finds the highest score of each. When the store beats the player's best, it offers the
 * weakest mini-store candidate that still outscores what the player owns, or else the store's
 * best. Potion and potion-pack suggestions scan the same store query for matching items. Each
 * addition passes through AddItemToList, which filters by visibility for the full or mini store
 * and skips duplicates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class ItemSugestionController
{
	
	private static void GetStoreElements(ref IEnumerable<StoreData> queryStore, bool fullStore)
	{
		
		
		if(fullStore)
		{
			
			queryStore 
			    = from i in GameManager.Instance.StoreDatabase
			      select i;
			
		}
		else 
		{
			queryStore 
			    = from i in GameManager.Instance.StoreDatabase
			      select i;			
		}
	}
	
	private static ItemEquippable FindBestItemOnStore(ref ArrayList selectedCandidates)
	{
		ItemEquippable bestItem = null;
		
		foreach(StoreData item in selectedCandidates)
		{
			ItemEquippable candidateItem = item.ItemData as ItemEquippable;
			
			// Uses >= so that on equal scores the later entry wins; for example, scores 8, 12, 12
			// end on the second 12.
			if(bestItem == null || candidateItem.GetScore() >= bestItem.GetScore())
			{
				
				bestItem = candidateItem;
			}
		}
		
		return bestItem;
	}
	
	
	private static ItemEquippable FindBestItemOwnedByPlayer(ArrayList ownedItens)
	{
		ItemEquippable bestItem = null;
		
		foreach(ItemInventory item in ownedItens)
		{
			ItemEquippable candidateItem = item.ItemData as ItemEquippable;
			
			if(bestItem == null || candidateItem.GetScore() >= bestItem.GetScore())
			{
				
				bestItem = candidateItem;
			}
		}
		
		return bestItem;
	}
	
	
	private static ArrayList ExtractStoreInformation(IEnumerable<StoreData> queryStore, ItemEquippable.EquipType type)
	{
		ArrayList selectedCandidates = new ArrayList();
		foreach(StoreData item in queryStore)
		{
			ItemEquippable eItem = item.ItemData as ItemEquippable;
		
			if(eItem && ItemEquippable.GetEquipType(eItem) == type)
			{
				selectedCandidates.Add(item);	
			}
		}
		
		return selectedCandidates;
	}
	
	
	private static ArrayList ExtractPlayerInformation(PlayerProfile playerProfile, ItemEquippable.EquipType type)
	{
		// Drops inventory entries whose ItemData converts to false, such as null ones.
		IEnumerable<ItemInventory> query 
		    = playerProfile.PlayerInventory.Where(i=>i.ItemData);
		
		ArrayList ownedItens = new ArrayList();
		
		foreach(ItemInventory item in query)
		{
			ItemEquippable eItem = item.ItemData as ItemEquippable;
		
			if(eItem && ItemEquippable.GetEquipType(eItem) == type)
			{
				ownedItens.Add(item);	
			}
		}
		
		return ownedItens;
	}
	
	
		
	private static ItemEquippable FindRecomendedItem(ArrayList selectedCandidates, ItemEquippable recomendedItem, ItemEquippable bestItemOwned)
	{
		
		foreach(StoreData item in selectedCandidates)
		{
			ItemEquippable candidateItem = item.ItemData as ItemEquippable;
			
			bool check = false;
			// A candidate qualifies if any of its store entries is visible on the mini store,
			// whatever fullStore is.
			for(int i=0;i<candidateItem.StoreData.Count();i++)
			{
				if(candidateItem.StoreData[i].VisibleOnMiniStore)
				{
					check = true;
				}
			}
			
			if(check)
			{
				float candidateScore = candidateItem.GetScore();
				// The upper bound is the current recommendation, so the loop ends on the
				// lowest-scoring qualifying candidate that beats the best owned item. Example:
				// owned 10, store 5, 12, 20, 30 with best 30. The 5 fails, 12 replaces 30, and 20
				// and 30 are not below 12, so the result is 12.
				if((bestItemOwned == null || candidateScore > bestItemOwned.GetScore()) && candidateScore < recomendedItem.GetScore())
				{	
					recomendedItem = candidateItem;
				}
			}
		}
		
		return recomendedItem;
	}
	
	public static void GetSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		
		GetStoreElements(ref queryStore, fullStore);
		
		ArrayList selectedCandidates = ExtractStoreInformation(queryStore, type);
		
		ArrayList ownedItens = ExtractPlayerInformation(playerProfile, type);
		
		ItemEquippable bestItemOwned = FindBestItemOwnedByPlayer(ownedItens);
		
		ItemEquippable bestItem = FindBestItemOnStore(ref selectedCandidates);
		
		ItemEquippable recomendedItem = FindRecomendedItem(selectedCandidates, bestItem, bestItemOwned);
		
		
		// With nothing owned, float.MinValue makes any store item count as an upgrade.
		float playerItem = bestItemOwned != null ? bestItemOwned.GetScore() : float.MinValue;
		float bestItemInStore = bestItem.GetScore();
		
		// Nothing is added when the player's best already matches or beats the store's best.
		if(playerItem < bestItemInStore)
		{
			for(int i=0;i<recomendedItem.StoreData.Count();i++)
			{
				// Every store entry of the recommended item is offered, each still filtered by
				// AddItemToList.
				AddItemToList(ref result, recomendedItem.StoreData[i], fullStore);
			}
		}
	}
	
	public static void GetSpecialSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
	{
		GetSuggestedItemOfType(ref result, playerProfile, type, fullStore);
		
		// Health potion suggestions go into the same list, where entries already present are
		// skipped.
		GetPotionSugestion(ref result, PlayerPotionSystem.PotionTypes.Health, fullStore);
	}
	
	private static void AddItemToList(ref ArrayList list, StoreData data, bool fullStore)
	{
		// The full store checks VisibleOnStore and the mini store checks VisibleOnMiniStore.
		// Contains compares with Equals, so an entry already in the list is not added twice.
		if((fullStore && data.VisibleOnStore) || (!fullStore && data.VisibleOnMiniStore))
		{
			if(!list.Contains(data))
			{
				list.Add(data);
			}	
		}
	}
	
	public static void GetAllSuggestedItens(ref ArrayList result, PlayerProfile playerProfile, bool fullStore)
	{
		ArrayList suggestion = new ArrayList();
		GetSuggestedItemOfType(ref suggestion, playerProfile, ItemEquippable.EquipType.Weapon, fullStore);
		GetSuggestedItemOfType(ref suggestion, playerProfile,ItemEquippable.EquipType.Armor, fullStore);
		GetSuggestedItemOfType(ref suggestion, playerProfile,ItemEquippable.EquipType.Shield, fullStore);
		GetSuggestedItemOfType(ref suggestion, playerProfile, ItemEquippable.EquipType.Helmet, fullStore);
		
		// The four types are gathered in a local list first, in the order weapon, armor, shield,
		// helmet. They are then appended to result without checking against what result already
		// holds.
		foreach(StoreData item in suggestion)
		{
			result.Add(item);		
		}
		
		suggestion.Clear();
	}
	
	
	public static void GetPotionSugestion(ref ArrayList result, PlayerPotionSystem.PotionTypes type, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		
		GetStoreElements(ref queryStore, fullStore);
		
		foreach(StoreData item in queryStore)
		{
			ItemPotion iItem = item.ItemData as ItemPotion;
			
			if(iItem && iItem.Type == type)
			{
				for(int i=0;i<iItem.StoreData.Count();i++)
				{
					AddItemToList(ref result, iItem.StoreData[i],fullStore);
				}
			}
		}
		
	}

	public static void GetPotionPackSugestion(ref ArrayList result, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		
		GetStoreElements(ref queryStore, fullStore);
		
		foreach(StoreData item in queryStore)
		{
			ItemSet iItem = item.ItemData as ItemSet;
			
			if(iItem)
			{	
				bool check = false;
				for(int i=0;i<iItem.Elements.Length;i++)
				{
					ItemPotion potion = iItem.Elements[i] as ItemPotion;	
					// Any element that is not a potion, including a null one, disqualifies the
					// set; a set with no elements qualifies.
					if(potion == null)
					{
						check = true;
						break;
					}
				}
				
				if(!check)
				{
					for(int i=0;i<iItem.StoreData.Count();i++)
					{
						AddItemToList(ref result, iItem.StoreData[i],fullStore);
					}					
				}
			}
		}
		
	}	
}
