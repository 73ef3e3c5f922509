using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlurryManagerTests : GameTest {

    private static Dictionary<string, string> Logged(string eventName) {
        FlurryAndroid.LoggedEvent e = LastEvent(eventName);
        Assert.True(e != null, eventName + " was not logged");
        return e.Parameters;
    }

    private static Gesture.GestureData Swing(CombatEnums.Direction direction) {
        Gesture.GestureData data = new Gesture.GestureData();
        data.direction = direction;
        data.angle = 20f;
        return data;
    }

    [Fact]
    public void TheCombatsEventsAreCountedAndReportedWithTheRewards() {
        WriteSave("{ \"PlayerProfile\": { \"Inventory\": { \"HealthPotion\": { \"Amount\": 2 } } }, \"Tutorial\": { \"FirstPlay\": false },"
            + " \"Tournament\": { \"Tournament\": 1, \"InProgress\": true, \"WonCombats\": { \"0\": false, \"1\": false } } }");
        StartGame();
        Tap("Combat2");
        RunUntilState(GameManager.State.COMBAT);
        CombatController combat = Find<CombatController>("CombatController");
        PlayerController player = combat.PlayerControllerWrapper;
        EnemyController enemy = combat.EnemyControllerWrapper;
        EnemyAttack attack = Find<LeagueManager>("LeagueManager").GetCombatData().EnemyData.Attacks[0];

        // The enemy winds up 1.6 s into the fight; a swing begun before it and landing during
        // the wind-up parries the attack.
        Frames(41);
        player.HandleGesture(Swing(CombatEnums.Direction.Right));
        Frames(12);
        Assert.Equal(85f, enemy.CurrentHitPoints);
        enemy.Paused = true;
        Frames(10);

        player.HandleBlock(true);
        player.Attacked(attack);
        player.HandleBlock(false);
        player.HandleDodge(CombatEnums.DodgeDirection.Right, true);
        player.Attacked(attack);
        Frames(30);
        player.Attacked(attack);
        Frames(20);
        player.UseHealthPotion();
        Assert.Equal("Health", Logged("Game_Use_Potion")["Type"]);

        player.SpecialAttackPoints = 45f;
        player.HandleSpecialAttack();
        Frames(50);
        player.HandleGesture(Swing(CombatEnums.Direction.Left));
        // The win's 120 experience reaches level 2, so the stats screen follows.
        RunUntilState(GameManager.State.PLAYER_STATUS);

        Dictionary<string, string> behaviors = Logged("Game_Combat_User_Behaviors");
        Assert.Equal("1", behaviors["Parry Successful"]);
        Assert.Equal("1", behaviors["Blocks Successful"]);
        Assert.Equal("1", behaviors["Dodges Successful"]);
        Assert.Equal("2", behaviors["Attacks"]);
        Assert.Equal("League: 1; Tournament Type: Regular; Tournament: 2; Tier: 1; Combat: 2", behaviors["Combat"]);
        Dictionary<string, string> won = Logged("Game_Combat");
        Assert.Equal("Won", won["Combat Result"]);
        Assert.Equal("120", won["Earned XP"]);
        Assert.Equal("100", won["Earned SC"]);
        Assert.Equal(0, CountEvents("Game_Combat_Death"));

        Tap("StatsBack");
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Tap("Combat1");
        RunUntilState(GameManager.State.COMBAT);
        Profile.PlayerConfig.Stats.Hp = 1f;
        Find<CombatController>("CombatController").PlayerControllerWrapper.Attacked(attack);
        RunUntilState(GameManager.State.ENEMY_SELECT);
        Assert.Equal("Lost", Logged("Game_Combat")["Combat Result"]);
        Assert.Equal("100", Logged("Game_Combat_Death")["Enemy Life %"]);
    }
}
