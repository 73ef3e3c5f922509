/*
 * Plays real combats through the GameTest input helpers and checks what follows from their
 * outcome: rewards, hit points carried or rolled back, saved sections, background music, and the
 * slide-out controller's input path. SavedSection parses the savegame file from disk, so its
 * assertions check what was actually written rather than in-memory state. Player looks up the
 * CombatController on every access, so it always refers to whichever combat is currently loaded.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GameManagerCombatTests : GameTest {

    /// <summary>
    /// The as cast yields null if the tag's value is not a SaveObject.
    /// </summary>
    private static SaveObject SavedSection(string tag) {
        return SaveDocument.Load(Path.Combine(EngineHost.DataPath, "app_etc", "savegame")).Root[tag] as SaveObject;
    }

    private static PlayerController Player {
        get { return Find<CombatController>("CombatController").PlayerControllerWrapper; }
    }

    [Fact]
    public void TheFirstPlaysTutorialCombatFoughtBySwipesEndsOnEnemySelectionSaved() {
        StartGame();
        Assert.Equal(GameManager.State.COMBAT, Game.CurrentState);

        // A right swipe, then a left swipe 20 frames later, ends the tutorial fight.
        Swipe(200f, 0f);
        Frames(20);
        Swipe(-200f, 0f);
        RunUntilState(GameManager.State.ENEMY_SELECT);

        // Two critical swings of 22.5 kill the 30 hit point dummy before it strikes.
        Assert.False(Find<TutorialManager>("TutorialManager").FirstPlay);
        // Starting from the new game's 200 soft currency, the win adds 50.
        Assert.Equal(250, Profile.CurrentSoftCurrency);
        Assert.Equal(80, Profile.Experience);
        Assert.False(SavedSection("Tutorial").GetBool("FirstPlay", true));
        // WonCombats marks the first combat, keyed "0", as won. The enemy screen then drops
        // Combat1 and offers Combat2.
        Assert.True((SavedSection("Tournament")["WonCombats"] as SaveObject).GetBool("0", false));
        Assert.Null(GameObject.Find("Combat1"));
        Assert.NotNull(GameObject.Find("Combat2"));
    }

    [Fact]
    public void WinningKeepsTheHitPointsLeftLosingRollsThemBackAndQuittingDropsTheTournament() {
        StartGame();
        Assert.Equal("arena_training", SoundManager.Instance.CurrentBGM);
        EnemyAttack dummyAttack = Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks[0];
        // The dummy's attack lands before the special attack ends the fight. The player leaves it
        // with 105 of the 110 starting hit points, and that value is kept as StartingHp.
        Player.Attacked(dummyAttack);
        Frames(20);
        Player.SpecialAttackPoints = 45f;
        Player.HandleSpecialAttack();
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal(105f, Profile.PlayerConfig.Stats.StartingHp);
        Assert.Equal(60, Profile.Experience);
        Assert.Equal(105f, SavedSection("PlayerProfile").GetFloat("StartingHp", 0f));
        Assert.Equal(250, SavedSection("PlayerProfile").GetInt("SoftCurrency", 0));

        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        Assert.Equal("fight_steady", SoundManager.Instance.CurrentBGM);
        // With 3 hit points, one attack kills the player. The hit points then roll back to the
        // fight's starting 105, not the new game's 110, and the tutorial defeat count is saved.
        Profile.PlayerConfig.Stats.Hp = 3f;
        Player.Attacked(Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks[0]);
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal(105f, Profile.PlayerConfig.Stats.Hp);
        Assert.Equal(1, Profile.TimesDefeatedOnTutorial);
        Assert.Equal(1, SavedSection("PlayerProfile").GetInt("TimesDefeatedOnTutorial", 0));

        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        Tap("PauseButton");
        // Paused in the tutorial, no cursor shows.
        Assert.False(Find<CombatController>("CombatController")._cursorbutton.GetComponent<MeshRenderer>().enabled);
        // Quitting from the pause menu drops the tournament both in memory and in the save.
        Tap("QuitCombat");
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Assert.False(Find<LeagueManager>("LeagueManager").IsUnfinishedTournament());
        Assert.False(SavedSection("Tournament").GetBool("InProgress", true));
    }

    [Fact]
    public void TheCombatMusicIsTheEnemysElseTheArenasElseTheDefault() {
        // The save places the player past the tutorial in the bronze cup, with an empty inventory.
        WriteBronzeCupSave("{}", "{ \"FirstPlay\": false }");
        StartGame();
        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        // Combat2 here plays combat_default. The boss fight reached through Tournament2 plays
        // boss_murmillo.
        Assert.Equal("combat_default", SoundManager.Instance.CurrentBGM);

        Tap("PauseButton");
        Tap("QuitCombat");
        RunUntilState(GameManager.State.LEAGUE_SELECT);
        Tap("Tournament2");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Tap("Combat1");
        RunUntilState(GameManager.State.COMBAT);
        Assert.Equal("boss_murmillo", SoundManager.Instance.CurrentBGM);
    }

    [Fact]
    public void AnXperiaPlaysSlideOutControllerFightsWhileItIsOpen() {
        // The device reports a slide-out controller, and it is open.
        AndroidDevice.BecomeXperiaPlay(true);
        WriteBronzeCupSave("{ \"Inventory\": { \"WeaponDrusus\": { \"Amount\": 1 } } }", "{ \"FirstPlay\": false, \"CombatsWon\": 2 }");
        StartGame();
        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        CombatController combat = Find<CombatController>("CombatController");
        // The enemy is paused so that its attacks do not replace the animation clips checked
        // below.
        combat.EnemyControllerWrapper.Paused = true;
        Assert.True(UIManager.phoneControllerEnabled);
        Assert.True(combat.DodgeLeftIndicator.GetComponent<MeshRenderer>().enabled);

        // Button 1 dodges left, button 3 dodges right, holding button 0 blocks and releasing it
        // returns to idle, and button 2 fires the special attack. Each dodge gets 30 frames to
        // finish.
        PressKey("joystick button 1");
        Assert.Equal("dodge_Left", Player.AnimationUtil.CurrentClip);
        Frames(30);
        PressKey("joystick button 3");
        Assert.Equal("dodge_Right", Player.AnimationUtil.CurrentClip);
        Frames(30);
        EngineHost.HoldKey("joystick button 0");
        Frames(1);
        Assert.Equal("block", Player.AnimationUtil.CurrentClip);
        EngineHost.ReleaseKey("joystick button 0");
        Frames(1);
        Assert.Equal("idle", Player.AnimationUtil.CurrentClip);
        Player.SpecialAttackPoints = 10f;
        PressKey("joystick button 2");
        Assert.Equal("special_1", Player.AnimationUtil.CurrentClip);
        Frames(50);
        // The pause key opens the potion menu without showing the cursor. Return pauses with the
        // cursor shown, return again resumes and hides it, menu pauses, and escape resumes.
        PressKey("pause");
        Assert.True(Find<GuiController>("Gui").PotionMenuOpen);
        MeshRenderer cursor = combat._cursorbutton.GetComponent<MeshRenderer>();
        Assert.False(cursor.enabled);
        PressKey("return");
        Assert.False(combat.IsNotPaused());
        // Paused after the tutorial, the cursor shows.
        Assert.True(cursor.enabled);
        PressKey("return");
        Assert.True(combat.IsNotPaused());
        Assert.False(cursor.enabled);
        PressKey("menu");
        Assert.False(combat.IsNotPaused());
        PressKey("escape");
        Assert.True(combat.IsNotPaused());

        // The indicators show only what the player and the buttons allow.
        Player.CanHandleDodge = false;
        Player.EventEnableSpecialAttack(false);
        Frames(1);
        Assert.False(combat.DodgeLeftIndicator.GetComponent<MeshRenderer>().enabled);
        Assert.False(combat.SpecialIndicator.GetComponent<MeshRenderer>().enabled);
        Assert.True(combat.BlockButtonIndicator.GetComponent<MeshRenderer>().enabled);
        Player.CanHandleDodge = true;

        // A navigationHidden value of 2 closes the controller. After 31 frames the phone
        // controller is off, its indicators are hidden and button 1 no longer dodges.
        AndroidDevice.navigationHidden = 2;
        Frames(31);
        Assert.False(UIManager.phoneControllerEnabled);
        Assert.False(combat.PotionIndicator.GetComponent<MeshRenderer>().enabled);
        PressKey("joystick button 1");
        Assert.Equal("idle", Player.AnimationUtil.CurrentClip);
    }
}
