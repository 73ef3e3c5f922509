using System;
using UnityEngine;

public class SoundManager : MonoBehaviour {

    [Serializable]
    public class BGMEntry {
        public string _label;
    }

    public BGMEntry[] _bgmList = new BGMEntry[0];

    private static SoundManager _instance;
    private string _currentBGM = string.Empty;
    private AudioClip _lastSoundEffect;

    public static SoundManager Instance {
        get {
            // Searches again when nothing is cached or the cached manager was destroyed.
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }
            return _instance;
        }
    }

    public string CurrentBGM {
        get { return _currentBGM; }
    }

    public AudioClip LastSoundEffect {
        get { return _lastSoundEffect; }
    }

    public bool BGMExists(string label) {
        foreach (BGMEntry entry in _bgmList) {
            if (entry._label == label) {
                return true;
            }
        }
        return false;
    }

    public void PlayBGM(string label, float volume) {
        // An unknown label logs an error and leaves CurrentBGM as it was.
        if (!BGMExists(label)) {
            Debug.LogError("No BGM " + label);
            return;
        }
        _currentBGM = label;
        Debug.Log("Music: " + label);
    }

    public void PlaySoundEffect(AudioClip clip) {
        // A null clip is ignored and LastSoundEffect keeps the previous clip.
        if (clip != null) {
            _lastSoundEffect = clip;
            Debug.Log("Sound: " + clip.name);
        }
    }
}
