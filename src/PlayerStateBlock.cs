/// <summary>A block held until it is released.</summary>
public class PlayerStateBlock : PlayerController.State {

    private bool _held;

    public override void Enter() {
        _held = false;
        Owner.AnimationUtil.Play("block");
    }

    public override void Block(bool pressed) {
        _held = pressed;
        if (Owner.EventBlockPressed != null) Owner.EventBlockPressed(pressed);
        if (!pressed) {
            Machine.SetState(Owner.StateIdle);
        }
    }

    public override bool IsBlockActive() {
        return _held;
    }

    /// <summary>A blocked hit; the player is warned when another such hit would break the block.</summary>
    public override void Damage(EnemyAttack enemyAttack) {
        Owner.AnimationUtil.Play("block_hit");
        if (Owner.EventBlockDamage != null) Owner.EventBlockDamage();
        PlayerConfig.PlayerStats stats = Owner.PlayerConfig.Stats;
        if (stats.Stamina <= enemyAttack.StaminaDrain / stats.StaminaDrainBuff && Owner.EventUpdateOutOfStamina != null) {
            Owner.EventUpdateOutOfStamina();
        }
    }
}
