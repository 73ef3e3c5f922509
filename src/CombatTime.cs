using UnityEngine;

/// <summary>Normal (scaled) and real (unscaled) frame time.</summary>
public class CombatTime {

    public float DeltaTime {
        get { return Time.deltaTime; }
    }

    public float RealDeltaTime {
        get { return Time.unscaledDeltaTime; }
    }
}
