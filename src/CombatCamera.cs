/*
 * On victory it sets a flag and moves the camera once by the victory offset. Each call adds the
 * offset again.
 */
using UnityEngine;

public class CombatCamera : MonoBehaviour, ICombatCamera {

    public Vector3 _victoryOffset = new Vector3(0f, 1f, -2f);
    private bool _inVictoryTransition;

    public bool InVictoryTransition {
        get { return _inVictoryTransition; }
    }

    /// <summary>Pulls the camera back to frame the winner.</summary>
    public void StartVictoryTransition() {
        _inVictoryTransition = true;
        transform.localPosition = transform.localPosition + _victoryOffset;
    }
}
