using UnityEngine;

/// <summary>
/// Places the camera at its global placement plus a local offset that camera effects change.
/// </summary>
public class CameraController : MonoBehaviour {

    public class Offset {

        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }

        public void Reset() {
            Position = Vector3.zero;
            Rotation = Vector3.zero;
        }
    }

    private Offset _localTransform = new Offset();
    private Offset _globalTransform = new Offset();

    public Offset LocalTransform {
        get { return _localTransform; }
    }

    public Offset GlobalTransform {
        get { return _globalTransform; }
    }

    public void LateUpdate() {
        transform.localPosition = _globalTransform.Position + _localTransform.Position;
        transform.localEulerAngles = _globalTransform.Rotation + _localTransform.Rotation;
    }
}
