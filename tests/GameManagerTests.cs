/*
 * Checks the game manager's core flow: a new game, resuming an earlier one, the save and load
 * round trip, restoring an earlier purchase, moving between screens with their music and sounds,
 * the back key, and restarts after a long pause or a restart push. Each test starts a fresh game
 * through the GameTest helpers and drives it by taps, key presses, state changes and relaunches.
 * Assertions read the profile, the scene objects and the save file on disk.
 */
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
        // A new game passes through RESUME_TOURNAMENT_CHECK and, with no tournament under way,
        // lands straight in the first tutorial combat.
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
        // Marks the tutorial combat as won, so there is a tournament in progress to resume.
        Find<TutorialManager>("TutorialManager").CombatEnd(true, false);
        // As a won fight leaves them.
        Profile.PlayerConfig.Stats.Hp = 50f;
        Profile.PlayerConfig.Stats.StartingHp = 50f;
        Game.SaveImmediately();

        Relaunch();
        Assert.Equal(GameManager.State.ENEMY_SELECT, Game.CurrentState);
        Assert.Equal(50f, Profile.PlayerConfig.Stats.Hp);

        // With the tournament reset, the relaunch opens the league menu and heals the player back
        // to 110.
        Find<LeagueManager>("LeagueManager").ResetCurrentTournament();
        Game.SaveImmediately();
        Relaunch();
        Assert.Equal(GameManager.State.LEAGUE_SELECT, Game.CurrentState);
        Assert.Equal(110f, Profile.PlayerConfig.Stats.Hp);

        // Quitting a combat rolls back to the hit points it started with.
        Tap("Tournament1");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Tap("Combat1");
        RunUntilState(GameManager.State.COMBAT);
        Tap("PauseButton");
        Tap("QuitCombat");
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Assert.Equal(110f, Profile.PlayerConfig.Stats.Hp);
    }

    [Fact]
    public void SaveThenLoadGivesBackProfileProgressTutorialAndAchievements() {
        StartGame();
        LeagueManager league = Find<LeagueManager>("LeagueManager");
        TutorialManager tutorial = Find<TutorialManager>("TutorialManager");
        AchievementsManager achievements = Find<AchievementsManager>("AchievementsManager");
        // 200 plus 55 gives the 255 that the load must restore. The changes made after the save
        // are discarded by Load.
        Profile.AddSoftCurrency(55);
        Profile.PlayerConfig.Stats.Hp = 70f;
        Profile.GetItemPotion("HealthPotion").Amount = 9;
        // One combat victory leaves progression at won and not yet fought, with the current combat
        // index at 1.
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

        // An unknown product id changes nothing and shows no alert.
        Game.HandleAsyncIAP("unknown_product");
        Assert.Equal(200, Profile.CurrentSoftCurrency);
        Assert.DoesNotContain("Purchased", Output.ToString());

        // The currency pack adds 1000 soft currency (200 to 1200) and 15 hard currency, shows the
        // restore alert and saves right away.
        Game.HandleAsyncIAP("coins_pack_1");
        Assert.Equal(1200, Profile.CurrentSoftCurrency);
        Assert.Equal(15, Profile.CurrentHardCurrency);
        Assert.Contains("[Alert] Purchased | Your previous purchase has been restored. | OK", Output.ToString());
        Assert.Equal(1200, (SaveDocument.Load(Path.Combine(EngineHost.DataPath, "app_etc", "savegame")).Root["PlayerProfile"] as SaveObject).GetInt("SoftCurrency", 0));
    }

    private static string Music {
        get { return SoundManager.Instance.CurrentBGM; }
    }

    private static string LastSound {
        get { return SoundManager.Instance.LastSoundEffect.name; }
    }

    [Fact]
    public void MovesBetweenTheScreensWiringEachWithItsMusicAndSound() {
        StartAtLeagueMenu();
        Assert.Equal("league_menu", Music);
        Assert.Equal("whoosh_league", LastSound);

        Tap("Tournament2");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.NotNull(GameObject.Find("arenaColosseum"));
        Assert.Null(GameObject.Find("LeagueMenu"));
        Assert.Equal("enemy_select", Music);
        Assert.Equal("whoosh_enemy", LastSound);
        Assert.NotNull(GameObject.Find("Combat2"));
        Assert.Null(GameObject.Find("Combat3"));
        // The enemy screen shows the profile's 200 soft currency.
        Assert.Equal(200, Find<EnemySelectionController>("EnemySelectionController").SoftCurrency);

        // The suggested item opens the store focused on WeaponDrusus.
        Tap("EnemySuggestedItem");
        RunUntilState(GameManager.State.STORE);
        StoreController store = Find<StoreController>("StoreController");
        Assert.Equal("WeaponDrusus", store.Focused.ItemData.Id);
        Assert.Equal("coins_store", LastSound);

        Tap("StoreBack");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Tap("EnemyStore");
        RunUntilState(GameManager.State.STORE);
        store = Find<StoreController>("StoreController");
        // The store button on the enemy screen opens the Potions category, listing the three
        // potions in this order.
        Assert.Equal("Potions", store.Category);
        Assert.Equal(new string[] { "HealthPotion", "AttackPotion", "StaminaPotion" }, store.List.ConvertAll(delegate(StoreData d) { return d.ItemData.Id; }).ToArray());

        Tap("StoreStats");
        RunUntilState(GameManager.State.PLAYER_STATUS);
        Assert.Equal(110f, Find<StatsController>("StatsController").BaseHp);
        Tap("StatsBack");
        RunUntilState(GameManager.State.ENEMY_SELECT);

        Tap("Combat1");
        RunUntilState(GameManager.State.COMBAT);
        LoadingTip tip = Find<SceneManager>("SceneManager")._loadingScreen.GetComponent<LoadingTip>();
        // The loading tip is any one of four titles, so the test accepts each of them and only
        // requires that the text is not empty.
        Assert.Contains(tip.Title, new string[] { "Swipe straight", "Dodge away", "Mind your stamina", "Strike first" });
        Assert.NotEqual(string.Empty, tip.Text);
        Assert.Equal("gong_combat", LastSound);

        Find<CombatController>("CombatController").Quit();
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Assert.NotNull(GameObject.Find("LeagueMenu"));
        Assert.Equal("league_menu", Music);
    }

    [Fact]
    public void TheBackKeyGoesBackOnEveryScreenAndAsksBeforeQuitting() {
        StartAtLeagueMenu();
        PopupManager popups = PopupManager.Instance;

        // Escape toggles the quit popup. Closing it, or answering No, clears its handlers and
        // leaves the engine running.
        PressKey("escape");
        Assert.True(popups.IsOpen);
        Assert.Equal("Quit", popups.Title);
        PressKey("escape");
        Assert.False(popups.IsOpen);
        Assert.Null(popups.EventPopupConfirmed);
        // Joystick button 3 opens the same popup that PopupNo then closes.
        PressKey("joystick button 3");
        Tap("PopupNo");
        Assert.False(popups.IsOpen);
        Assert.Null(popups.EventPopupNotConfirmed);
        Assert.True(EngineHost.Running);

        Tap("Tournament1");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Tap("EnemyOptions");
        Assert.NotNull(GameObject.Find("Options"));
        // On the enemy screen, escape closes the options first, and a second escape opens no
        // popup.
        PressKey("escape");
        Assert.Null(GameObject.Find("Options"));
        PressKey("escape");
        Assert.False(popups.IsOpen);

        Game.GotoState(GameManager.State.STORE);
        RunUntilState(GameManager.State.STORE);
        // In the store and on the stats screen, escape goes back to the enemy screen.
        PressKey("escape");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Game.GotoState(GameManager.State.PLAYER_STATUS);
        RunUntilState(GameManager.State.PLAYER_STATUS);
        PressKey("escape");
        RunUntilState(GameManager.State.ENEMY_SELECT);

        // After two tutorial wins, escape on the enemy screen asks to quit, and Yes stops the
        // engine.
        Find<TutorialManager>("TutorialManager").CombatEnd(true, false);
        Find<TutorialManager>("TutorialManager").CombatEnd(true, false);
        PressKey("escape");
        Assert.True(popups.IsOpen);
        Tap("PopupYes");
        Assert.False(EngineHost.Running);
    }

    [Fact]
    public void ALongStayInTheBackgroundOrARestartPushRestartsOutsideCombat() {
        StartGame();
        // The threshold is lowered to 0.2 s so that the 300 ms sleeps below count as long pauses.
        Game._pauseRestartMinimumTime = 0.2f;
        GameManager first = Game;

        // A long pause during combat keeps the same GameManager.
        EngineHost.SendToBackground();
        System.Threading.Thread.Sleep(300);
        EngineHost.BringToForeground();
        Frames(2);
        Assert.Same(first, Game);

        Find<TutorialManager>("TutorialManager").CombatEnd(true, false);
        Find<CombatController>("CombatController").Quit();
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        // Outside combat, a brief pause also keeps it.
        EngineHost.SendToBackground();
        EngineHost.BringToForeground();
        Frames(2);
        Assert.Same(first, Game);

        // A long pause outside combat replaces the GameManager and returns to the league menu.
        EngineHost.SendToBackground();
        System.Threading.Thread.Sleep(300);
        EngineHost.BringToForeground();
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Assert.NotSame(first, Game);

        GameManager second = Game;
        // A push carrying only aps does not restart the game. Adding restart = true does.
        Hashtable push = new Hashtable();
        push["aps"] = new Hashtable();
        EtceteraManager.Deliver(push);
        Frames(2);
        Assert.Same(second, Game);
        push["restart"] = true;
        EtceteraManager.Deliver(push);
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Assert.NotSame(second, Game);
    }
}
