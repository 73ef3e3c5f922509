/*
 * Records the clip last asked to play and a paused flag. Stop clears both, while Pause and Resume
 * leave the clip name as it is.
 */
using UnityEngine;

/// <summary>Plays the model's animation clips by name.</summary>
public class AnimationUtil : MonoBehaviour {

    private string _currentClip = string.Empty;
    private bool _paused;

    public string CurrentClip {
        get { return _currentClip; }
    }

    public bool IsPaused {
        get { return _paused; }
    }

    public void Play(string clip) {
        _currentClip = clip;
    }

    public void Pause() {
        _paused = true;
    }

    public void Resume() {
        _paused = false;
    }

    public void Stop() {
        _currentClip = string.Empty;
        _paused = false;
    }
}
