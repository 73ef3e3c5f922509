/*
 * An asset that holds one background music label, exposed read-only.
 */
using UnityEngine;

public class BGMData : ScriptableObject {

    public string _backgroundMusicLabel;

    public string BackgroundMusicLabel {
        get { return _backgroundMusicLabel; }
    }
}
