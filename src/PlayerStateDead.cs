/// <summary>
/// On entering, disables buttons and buff icons, plays the death animation and reports the loss
/// with empty data.
/// </summary>
public class PlayerStateDead : PlayerController.State {

    public override void Enter() {
        if (Owner.EventEnableButtons != null) Owner.EventEnableButtons(false);
        if (Owner.EventDisableBuffIcons != null) Owner.EventDisableBuffIcons();
        Owner.AnimationUtil.Play("death");
        if (Owner.EventLost != null) Owner.EventLost(new PlayerLostStageData());
    }
}
