/*
 * Checks the player's side of a fight by calling PlayerController directly rather than through
 * touches. StartFight writes a save, boots the game and opens a combat from the tournament screen.
 * EnterFight takes the player and enemy from the combat screen and the enemy's attacks from the
 * league data. Most assertions are worked numbers from the stats in the class comment, read back
 * through the profile's stats. Time passes only through Frames, so each wait sets how far a swing,
 * cooldown or transition has got.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Fights of the Bronze Cup's first tier, set up by the combat screen (Init, then Start, then
/// frames). The player has 110 hit points, 15 attack power and 100 stamina; the enemy is held
/// still and its attacks, from the campaign data, are made by the test.
/// </summary>
public class PlayerControllerTests : GameTest {

    private PlayerController Player;
    private EnemyController Enemy;
    private EnemyAttack[] Attacks;

    /// <summary>Combat 0 is the Murmillo (120 hit points, two stages); combat 1 the Retiarius
    /// (100 hit points, attacks from the left, the second one strong and not dodgeable).</summary>
    private void StartFight(int combat) {
        WriteBronzeCupSave("{ \"Inventory\": { \"HealthPotion\": { \"Amount\": 2 }, \"AttackPotion\": { \"Amount\": 1 }, \"StaminaPotion\": { \"Amount\": 1 } } }", "{ \"FirstPlay\": false }");
        StartGame();
        EnterFight(combat);
    }

    private void EnterFight(int combat) {
        // Combat buttons are numbered from 1, so combat 0 is reached through Combat1.
        Tap("Combat" + (combat + 1));
        RunUntilState(GameManager.State.COMBAT);
        CombatController screen = Find<CombatController>("CombatController");
        Player = screen.PlayerControllerWrapper;
        Enemy = screen.EnemyControllerWrapper;
        Enemy.Paused = true;
        // The enemy is paused before any frame runs, so only the attacks a test passes to Attacked
        // land. In combat 1, Attacks[0] is a weak hit costing 10 hit points and Attacks[1] a
        // strong one costing 14, as the damage tests below show.
        Attacks = Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks;
    }

    /// <summary>
    /// Read from the profile on every access; tests set hit points and stamina through it directly
    /// to jump to a case.
    /// </summary>
    private static PlayerConfig.PlayerStats Stats {
        get { return Profile.PlayerConfig.Stats; }
    }

    [Fact]
    public void GesturesHurtTheEnemyQueueAreFilteredAndEndInTheCombosLastAttack() {
        StartFight(1);
        List<string> results = new List<string>();
        Player.EventRegularAttack += delegate(float hits, bool critical) { results.Add("regular " + hits + (critical ? " critical" : "")); };
        Player.EventLastAttack += delegate(int size, int hits) { results.Add("last " + size + " " + hits); };

        // With the filter set to Up, a right swing is ignored: after 20 frames the enemy still has
        // all 100 hit points.
        Player.AttackDirectionFilter = CombatEnums.Direction.Up;
        Player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(20);
        Assert.Equal(100f, Enemy.CurrentHitPoints);
        Player.AttackDirectionFilter = CombatEnums.Direction.None;

        Player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(3);
        // Swung before the first swing struck, so it waits and follows it; a straight swing is critical.
        Player.HandleGesture(Swing(CombatEnums.Direction.Left, 0f));
        Frames(8);
        // A regular hit deals the 15 attack power, 100 to 85. The straight follow-up is critical
        // and deals 1.5 times that, 22.5, taking 85 to 62.5.
        Assert.Equal(85f, Enemy.CurrentHitPoints);
        Frames(11);
        Assert.Equal(62.5f, Enemy.CurrentHitPoints);
        Player.HandleGesture(Swing(CombatEnums.Direction.Up, 20f));
        Frames(11);
        Player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(11);
        // The third swing and the fourth, which closes a four-swing combo, take 45 more between
        // them, 62.5 to 17.5. Only the last one is reported with the combo's size and hit count.
        Assert.Equal(17.5f, Enemy.CurrentHitPoints);
        Assert.Equal(new string[] { "regular 1", "regular 2 critical", "regular 3", "last 4 4" }, results.ToArray());
    }

    [Fact]
    public void BlockingDrainsStaminaThatOnlyGrowsBackUnblockedPastTheMinimum() {
        StartFight(1);
        EnemyAttack attack = Attacks[0];

        // Each block costs 20 stamina, and while the block is held none grows back, so ten frames
        // later it is still 80.
        Player.HandleBlock(true);
        Assert.Equal(CombatEnums.AttackedResult.Block, Player.Attacked(attack));
        Assert.Equal(80f, Stats.Stamina);
        Frames(10);
        Assert.Equal(80f, Stats.Stamina);
        Player.Attacked(attack);
        Player.Attacked(attack);
        Player.Attacked(attack);
        Assert.Equal(20f, Stats.Stamina);
        // After four blocks take stamina from 100 to 20, the fifth is broken: stamina falls to 0
        // and the weak hit goes through, 110 to 100.
        Assert.Equal(CombatEnums.AttackedResult.Damage, Player.Attacked(attack));
        Assert.Equal(0f, Stats.Stamina);
        Assert.Equal(100f, Stats.Hp);

        // 20 stamina a second grows back; blocking is locked until 30.
        Frames(25);
        Player.HandleBlock(true);
        Assert.Equal(CombatEnums.AttackedResult.Damage, Player.Attacked(attack));
        Frames(30);
        // After 55 frames in all, stamina is past the lock of 30 and a block is accepted once
        // more.
        Assert.InRange(Stats.Stamina, 30f, 40f);
        Player.HandleBlock(true);
        Assert.Equal(CombatEnums.AttackedResult.Block, Player.Attacked(attack));
    }

    [Fact]
    public void ADodgeAwayFromTheAttackEscapesItAndEarnsSpecialPoints() {
        StartFight(1);
        int escaped = 0;
        int failed = 0;
        Player.EventRegularDodgeSuccessful += delegate { escaped++; };
        Player.EventRegularDodgeFailed += delegate { failed++; };

        // The Retiarius attacks from the left, so dodging right escapes it: hit points stay at 110
        // and 10 special points are earned.
        Player.HandleDodge(CombatEnums.DodgeDirection.Right, true);
        Assert.Equal(CombatEnums.AttackedResult.Dodge, Player.Attacked(Attacks[0]));
        Assert.Equal(10f, Player.SpecialAttackPoints);
        Assert.Equal(110f, Stats.Hp);
        Frames(30);

        Player.HandleDodge(CombatEnums.DodgeDirection.Left, true);
        Assert.Equal(CombatEnums.AttackedResult.Damage, Player.Attacked(Attacks[0]));
        Frames(30);
        // A right dodge made 20 frames before the hit has run out by then, so the hit lands and
        // counts as a second failed dodge.
        Player.HandleDodge(CombatEnums.DodgeDirection.Right, true);
        Frames(20);
        Assert.Equal(CombatEnums.AttackedResult.Damage, Player.Attacked(Attacks[0]));
        Assert.Equal(1, escaped);
        Assert.Equal(2, failed);
    }

    [Fact]
    public void SpecialPointsFillTheBarByLevelAndFireTheHighestLevelReached() {
        StartFight(1);
        float[] bar = null;
        int fired = 0;
        Player.EventSpecialAttackPointsChangedHandler += delegate(float points, float total, int level) { bar = new float[] { points, total, level }; };
        Player.EventSpecialAttack += delegate(int level) { fired = level; };

        // A weak hit taken earns 5 points, a strong one 8.
        Player.Attacked(Attacks[0]);
        Assert.Equal(5f, Player.SpecialAttackPoints);
        Frames(30);
        Player.Attacked(Attacks[1]);
        Assert.Equal(13f, Player.SpecialAttackPoints);
        Frames(30);

        // Levels cost 10, 15 and 20 points, 45 in all. The bar reports points into the current
        // level, that level's size and the level reached. 5 points reach no level, so the special
        // does nothing.
        Player.SpecialAttackPoints = 5f;
        Assert.Equal(new float[] { 5f, 10f, 0f }, bar);
        Player.HandleSpecialAttack();
        Assert.Equal(0, fired);

        Player.SpecialAttackPoints = 30f;
        // 30 points are 10 plus 15 for level 2, with 5 of the next 20 left over. Firing spends all
        // 30, resets the bar and deals 52.5, 100 to 47.5.
        Assert.Equal(new float[] { 5f, 20f, 2f }, bar);
        Player.HandleSpecialAttack();
        Assert.Equal(2, fired);
        Assert.Equal(0f, Player.SpecialAttackPoints);
        Assert.Equal(new float[] { 0f, 10f, 0f }, bar);
        Assert.Equal(47.5f, Enemy.CurrentHitPoints);

        Frames(50);
        // Points are capped at 45, the top of level 3. A level 3 special takes the enemy's last
        // 47.5 hit points and stops at 0.
        Player.SpecialAttackPoints = 60f;
        Assert.Equal(45f, Player.SpecialAttackPoints);
        Player.HandleSpecialAttack();
        Assert.Equal(3, fired);
        Assert.Equal(0f, Enemy.CurrentHitPoints);
    }

    [Fact]
    public void PotionsWorkWhenReadyAndInStockThenTheirBuffsEnd() {
        StartFight(1);
        GuiController gui = Find<GuiController>("Gui");
        int healthQuantityShown = -1;
        Player.EventHandleHealthPotion += delegate(float timer, float maxTimer, int quantity, bool used) {
            if (used) healthQuantityShown = quantity;
        };

        // At full health the potion is refused with a warning. After a weak hit, 110 to 100, it
        // heals back to 110 and the stock drops from 2 to 1.
        Player.UseHealthPotion();
        Assert.True(gui.FullHealthWarning);
        Player.Attacked(Attacks[0]);
        Player.UseHealthPotion();
        Assert.Equal(110f, Stats.Hp);
        Assert.Equal(1, healthQuantityShown);
        Assert.Equal(1, Profile.GetItemPotion("HealthPotion").Amount);
        Player.Attacked(Attacks[0]);
        // The second potion, used right away, is still cooling down, so the second weak hit's 10
        // points stay lost.
        Player.UseHealthPotion();
        Assert.Equal(100f, Stats.Hp);

        // The attack potion lifts attack power from 15 to 22.5 and the stamina potion sets the
        // drain buff to 2; the single attack potion is used up.
        Player.UseAttackPowerPotion(false);
        Player.UseStaminaPotion(false);
        Assert.Equal(22.5f, Stats.AttackPower);
        Assert.Equal(2f, Stats.StaminaDrainBuff);
        Assert.Equal(0, Profile.GetItemPotion("AttackPotion").Amount);
        // By 310 frames the health potion is ready again while the attack buff still holds. 160
        // frames later both buffs are back at 15 and 1, and the stamina bar no longer shows a
        // buff.
        Frames(310);
        Player.UseHealthPotion();
        Assert.Equal(110f, Stats.Hp);
        Assert.Equal(22.5f, Stats.AttackPower);
        Frames(160);
        Assert.Equal(15f, Stats.AttackPower);
        Assert.Equal(1f, Stats.StaminaDrainBuff);
        Assert.False(gui.StaminaBarBuffed);

        // With no attack potion left in stock, using one changes nothing.
        Player.UseAttackPowerPotion(false);
        Assert.Equal(15f, Stats.AttackPower);
    }

    [Fact]
    public void AttackAndStaminaPotionsTakenBeforeTheFightWorkFromItsStartForFree() {
        WriteBronzeCupSave("{ \"Inventory\": { \"AttackPotion\": { \"Amount\": 1 } } }", "{ \"FirstPlay\": false }");
        StartGame();
        // Flags set on the profile before the fight make both buffs apply from its start, and the
        // one attack potion in stock is not spent.
        Profile.AttackPotionUsed = true;
        Profile.StaminaPotionUsed = true;
        EnterFight(1);

        Assert.Equal(22.5f, Stats.AttackPower);
        Assert.Equal(2f, Stats.StaminaDrainBuff);
        Assert.Equal(2f, Stats.StaminaRegenerationBuff);
        Assert.Equal(1, Profile.GetItemPotion("AttackPotion").Amount);
    }

    [Fact]
    public void AnUnblockedHitHurtsAndBelowOneHitPointThePlayerDiesAndTheEnemyStops() {
        StartFight(1);
        int lost = 0;
        Player.EventLost += delegate { lost++; };

        // The strong attack deals 14, 110 to 96. At 40 hit points, a weak hit down to 30 already
        // shows the top damage level.
        Assert.Equal(CombatEnums.AttackedResult.Damage, Player.Attacked(Attacks[1]));
        Assert.Equal(96f, Stats.Hp);
        Stats.Hp = 40f;
        Player.Attacked(Attacks[0]);
        Assert.Equal(PlayerStateDamage.MaxDamageLevel, Player.StateDamage.DamageLevel);

        // Violence switched off from the pause overlay's options clears the damage shown, and
        // switched on again shows it.
        foreach (int level in new int[] { 0, PlayerStateDamage.MaxDamageLevel }) {
            Tap("PauseButton");
            Tap("PauseOptions");
            Tap("OptionsViolence");
            Tap("OptionsClose");
            Tap("Resume");
            Assert.Equal(level, Player.StateDamage.DamageLevel);
        }
        // 10.5 minus the weak hit's 10 leaves 0.5, under one hit point, so hit points become 0 and
        // EventLost fires once.
        Stats.Hp = 10.5f;
        Player.Attacked(Attacks[0]);
        Assert.Equal(0f, Stats.Hp);
        Assert.Equal(1, lost);
        Assert.Equal(PlayerStateDamage.MaxDamageLevel, Player.StateDamage.DamageLevel);

        // Once unpaused, the enemy starts no attack on the dead player within 200 frames, and
        // EventLost does not fire again.
        Enemy.Paused = false;
        Frames(200);
        Assert.Null(Enemy.CurrentAttack);
        Assert.Equal(1, lost);
    }

    [Fact]
    public void TheEnemyDyingMakesThePlayerWinOnceIdle() {
        StartFight(1);
        int won = 0;
        Player.EventVictory += delegate { won++; };

        // Two level 3 specials, 50 frames apart so the first has finished, take the Retiarius from
        // 100 to 0.
        Player.SpecialAttackPoints = 45f;
        Player.HandleSpecialAttack();
        Frames(50);
        Player.SpecialAttackPoints = 45f;
        Player.HandleSpecialAttack();
        Assert.Equal(0f, Enemy.CurrentHitPoints);
        Assert.True(Find<CombatCamera>("CombatCamera").InVictoryTransition);
        // Victory waits for the player to be idle: nothing fires 30 frames after the last hit, but
        // by 50 EventVictory has fired once and the victory clip plays.
        Frames(30);
        Assert.Equal(0, won);
        Frames(20);
        Assert.Equal(1, won);
        Assert.Equal("victory", Player.AnimationUtil.CurrentClip);
    }

    [Fact]
    public void AStageTransitionWaitsForIdleHoldsThePotionsAndCanBeSkipped() {
        StartFight(0);
        // A weak hit and a health potion start the potion's cooldown timer, which shows below
        // whether time runs during a transition.
        Player.Attacked(Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks[0]);
        Player.UseHealthPotion();
        PlayerPotionSystem potions = Player.PotionSystemWrapper;
        CombatController screen = Find<CombatController>("CombatController");

        // Below 72 hit points the Murmillo moves to its second stage.
        Player.SpecialAttackPoints = 45f;
        // One level 3 special takes the Murmillo from 120 to 45, under 72. The transition starts
        // only after the special clip ends, about 50 frames on.
        Player.HandleSpecialAttack();
        Assert.Equal(45f, Enemy.CurrentHitPoints);
        Frames(30);
        Assert.Equal("special_3", Player.AnimationUtil.CurrentClip);
        Frames(20);
        Assert.Equal("stage_transition", Player.AnimationUtil.CurrentClip);
        Assert.True(screen._stageTransition);
        float timer = potions.HealthPotionCurrentTimmer;
        // While the transition plays, the health potion's timer does not move.
        Frames(30);
        Assert.Equal(timer, potions.HealthPotionCurrentTimmer);
        // The back key's joystick button cuts it short.
        PressKey("joystick button 3");
        Assert.Equal("idle", Player.AnimationUtil.CurrentClip);
        Assert.False(screen._stageTransition);

        // Below 36 the third stage begins, and ends by itself after three seconds.
        Player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        // A regular hit of 15 takes 45 to 30, under 36.
        Frames(30);
        Assert.Equal("stage_transition", Player.AnimationUtil.CurrentClip);
        timer = potions.HealthPotionCurrentTimmer;
        Frames(80);
        Assert.Equal("idle", Player.AnimationUtil.CurrentClip);
        Assert.True(potions.HealthPotionCurrentTimmer > timer);
    }

    [Fact]
    public void PauseFreezesTheFightRestartStartsItOverAndForceIdleStopsASwing() {
        StartFight(1);
        Player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(3);
        // Paused three frames into a swing, the hit does not land in 20 frames. After resuming it
        // lands within 10 frames, 100 to 85.
        Player.Pause();
        Frames(20);
        Assert.Equal(100f, Enemy.CurrentHitPoints);
        Assert.True(Player.AnimationUtil.IsPaused);
        Player.Resume();
        Frames(10);
        Assert.Equal(85f, Enemy.CurrentHitPoints);
        Frames(10);

        // A block held at the pause is let go on resume.
        Player.HandleBlock(true);
        Player.Pause();
        Player.Resume();
        Assert.Equal(CombatEnums.AttackedResult.Damage, Player.Attacked(Attacks[0]));

        Player.SpecialAttackPoints = 20f;
        Stats.Stamina = 30f;
        // Restart refills hit points and stamina and empties special points, but the enemy stays
        // at 85. That is why the last check shows the swing cut short by ForceIdle did no damage.
        Player.Restart();
        Assert.Equal(110f, Stats.Hp);
        Assert.Equal(100f, Stats.Stamina);
        Assert.Equal(0f, Player.SpecialAttackPoints);

        Player.HandleGesture(Swing(CombatEnums.Direction.Right, 20f));
        Frames(3);
        Player.ForceIdle();
        Assert.Equal("idle", Player.AnimationUtil.CurrentClip);
        Frames(20);
        Assert.Equal(85f, Enemy.CurrentHitPoints);
    }

    [Fact]
    public void ChangeNodeMovesTheSwordAndTheShieldToAndFromTheirOwnHands() {
        StartFight(1);

        // Releasing a hand unparents only that hand's item. Attaching puts the item back on its
        // hand node at zero local position.
        Player.ChangeNode("ReleaseLeftHand");
        Assert.Null(Player.ModelShield.parent);
        Assert.Same(Player.ModelRightHandNode.transform, Player.ModelSword.parent);
        Player.ChangeNode("AttachLeftHand");
        Assert.Same(Player.ModelLeftHandNode.transform, Player.ModelShield.parent);
        Assert.Equal(Vector3.zero, Player.ModelShield.localPosition);

        Player.ChangeNode("ReleaseRightHand");
        Assert.Null(Player.ModelSword.parent);
        Assert.Same(Player.ModelLeftHandNode.transform, Player.ModelShield.parent);
        Player.ChangeNode("AttachRightHand");
        Assert.Same(Player.ModelRightHandNode.transform, Player.ModelSword.parent);
    }
}
