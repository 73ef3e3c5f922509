/*
 * Adds a periodic sway to a camera's local offset. Start stores the config and resets the clock.
 * Update advances by scaled frame time, and StopBehaviour clears the config so that Update does
 * nothing.
 */
using System;
using UnityEngine;

/// <summary>A slow sway of the camera while the player looks at a menu.</summary>
[Serializable]
public class IdleCameraBehaviour {

    [Serializable]
    public class IdleConfig {

        public float _amplitude = 0.05f;
        public float _period = 4f;

        public float Amplitude {
            get { return _amplitude; }
        }

        public float Period {
            get { return _period; }
        }
    }

    private IdleConfig _config;
    private float _time;

    public void Start(IdleConfig config) {
        _config = config;
        _time = 0f;
    }

    /// <summary>Adds this frame's sway to the local offset.</summary>
    public void Update(CameraController.Offset local, CameraController.Offset global) {
        if (_config == null) {
            return;
        }
        _time += Time.deltaTime;
        float phase = 2f * Mathf.PI * _time / _config.Period;
        // Vertical sway runs at twice the horizontal frequency with half the amplitude. With
        // period 4 and amplitude 0.05, x peaks at 0.05 after 1 second, when y is 0.
        local.Position = local.Position + new Vector3(Mathf.Sin(phase) * _config.Amplitude, Mathf.Sin(2f * phase) * _config.Amplitude * 0.5f, 0f);
        // The yaw sway uses ten times the position amplitude, in step with the horizontal sway.
        local.Rotation = local.Rotation + new Vector3(0f, Mathf.Sin(phase) * _config.Amplitude * 10f, 0f);
    }

    public void StopBehaviour() {
        _config = null;
    }
}
