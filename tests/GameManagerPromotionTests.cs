/*
 * Covers the money and promotion side of the game manager: wallet balance changes, the
 * subscription offer, the launch prestitial, the review request and placement requests, and the
 * points request on resume. Tests seed state through WriteSave and PlayerPrefs, relaunch, and read
 * back what the fake services recorded, such as the PlayHavenAndroid and TapjoyAndroid request
 * lists. SavePath is the savegame file the checks load from disk.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameManagerPromotionTests : GameTest {

    private static string SavePath {
        get { return Path.Combine(EngineHost.DataPath, "app_etc", "savegame"); }
    }

    [Fact]
    public void WalletChangesBalanceTheProfileRefreshTheScreensAndSaveNextFrame() {
        GWallet.available = true;
        GWallet.subscriptionAvailable = true;
        StartGame();
        Game.GotoState(GameManager.State.ENEMY_SELECT);
        RunUntilState(GameManager.State.ENEMY_SELECT);
        EnemySelectionController selection = Find<EnemySelectionController>("EnemySelectionController");
        // While nothing changes, idle frames do not rewrite the save file.
        System.DateTime saved = File.GetLastWriteTimeUtc(SavePath);
        Frames(5);
        Assert.Equal(saved, File.GetLastWriteTimeUtc(SavePath));

        // A balance of 25 brings the profile and the open screen to 30 on the next frame, and the
        // save follows a frame later. The later balance of 5 takes 30 to 35, so each balance is
        // added on top.
        GWallet.balance = 25;
        Frames(1);
        Assert.Equal(30, Profile.CurrentHardCurrency);
        Assert.Equal(30, selection.HardCurrency);
        Frames(1);
        Assert.Equal(30, (SaveDocument.Load(SavePath).Root["PlayerProfile"] as SaveObject).GetInt("HardCurrency", 0));

        Game.GotoState(GameManager.State.STORE);
        RunUntilState(GameManager.State.STORE);
        StoreController store = Find<StoreController>("StoreController");
        // Until the monthly plan is held, the store offers GladiatorClub and lists it. Once the
        // plan is held, the offer falls back to CoinPack and the item leaves the list.
        Assert.Equal("GladiatorClub", store.Offer.ItemData.Id);
        Assert.Contains(store.List, delegate(StoreData d) { return d.ItemData.Id == "GladiatorClub"; });
        GWallet.plans.Add("gladiator_club_monthly");
        GWallet.balance = 5;
        Frames(1);
        Assert.Equal("CoinPack", store.Offer.ItemData.Id);
        Assert.DoesNotContain(store.List, delegate(StoreData d) { return d.ItemData.Id == "GladiatorClub"; });
        Assert.Equal(35, store.HardCurrency);
    }

    /// <summary>
    /// A tutorial section that marks the player as past the tutorial, for appending to a save.
    /// </summary>
    private const string ReturningPlayer = "\"Tutorial\": { \"FirstPlay\": false, \"CombatsWon\": 2 }";

    [Fact]
    public void ThePrestitialShowsOnTheFirstMenuOfEverySeventhLaunchToNonSubscribers() {
        GWallet.available = true;
        GWallet.subscriptionAvailable = true;
        // Each launch raises LaunchTime by one. The saved 1 becomes 3 after the two launches in
        // this test, and only the first of them opens the prestitial.
        WriteSave("{ \"PlayerProfile\": { \"LaunchTime\": 1 }, " + ReturningPlayer + " }");
        StartGame();
        Assert.True(PopupManager.Instance.IsOpen);
        Assert.Equal(PopupManager.PopupType.Presitial, PopupManager.Instance.Type);
        Tap("PopupClose");
        Tap("Tournament1");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.False(PopupManager.Instance.IsOpen);

        Relaunch();
        Assert.Equal(3, Profile.LaunchTime);
        Assert.False(PopupManager.Instance.IsOpen);
    }

    [Fact]
    public void AfterATournamentTheReviewIsAskedOncePerVersionThenThePlacementShows() {
        // A finished tournament asks for a review on launch. It stores the version as reviewed and
        // requests no placement.
        WriteSave("{ \"Tournament\": { \"TournamentEnd\": true }, " + ReturningPlayer + " }");
        StartGame();
        Assert.Contains("[Alert] Enjoying the arena? | Please rate the game in the store. | Rate | Later", Output.ToString());
        Assert.Equal("1.0.0", PlayerPrefs.GetString("ReviewedVersion"));
        Assert.Empty(PlayHavenAndroid.Requests);

        // On the next launch the version is already reviewed, so the tournament_end placement is
        // requested instead.
        Relaunch();
        Assert.Equal(new string[] { "tournament_end" }, PlayHavenAndroid.Requests.ToArray());

        // With an older reviewed version but RateGame set to 2, no second alert appears, and the
        // placement is requested again.
        PlayerPrefs.SetString("ReviewedVersion", "0.9.0");
        PlayerPrefs.SetInt("RateGame", 2);
        Relaunch();
        Assert.Single(Regex.Matches(Output.ToString(), Regex.Escape("[Alert] Enjoying the arena?")));
        Assert.Equal(new string[] { "tournament_end", "tournament_end" }, PlayHavenAndroid.Requests.ToArray());
    }

    [Fact]
    public void PlacementsShowAfterTutorialDefeatsAtLaunchAndInTheStore() {
        // The save holds two tutorial defeats and a tournament in progress with its first combat
        // won.
        WriteSave("{ \"PlayerProfile\": { \"TimesDefeatedOnTutorial\": 2 }, \"Tournament\": { \"InProgress\": true, \"WonCombats\": { \"0\": true, \"1\": false } }, " + ReturningPlayer + " }");
        StartGame();
        Assert.Empty(PlayHavenAndroid.Requests);

        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        // The third defeat, with the hit points at 1, triggers the tutorial_defeats placement.
        Profile.PlayerConfig.Stats.Hp = 1f;
        Find<CombatController>("CombatController").PlayerControllerWrapper.Attacked(Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks[0]);
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal(new string[] { "tutorial_defeats" }, PlayHavenAndroid.Requests.ToArray());

        // Owning the store tutorial's item marks the store tutorial done.
        Profile.PlayerInventory.Add(Game.ItemDatabase.GetItem("WeaponDrusus"), 1);
        Game.GotoState(GameManager.State.STORE);
        RunUntilState(GameManager.State.STORE);
        // Saving at once makes the relaunch see the item and the store visit. That launch requests
        // store_open and then game_launch.
        Game.SaveImmediately();
        Relaunch();
        Assert.Equal(new string[] { "tutorial_defeats", "store_open", "game_launch" }, PlayHavenAndroid.Requests.ToArray());
        // Each later store visit requests store_open again.
        Tap("EnemyStore");
        RunUntilState(GameManager.State.STORE);
        Tap("StoreBack");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal(new string[] { "tutorial_defeats", "store_open", "game_launch", "store_open" }, PlayHavenAndroid.Requests.ToArray());
    }

    [Fact]
    public void TapjoyPointsAreAskedOnResumeOnceTapjoyStarted() {
        StartAtLeagueMenu();
        // Starting the game only initialises the points service. Resuming from the background then
        // asks for the points.
        Assert.Equal(new string[] { "init" }, TapjoyAndroid.Requests.ToArray());
        EngineHost.SendToBackground();
        EngineHost.BringToForeground();
        Assert.Equal(new string[] { "init", "getTapPoints" }, TapjoyAndroid.Requests.ToArray());
    }
}
