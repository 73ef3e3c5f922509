/// <summary>
/// A dodge to one side, which escapes an attack from the other side, or an overhead one, while it
/// is active, and then recovers.
/// </summary>
public class PlayerStateDodge : PlayerController.State {

    /// <summary>
    /// Stays None until a press arrives, so a state entered without a press dodges nothing.
    /// </summary>
    private CombatEnums.DodgeDirection _direction;
    private float _time;

    public override void Enter() {
        _direction = CombatEnums.DodgeDirection.None;
        _time = 0f;
    }

    public override void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed) {
        if (Owner.EventDodgePressed != null) Owner.EventDodgePressed(dodgeDirection, pressed);
        // Only the first press picks the side; later presses and releases are still reported but
        // do not change it.
        if (pressed && _direction == CombatEnums.DodgeDirection.None) {
            _direction = dodgeDirection;
            Owner.AnimationUtil.Play("dodge_" + dodgeDirection);
        }
    }

    public override void Update() {
        _time += Owner.CombatTimeWrapper.DeltaTime;
        if (_time >= Owner.PlayerCombatData.Dodge.Duration) {
            Machine.SetState(Owner.StateIdle);
        }
    }

    public override bool IsDodgeActive(CombatEnums.Direction attackDirection) {
        // The dodge protects only during its first ActiveTime: with an ActiveTime of 0.3 and a
        // left dodge, a right attack at 0.2 is escaped and one at 0.3 is not.
        if (_time >= Owner.PlayerCombatData.Dodge.ActiveTime || _direction == CombatEnums.DodgeDirection.None) {
            return false;
        }
        return attackDirection == CombatEnums.Direction.Up
            || (_direction == CombatEnums.DodgeDirection.Left && attackDirection == CombatEnums.Direction.Right)
            || (_direction == CombatEnums.DodgeDirection.Right && attackDirection == CombatEnums.Direction.Left);
    }

    public override bool CanOverride() {
        // Another action can take over exactly when the protection ends.
        return _time >= Owner.PlayerCombatData.Dodge.ActiveTime;
    }

    public override void InterruptDodge() {
        Machine.SetState(Owner.StateIdle);
    }
}
