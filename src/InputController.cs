/*
 * Routes the player's inputs to an IPlayerInput: gestures from the Gesture component arrive
 * through OnGesture once Init has wired them, and the dodge, block, special attack and potion menu
 * buttons are passed on directly. Init must run before any input arrives, because every handler
 * uses the stored player or combat controller.
 */
using UnityEngine;

/// <summary>Hands the player's swipes and buttons on to the player, and pauses the combat.</summary>
public class InputController : MonoBehaviour {

    public Gesture _gesture;

    private IPlayerInput _player;
    private CombatController _combatController;
    private GuiController _guiController;

    public void Init(IPlayerInput player, CombatController combatController, GuiController guiController) {
        _player = player;
        _combatController = combatController;
        _guiController = guiController;
        // Assigning replaces any earlier handler on the Gesture, so after Init only this
        // controller receives gestures.
        _gesture.EventGesture = OnGesture;
    }

    public GuiController getGuiController() {
        return _guiController;
    }

    private void OnGesture(Gesture.GestureData data) {
        _player.HandleGesture(data);
    }

    public void DodgePressed(CombatEnums.DodgeDirection dodgeDirection, bool pressed) {
        _player.HandleDodge(dodgeDirection, pressed);
    }

    public void BlockPressed(bool pressed) {
        _player.HandleBlock(pressed);
    }

    public void SpecialAttack(bool pressed) {
        // Special attack and potion menu act only on the press and ignore the release, unlike
        // dodge and block, which pass both states on.
        if (pressed) {
            _player.HandleSpecialAttack();
        }
    }

    public void PotionMenu(bool pressed) {
        if (pressed) {
            _player.HandlePotionMenu();
        }
    }

    public void Pause(bool pressed) {
        // A press toggles the pause: it pauses a running combat and resumes a paused one. A
        // release does nothing.
        if (pressed) {
            if (_combatController.IsNotPaused()) {
                _combatController.Pause();
            }
            else {
                _combatController.Resume();
            }
        }
    }
}
