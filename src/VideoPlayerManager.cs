using UnityEngine;

/// <summary>Plays the intro movie; only there while it plays.</summary>
public class VideoPlayerManager : MonoBehaviour {

    // The part of the movie the player skipped, from 0 to 1.
    public float _skippedPercentage;

    private static VideoPlayerManager _instance;

    public static VideoPlayerManager Instance {
        get {
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(VideoPlayerManager)) as VideoPlayerManager;
            }
            return _instance;
        }
    }

    public float SkippedPercentage {
        get { return _skippedPercentage; }
    }
}
