/// <summary>The special attack of the level reached, which the enemy cannot block.</summary>
public class PlayerStateSpecialAttack : PlayerController.State {

    /// <summary>
    /// Time since entry; the state ends after SpecialAttack.Duration, whatever the attack's level.
    /// </summary>
    private float _time;

    public override void Enter() {
        _time = 0f;
        // The special-attack mode is switched on here and off in Exit, so every way out of the
        // state turns it off.
        if (Owner.EventHandleSpecialAttack != null) Owner.EventHandleSpecialAttack(true);
    }

    public override void SpecialAttackLevel(int specialLevel) {
        Owner.AnimationUtil.Play("special_" + specialLevel);
        // Levels start at 1 and index the table from 0, so level 2 reads SpecialLevel[1]. Damage
        // is attack power times that level's factor, for example 20 × 3 = 60.
        float damage = Owner.PlayerConfig.Stats.AttackPower * Owner.PlayerCombatData.SpecialAttack.SpecialLevel[specialLevel - 1].DamageFactor;
        bool hit = Owner.EnemyController.ReceiveHit(CombatEnums.Direction.None, damage) == CombatEnums.HitResult.Hit;
        if (Owner.EventSpecialAttackResult != null) Owner.EventSpecialAttackResult(specialLevel, hit);
    }

    public override void Update() {
        _time += Owner.CombatTimeWrapper.DeltaTime;
        if (_time >= Owner.PlayerCombatData.SpecialAttack.Duration) {
            Machine.SetState(Owner.StateIdle);
        }
    }

    public override void Exit() {
        if (Owner.EventHandleSpecialAttack != null) Owner.EventHandleSpecialAttack(false);
    }
}
