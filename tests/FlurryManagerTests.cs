/*
 * Drives the game through the GameTest helpers and checks what the analytics layer recorded in
 * FlurryAndroid. Logged returns the parameters of the most recent event with a given name, while
 * CountEvents and LastEvent read the same recorded list. Some tests play real screens and combats.
 * Others call hooks on FlurryManager.Instance directly, in the order the store or tutorial flow
 * would make them, because several events depend on an earlier call: a popup opened, a category
 * left, or a step started. Culture changes and PlayerPrefs writes are made inside the test and
 * read back on a relaunch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class FlurryManagerTests : GameTest {

    /// <summary>
    /// Asserting non-null first turns a missing event into a failure that names the event, rather
    /// than a NullReferenceException on the next line.
    /// </summary>
    private static Dictionary<string, string> Logged(string eventName) {
        FlurryAndroid.LoggedEvent e = LastEvent(eventName);
        Assert.True(e != null, eventName + " was not logged");
        return e.Parameters;
    }

    [Fact]
    public void TheCombatsEventsAreCountedAndReportedWithTheRewards() {
        // The save starts the player in the bronze cup with two health potions and FirstPlay
        // cleared. This makes Combat2 tappable, and the potion used later is in stock.
        WriteBronzeCupSave("{ \"Inventory\": { \"HealthPotion\": { \"Amount\": 2 } } }", "{ \"FirstPlay\": false }");
        StartGame();
        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        CombatController combat = Find<CombatController>("CombatController");
        PlayerController player = combat.PlayerControllerWrapper;
        EnemyController enemy = combat.EnemyControllerWrapper;
        // The enemy's first attack is the blow handed to player.Attacked for the block, dodge and
        // hit cases below.
        EnemyAttack attack = Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks[0];

        // The enemy winds up 1.6 s into the fight; a swing begun before it and landing during
        // the wind-up parries the attack.
        Frames(41);
        player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(12);
        // The parried swing lands, leaving the enemy at 85 hit points.
        Assert.Equal(85f, enemy.CurrentHitPoints);
        // With the enemy paused, the scripted Attacked calls that follow are the only blows the
        // player takes, so each counter moves only where the test expects.
        enemy.Paused = true;
        Frames(10);

        // The block is raised around a single attack and dropped again. This gives the one Blocks
        // Successful asserted later.
        player.HandleBlock(true);
        player.Attacked(attack);
        player.HandleBlock(false);
        // The dodge starts just before the attack, giving one Dodges Successful.
        player.HandleDodge(CombatEnums.DodgeDirection.Right, true);
        player.Attacked(attack);
        Frames(30);
        // Thirty frames later this attack is neither blocked nor dodged, so it adds to neither
        // counter.
        player.Attacked(attack);
        Frames(20);
        player.UseHealthPotion();
        Assert.Equal("Health", Logged("Game_Use_Potion")["Type"]);

        // The special attack points are set to 45 so that HandleSpecialAttack goes through.
        player.SpecialAttackPoints = 45f;
        player.HandleSpecialAttack();
        Frames(50);
        player.HandleGesture(Swing(CombatEnums.Direction.Left, 20f));
        // The win's 120 experience reaches level 2, so the stats screen follows.
        RunUntilState(GameManager.State.PLAYER_STATUS);

        Dictionary<string, string> behaviors = Logged("Game_Combat_User_Behaviors");
        Assert.Equal("1", behaviors["Parry Successful"]);
        Assert.Equal("1", behaviors["Blocks Successful"]);
        Assert.Equal("1", behaviors["Dodges Successful"]);
        Assert.Equal("2", behaviors["Attacks"]);
        // The Combat parameter encodes the fight's position as semicolon-separated "key: value"
        // pairs. It ends in Combat: 2 because Combat2 was tapped.
        Assert.Equal("League: 1; Tournament Type: Regular; Tournament: 2; Tier: 1; Combat: 2", behaviors["Combat"]);
        Dictionary<string, string> won = Logged("Game_Combat");
        Assert.Equal("Won", won["Combat Result"]);
        Assert.Equal("120", won["Earned XP"]);
        Assert.Equal("100", won["Earned SC"]);
        // A won fight logs no death event.
        Assert.Equal(0, CountEvents("Game_Combat_Death"));

        Tap("StatsBack");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Tap("Combat1");
        RunUntilState(GameManager.State.COMBAT);
        // The hit points are dropped to 1 so that the single attack below kills the player. The
        // enemy is never touched, which is why Enemy Life % reads 100.
        Profile.PlayerConfig.Stats.Hp = 1f;
        Find<CombatController>("CombatController").PlayerControllerWrapper.Attacked(attack);
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal("Lost", Logged("Game_Combat")["Combat Result"]);
        Assert.Equal("100", Logged("Game_Combat_Death")["Enemy Life %"]);
    }

    /// <summary>
    /// Shorthand for the singleton whose hooks the tests call directly.
    /// </summary>
    private static FlurryManager Analytics {
        get { return FlurryManager.Instance; }
    }

    /// <summary>
    /// The first StoreData of an item is the entry the store passes to the buy hooks.
    /// </summary>
    private static StoreData Entry(string itemId) {
        return Game.ItemDatabase.GetItem(itemId).StoreData[0];
    }

    [Fact]
    public void TheFirstRunIsAnInstallAndEachLaunchASessionWithTheLastExit() {
        // The caller's culture is kept so it can be restored once the test is done.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The first launch writes its install date under en-US formatting.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        StartGame();
        Assert.Equal(1, CountEvents("App_Installed"));
        Dictionary<string, string> init = Logged("App_Init");
        Assert.Equal("1", init["User Session ID"]);
        Assert.Equal("FirstRun", init["Last Exit Condition"]);
        Assert.Equal("Launch", init["Entry"]);
        // Unknown and bundles-1 are what the test host reports for the device model and bundle
        // version.
        Assert.Equal("Unknown", init["Device Model"]);
        Assert.Equal("bundles-1", init["Bundle Version"]);
        Assert.Equal(Environment.MachineName, FlurryAndroid.UserId);
        // Game_State is opened for INTRO, then closed and opened again for COMBAT.
        Assert.Equal("COMBAT", Logged("Game_State")["Game State"]);
        Assert.Equal(2, CountEvents("Game_State"));
        // Exactly one Game_State event was ended, and it carries INTRO. This confirms the first
        // state's event is closed before COMBAT's is opened.
        FlurryAndroid.LoggedEvent ended = Assert.Single(FlurryAndroid.Events.FindAll(delegate(FlurryAndroid.LoggedEvent e) { return e.Name == "Game_State" && e.Ended; }));
        Assert.Equal("INTRO", ended.Parameters["Game State"]);

        // The install date written in one language is read in another.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The finally block puts the culture back even if the relaunch throws, so later tests are
        // not left in de-DE.
        try {
            Relaunch();
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
        // The count stays at 1: the second launch reads the stored date under de-DE without
        // treating the app as newly installed.
        Assert.Equal(1, CountEvents("App_Installed"));
        init = Logged("App_Init");
        // The session ID goes from 1 to 2, and the previous run's exit is recorded as
        // UserEndedApp.
        Assert.Equal("2", init["User Session ID"]);
        Assert.Equal("UserEndedApp", init["Last Exit Condition"]);
    }

    [Fact]
    public void APauseEndsTheSessionUnlessAPurchaseIsOpenAndOnlyALongOneStartsANewSession() {
        StartAtLeagueMenu();
        // This is the baseline against which new sessions are counted.
        int sessions = FlurryAndroid.SessionsStarted;

        // An open purchase popup stretches the continue-session window to 300000 ms. A trip to the
        // purchase screen then does not end the session.
        Analytics.OpenIAPBuyPopup(Entry("CoinPack"), "$0.99");
        Assert.Equal(300000, FlurryAndroid.ContinueSessionMillis);
        // Going to the background with the purchase open logs no App_Session. It stores the IAP
        // exit condition in PlayerPrefs instead.
        EngineHost.SendToBackground();
        Assert.Equal(0, CountEvents("App_Session"));
        Assert.Equal((int)FlurryManager.ExitCondition.IAP, PlayerPrefs.GetInt(FlurryManager.SAVE_TAG_FLURRY_LAST_EXIT_CONDITION));
        EngineHost.BringToForeground();
        // Two frames after the purchase completes, the window is back to 10000 ms.
        Analytics.BuyProcessCompleted(Entry("CoinPack"), BuyHelper.BuyResult.Success, BuyHelper.ScreenID.Store);
        Frames(2);
        Assert.Equal(10000, FlurryAndroid.ContinueSessionMillis);

        // An ordinary pause ends the session. Because a purchase succeeded, it also logs
        // App_Session_Paying_User.
        EngineHost.SendToBackground();
        Assert.Equal("UserEndedApp", Logged("App_Session")["Exit Event"]);
        Assert.Equal(1, CountEvents("App_Session_Paying_User"));
        Assert.False(FlurryAndroid.SessionActive);
        EngineHost.BringToForeground();
        Frames(1);
        // The return comes well inside the 10000 ms window, so no new session is started.
        // Game_State is logged again for the current screen.
        Assert.Equal(sessions, FlurryAndroid.SessionsStarted);
        Assert.Equal("LEAGUE_SELECT", Logged("Game_State")["Game State"]);

        EngineHost.SendToBackground();
        // Eleven seconds is longer than the 10000 ms window, so the return counts as a new session
        // with Entry Resume.
        System.Threading.Thread.Sleep(11000);
        EngineHost.BringToForeground();
        Frames(1);
        Assert.Equal(sessions + 1, FlurryAndroid.SessionsStarted);
        Assert.Equal("Resume", Logged("App_Init")["Entry"]);
        Assert.Equal("2", Logged("App_Init")["User Session ID"]);
    }

    [Fact]
    public void StoreAndPurchaseHooksLogWhatWasBoughtOrNot() {
        StartAtLeagueMenu();
        Game.GotoState(GameManager.State.STORE);
        RunUntilState(GameManager.State.STORE);

        // A category is logged when it is left. Picking Weapons twice logs nothing, and switching
        // to Potions logs the single Weapons event.
        Analytics.StoreChangeCurrentCategoryName("Weapons");
        Analytics.StoreChangeCurrentCategoryName("Weapons");
        Analytics.StoreChangeCurrentCategoryName("Potions");
        Assert.Equal("Weapons", Logged("Store_Category")["Category"]);
        Assert.Equal(1, CountEvents("Store_Category"));

        // Buying WeaponDrusus logs no Store_Item_Acquired, while WeaponFalcata does, under its id
        // with an _HC suffix and a price of 30.
        Analytics.BuyProcessCompleted(Entry("WeaponDrusus"), BuyHelper.BuyResult.Success, BuyHelper.ScreenID.Store);
        Assert.Equal(0, CountEvents("Store_Item_Acquired"));
        Analytics.BuyProcessCompleted(Entry("WeaponFalcata"), BuyHelper.BuyResult.Success, BuyHelper.ScreenID.Store);
        Assert.Equal("WeaponFalcata_HC", Logged("Store_Item_Acquired")["Item"]);
        Assert.Equal("30", Logged("Store_HC_Item_Acquired")["Price"]);

        // The sequence runs failed for soft currency, then suggestion mode, then cancelled. It
        // logs Store_Item_Not_Enough_Money with the final result, the player's 200 soft currency
        // and the 800 price.
        Analytics.BuyFailed(Entry("WeaponSpatha"), BuyHelper.BuyResult.FailedCostSoftCurrency, BuyHelper.ScreenID.Store);
        Analytics.BuyStartSuggestionMode();
        Analytics.BuyProcessCompleted(Entry("WeaponSpatha"), BuyHelper.BuyResult.FailedCancel, BuyHelper.ScreenID.Store);
        Dictionary<string, string> notEnough = Logged("Store_Item_Not_Enough_Money");
        Assert.Equal("FailedCancel", notEnough["Bought IAP"]);
        Assert.Equal("200", notEnough["Player SC"]);
        Assert.Equal("800", notEnough["Price"]);

        // The IAP failure text is the result name followed by the error passed to
        // BuyIapFailedError.
        Analytics.OpenIAPBuyPopup(Entry("CoinPack"), "$0.99");
        Analytics.BuyIapFailedError("RESULT_ERROR");
        Analytics.BuyProcessCompleted(Entry("CoinPack"), BuyHelper.BuyResult.FailedIAP, BuyHelper.ScreenID.Store);
        Assert.Equal("FailedIAP: RESULT_ERROR", Logged("IAP_Failed")["Error"]);
        // IAP_Completed carries the price string given to OpenIAPBuyPopup, the Android product id
        // and the current game state.
        Analytics.OpenIAPBuyPopup(Entry("CoinPack"), "$0.99");
        Analytics.BuyProcessCompleted(Entry("CoinPack"), BuyHelper.BuyResult.Success, BuyHelper.ScreenID.Store);
        Dictionary<string, string> iap = Logged("IAP_Completed");
        Assert.Equal("$0.99", iap["Price IAP"]);
        Assert.Equal("Android ID: coins_pack_1", iap["IAP Item ID"]);
        Assert.Equal("STORE", iap["Game State"]);

        // A suggested buy from the mini store logs the _SC item and a potion-specific event. Life
        // % is 100 because the player is at full health.
        Analytics.BuyProcessCompleted(Entry("HealthPotion"), BuyHelper.BuyResult.SugestedItemSuccess, BuyHelper.ScreenID.MiniStore);
        Assert.Equal("HealthPotion_SC", Logged("Combat_Suggested_Item_Acquired")["Item"]);
        Assert.Equal("100", Logged("Combat_Suggested_Item_Acquired_Potion")["Life % at Combat"]);

        // Leaving the store logs the still-open Potions category and a Store_Session with both
        // bought flags set to YES.
        Game.GotoState(GameManager.State.LEAGUE_SELECT);
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Assert.Equal("Potions", Logged("Store_Category")["Category"]);
        Dictionary<string, string> session = Logged("Store_Session");
        Assert.Equal("YES", session["Bought Something"]);
        Assert.Equal("YES", session["Bought IAP"]);
    }

    [Fact]
    public void TutorialHooksLogTheirStepsAndTheTutorialCompletesOnce() {
        StartGame();
        Analytics.StartTutorialCombat1();
        // The attack window counts the swipes made while it is open; here there is one.
        Analytics.StartTutorialCombat1Step3AttackWindow();
        Swipe(200f, 0f);
        Frames(20);
        Analytics.EndTutorialCombat1Step3AttackWindow();
        // The window is ended twice but logs once.
        Analytics.EndTutorialCombat1Step3AttackWindow();
        Assert.Equal("1", Logged("Tutorial_Combat1_Step3_AttackWindow")["Attacks"]);
        Assert.Equal(1, CountEvents("Tutorial_Combat1_Step3_AttackWindow"));
        Analytics.StartTutorialCombat1Step1();
        Analytics.EndTutorialCombat1Step1();
        // Step1 is logged as an event that is later marked ended.
        Assert.True(FlurryAndroid.Events.Exists(delegate(FlurryAndroid.LoggedEvent e) { return e.Name == "Tutorial_Combat1_Step1" && e.Ended; }));
        Analytics.EndTutorialCombat1Steps();
        Analytics.StartTutorialCombat5();
        Analytics.StartTutorialCombat5Step2();
        Analytics.EndTutorialCombat5Steps();
        Analytics.StartTutorialStore();
        Analytics.EndTutorialStore();
        Assert.Equal(1, CountEvents("Tutorial_Store"));

        // Finishing the tutorial combat logs it as concluded and completes the tutorial.
        Swipe(-200f, 0f);
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal("League: 1; Tournament Type: Regular; Tournament: 1; Tier: 1; Combat: 1", Logged("Tutorial_Combat_Concluded")["Combat"]);
        Assert.Equal(1, CountEvents("Tutorial_Complete"));
        Assert.Equal(1, CountEvents("Tutorial_Combat1_Session"));

        // The tutorial is started again and a second combat is won. Tutorial_Combat_Concluded
        // reaches 2, but Tutorial_Complete stays at 1.
        Analytics.StartTutorialCombat5();
        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        Find<CombatController>("CombatController").PlayerControllerWrapper.SpecialAttackPoints = 45f;
        Find<CombatController>("CombatController").PlayerControllerWrapper.HandleSpecialAttack();
        Frames(50);
        Find<CombatController>("CombatController").PlayerControllerWrapper.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(30);
        Find<CombatController>("CombatController").PlayerControllerWrapper.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        RunUntil(delegate { return Game.CurrentState != GameManager.State.COMBAT; });
        Assert.Equal(2, CountEvents("Tutorial_Combat_Concluded"));
        Assert.Equal(1, CountEvents("Tutorial_Complete"));
    }

    [Fact]
    public void TheOtherHooksLogTheirEvents() {
        StartAtLeagueMenu();
        // Each hook is checked through one parameter fed by a known argument. For example,
        // GameSkillPoint's sixth argument, 6, lands in Block Equipment Bonus.
        Analytics.PlayerLevelUp(3, 1, 1, 1);
        Assert.Equal("3", Logged("Game_LevelUp_SkillPoints")["Total Skill Points"]);
        Analytics.GameLevelUp(100, 2, 1);
        Assert.Equal("100", Logged("Game_LevelUp")["Earned SC"]);
        Analytics.GameSkillPoint(1, 2, 3, 4, 5, 6);
        Assert.Equal("6", Logged("Game_SkillPoint")["Block Equipment Bonus"]);
        Analytics.SocialFriends(40, 3);
        Assert.Equal("3", Logged("Social_Friends")["Friends Playing the Game"]);
        Analytics.PlayHavenMoreGames("Click", "League");
        Assert.Equal("Click", Logged("PlayHaven_MoreGames")["Action"]);
        Analytics.StoreOfferBannerClick("Store", "GladiatorClub");
        Assert.Equal("GladiatorClub", Logged("Store_OfferBanner")["Item"]);
        Analytics.GiftAvailable("Bronze Helmet");
        Analytics.GiftRedeemed("Bronze Helmet");
        Analytics.GiftStoreCategoryEvent(true);
        Assert.Equal("Bronze Helmet", Logged("Gift_Redeemed")["Item"]);
        Assert.Equal("YES", Logged("Gift_StoreCategory")["Gifts Active"]);
        // GiftAvailable was called once, and the redeem and store-category calls after it add no
        // Gift_Available events.
        Assert.Equal(1, CountEvents("Gift_Available"));
    }
}
