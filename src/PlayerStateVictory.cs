public class PlayerStateVictory : PlayerController.State {

    /// <summary>Called when the enemy dies, before the player is idle and this state begins.</summary>
    public void StartCameraTransition() {
        Owner.CombatCamera.StartVictoryTransition();
    }

    public override void Enter() {
        if (Owner.EventEnableButtons != null) Owner.EventEnableButtons(false);
        if (Owner.EventDisableBuffIcons != null) Owner.EventDisableBuffIcons();
        Owner.AnimationUtil.Play("victory");
        if (Owner.EventVictory != null) Owner.EventVictory(new PlayerVictoryStageData());
    }
}
