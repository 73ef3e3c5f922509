/// <summary>The pause between two of the enemy's stages, with the potions and buttons held.</summary>
public class PlayerStateStageTransition : PlayerController.State {

    /// <summary>
    /// Must be set through SetPausePotionsEvent before the state is entered, because Enter and Exit
    /// call it without checking for null.
    /// </summary>
    private System.Action<bool> _pausePotions;
    private float _time;

    public void SetPausePotionsEvent(System.Action<bool> pausePotions) {
        _pausePotions = pausePotions;
    }

    public override void Enter() {
        _time = 0f;
        // Potions and buttons are held on entry and released in Exit, so they resume however the
        // state ends.
        _pausePotions(true);
        if (Owner.EventEnableButtons != null) Owner.EventEnableButtons(false);
        Owner.AnimationUtil.Play("stage_transition");
    }

    public override void SetStageIndex(int stageIndex) {
        // Listeners are told the transition's length, the same time Update waits before going
        // idle.
        if (Owner.EventPrepareStageEnd != null) Owner.EventPrepareStageEnd(Owner.PlayerCombatData.StageTransitionTime);
    }

    public override void Update() {
        _time += Owner.CombatTimeWrapper.DeltaTime;
        if (_time >= Owner.PlayerCombatData.StageTransitionTime) {
            Machine.SetState(Owner.StateIdle);
        }
    }

    public override void Exit() {
        _pausePotions(false);
        if (Owner.EventEnableButtons != null) Owner.EventEnableButtons(true);
    }
}
