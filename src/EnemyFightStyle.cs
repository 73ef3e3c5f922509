/*
 * ScriptableObject with an enemy's timings in seconds, which EnemyController reads: the pause
 * between attacks, the wind-up length and the stage transition length. It also holds a soundtrack
 * reference.
 */
using UnityEngine;

public class EnemyFightStyle : ScriptableObject {

    public float _attackInterval = 2f;
    public float _windUpTime = 0.5f;
    public float _stageTransitionTime = 3f;
    public BGMData _soundTrack;

    public float AttackInterval {
        get { return _attackInterval; }
    }

    public float WindUpTime {
        get { return _windUpTime; }
    }

    public float StageTransitionTime {
        get { return _stageTransitionTime; }
    }

    public BGMData SoundTrack {
        get { return _soundTrack; }
    }
}
