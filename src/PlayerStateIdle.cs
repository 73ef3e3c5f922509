/// <summary>
/// Plays the idle animation on entry and whenever asked to force it.
/// </summary>
public class PlayerStateIdle : PlayerController.State {

    public override void Enter() {
        Owner.AnimationUtil.Play("idle");
    }

    public override void ForceIdleAnim() {
        Owner.AnimationUtil.Play("idle");
    }
}
