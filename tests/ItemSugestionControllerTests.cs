using System.Collections;
using System.Collections.Generic;
using Xunit;

public class ItemSugestionControllerTests : GameTest {

    private static List<string> Items(ArrayList entries) {
        List<string> ids = new List<string>();
        foreach (StoreData entry in entries) {
            ids.Add(entry.ItemData.Id);
        }
        return ids;
    }

    [Fact]
    public void SuggestsTheNextBetterItemOfEachTypeThatTheStoreShows() {
        StartAtLeagueMenu();

        ArrayList fullStore = new ArrayList();
        ItemSugestionController.GetAllSuggestedItens(ref fullStore, Profile, true);
        // No helmet in the store beats the Bronze Helmet the player wears.
        Assert.Equal(new string[] { "WeaponDrusus", "ArmorChain", "ShieldBronze" }, Items(fullStore));

        // The mini store in combat does not show the Bronze Shield.
        ArrayList miniStore = new ArrayList();
        ItemSugestionController.GetAllSuggestedItens(ref miniStore, Profile, false);
        Assert.Equal(new string[] { "WeaponDrusus", "ArmorChain" }, Items(miniStore));

        // With the Drusus Blade equipped the next better weapon the mini store sells is the Falcata.
        ItemEquippable drusus = (ItemEquippable)Game.ItemDatabase.GetItem("WeaponDrusus");
        Profile.PlayerInventory.Add(drusus, 1);
        Profile.PlayerInventory.Equip(drusus);
        ArrayList weapon = new ArrayList();
        ItemSugestionController.GetSuggestedItemOfType(ref weapon, Profile, ItemEquippable.EquipType.Weapon, true);
        Assert.Equal(new string[] { "WeaponFalcata" }, Items(weapon));

        // A profile that owns nothing yet is offered the weakest item of each type the mini store
        // sells below the store's best, or the best when the mini store sells none.
        ArrayList unowned = new ArrayList();
        ItemSugestionController.GetAllSuggestedItens(ref unowned, new PlayerProfile("unowned", null, null, null, null, null), true);
        Assert.Equal(new string[] { "WeaponDrusus", "ArmorChain", "ShieldBronze", "HelmetLeather" }, Items(unowned));
    }

    [Fact]
    public void SuggestsPotionsAndPacksOfPotionsOnly() {
        StartAtLeagueMenu();

        ArrayList special = new ArrayList();
        ItemSugestionController.GetSpecialSuggestedItemOfType(ref special, Profile, ItemEquippable.EquipType.Armor, false);
        Assert.Equal(new string[] { "ArmorChain", "HealthPotion" }, Items(special));

        ArrayList potions = new ArrayList();
        ItemSugestionController.GetPotionSugestion(ref potions, PlayerPotionSystem.PotionTypes.StaminaBuff, true);
        Assert.Equal(new string[] { "StaminaPotion" }, Items(potions));

        // The Warrior Bundle holds a weapon too, so it is no potion pack.
        ArrayList packs = new ArrayList();
        ItemSugestionController.GetPotionPackSugestion(ref packs, true);
        Assert.Equal(new string[] { "PotionPack" }, Items(packs));
    }
}
