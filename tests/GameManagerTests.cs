using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class GameManagerTests : GameTest {

    [Fact]
    public void NewGameSavesAndGoesStraightIntoTheTutorialCombat() {
        StartGame();

        LeagueManager league = Find<LeagueManager>("LeagueManager");
        Assert.Equal(GameManager.State.COMBAT, Game.CurrentState);
        Assert.Equal(GameManager.State.RESUME_TOURNAMENT_CHECK, Game.PreviousState);
        Assert.True(league.IsInTutorial && league.CurrentTierIndex == 0 && league.CurrentCombatIndex == 0);
        Assert.NotNull(GameObject.Find("CombatController"));
        Assert.NotNull(GameObject.Find("arenaTraining"));
        Assert.Equal(110f, Profile.PlayerConfig.Stats.Hp);
        Assert.Equal(200, Profile.CurrentSoftCurrency);
        Assert.True(File.Exists(Path.Combine(EngineHost.DataPath, "app_etc", "savegame")));
    }

    [Fact]
    public void ResumingGoesToEnemySelectionMidTournamentElseToTheLeagueMenuHealed() {
        StartGame();
        Find<TutorialManager>("TutorialManager").CombatEnd(true, false);
        Profile.PlayerConfig.Stats.Hp = 50f;
        Game.SaveImmediately();

        Relaunch();
        Assert.Equal(GameManager.State.ENEMY_SELECT, Game.CurrentState);
        Assert.Equal(50f, Profile.PlayerConfig.Stats.Hp);

        Find<LeagueManager>("LeagueManager").ResetCurrentTournament();
        Game.SaveImmediately();
        Relaunch();
        Assert.Equal(GameManager.State.LEAGUE_SELECT, Game.CurrentState);
        Assert.Equal(110f, Profile.PlayerConfig.Stats.Hp);
    }

    [Fact]
    public void SaveThenLoadGivesBackProfileProgressTutorialAndAchievements() {
        StartGame();
        LeagueManager league = Find<LeagueManager>("LeagueManager");
        TutorialManager tutorial = Find<TutorialManager>("TutorialManager");
        AchievementsManager achievements = Find<AchievementsManager>("AchievementsManager");
        Profile.AddSoftCurrency(55);
        Profile.PlayerConfig.Stats.Hp = 70f;
        Profile.GetItemPotion("HealthPotion").Amount = 9;
        league.CombatVictory(true);
        tutorial.CombatEnd(true, true);
        achievements.Unlocked.Add("FirstBlood");
        Assert.True(Game.SaveImmediately());

        Profile.AddSoftCurrency(1000);
        Profile.PlayerConfig.Stats.Hp = 1f;
        Profile.GetItemPotion("HealthPotion").Amount = 0;
        league.ResetCurrentTournament();
        achievements.Unlocked.Clear();
        Assert.True(Game.Load());

        Assert.Equal(255, Profile.CurrentSoftCurrency);
        Assert.Equal(70f, Profile.PlayerConfig.Stats.Hp);
        Assert.Equal(9, Profile.GetItemPotion("HealthPotion").Amount);
        Assert.Equal("WeaponGladius", Profile.GetItemEquipped(ItemEquippable.EquipType.Weapon).Id);
        Assert.True(league.IsUnfinishedTournament());
        Assert.Equal(new bool[] { true, false }, league.GetTournamentProgression());
        Assert.Equal(1, league.CurrentCombatIndex);
        Assert.False(tutorial.FirstPlay);
        Assert.Equal(new string[] { "FirstBlood" }, achievements.Unlocked.ToArray());
    }

    [Fact]
    public void AnEarlierPurchaseOfACurrencyPackIsRestored() {
        StartGame();

        Game.HandleAsyncIAP("unknown_product");
        Assert.Equal(200, Profile.CurrentSoftCurrency);
        Assert.DoesNotContain("Purchased", Output.ToString());

        Game.HandleAsyncIAP("coins_pack_1");
        Assert.Equal(1200, Profile.CurrentSoftCurrency);
        Assert.Equal(15, Profile.CurrentHardCurrency);
        Assert.Contains("[Alert] Purchased | Your previous purchase has been restored. | OK", Output.ToString());
        Assert.Equal(1200, (SaveDocument.Load(Path.Combine(EngineHost.DataPath, "app_etc", "savegame")).Root["PlayerProfile"] as SaveObject).GetInt("SoftCurrency", 0));
    }
}
