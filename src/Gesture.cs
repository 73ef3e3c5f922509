/*
 * Each frame scans every touch. A touch that begins records the start point, and the next ended
 * touch is measured against it. Swipes at least _minSwipeDistance pixels long are classified by
 * Recognize and passed to EventGesture. Only one start point is kept, so with several fingers a
 * later Began overwrites the earlier one.
 */
using UnityEngine;

/// <summary>Recognises a finger's swipe across the screen as an attack gesture.</summary>
public class Gesture : MonoBehaviour {

    public struct GestureData {
        public CombatEnums.Direction direction;
        // The swipe's angle in degrees, counterclockwise from a swipe to the right.
        public float angle;
    }

    public float _minSwipeDistance = 40f;
    public System.Action<GestureData> EventGesture;

    private Vector2 _start;
    private bool _tracking;

    public void Update() {
        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began) {
                _start = touch.position;
                _tracking = true;
            }
            else if (touch.phase == TouchPhase.Ended && _tracking) {
                _tracking = false;
                Vector2 swipe = touch.position - _start;
                if (swipe.magnitude >= _minSwipeDistance && EventGesture != null) {
                    EventGesture(Recognize(swipe));
                }
            }
        }
    }

    public static GestureData Recognize(Vector2 swipe) {
        GestureData data = new GestureData();
        data.angle = Mathf.Atan2(swipe.y, swipe.x) * Mathf.Rad2Deg;
        // The longer axis decides the direction, and equal components count as horizontal; (30,
        // 30) gives Right with angle 45.
        if (Mathf.Abs(swipe.x) >= Mathf.Abs(swipe.y)) {
            data.direction = swipe.x > 0f ? CombatEnums.Direction.Right : CombatEnums.Direction.Left;
        }
        else {
            data.direction = swipe.y > 0f ? CombatEnums.Direction.Up : CombatEnums.Direction.Down;
        }
        return data;
    }
}
