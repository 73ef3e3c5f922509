/// <summary>The player's input, as the combat screen hands it on.</summary>
public interface IPlayerInput {

    void HandleGesture(Gesture.GestureData data);
    void HandleBlock(bool pressed);
    void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed);
    void HandleSpecialAttack();
    void HandlePotionMenu();
}
