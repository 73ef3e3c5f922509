/*
 * A serializable pairing of an arena's scene name and its background music data.
 */
using System;

[Serializable]
public class Arena {

    public string _scene;
    public BGMData _soundTrack;

    public string Scene {
        get { return _scene; }
    }

    public BGMData SoundTrack {
        get { return _soundTrack; }
    }
}
