/*
 * Holds the title and text of one loading tip; SetTip replaces both together.
 */
using UnityEngine;

public class LoadingTip : MonoBehaviour {

    private string _title = string.Empty;
    private string _text = string.Empty;

    public string Title {
        get { return _title; }
    }

    public string Text {
        get { return _text; }
    }

    public void SetTip(string title, string text) {
        _title = title;
        _text = text;
    }
}
