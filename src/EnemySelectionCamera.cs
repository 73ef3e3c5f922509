/*
 * Each frame, the local transform of the CameraController on this object is reset and then passed
 * to the idle behaviour along with the global transform. ExecuteIdle starts an idle config, and
 * Reset stops it.
 */
using UnityEngine;

public class EnemySelectionCamera : MonoBehaviour {

    private CameraController _controller;
    public IdleCameraBehaviour _idleCamera;


    public void Awake() {
        // Unity runs Awake before Update, so the controller is set before its first use.
        _controller = GetComponent<CameraController>();
    }

    public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id) {
        _idleCamera.Start(id);
    }

    public void Update() {        
        _controller.LocalTransform.Reset();        
        _idleCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
    }
    public void Reset(CameraController _controller) {
        _controller.LocalTransform.Reset();
        _idleCamera.StopBehaviour();
    }
}
