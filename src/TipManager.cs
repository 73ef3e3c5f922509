using System;
using UnityEngine;

public class TipManager : MonoBehaviour {

    [Serializable]
    public class Tip {

        public string _title;
        public string _text;

        public string Title {
            get { return _title; }
        }

        public string Text {
            get { return _text; }
        }
    }

    public Tip[] _tips = new Tip[0];
    private System.Random _random = new System.Random();

    public Tip GenerateLoadingTip() {
        // Needs at least one tip: with none, Next(0) returns 0 and indexing the empty array
        // throws.
        return _tips[_random.Next(_tips.Length)];
    }
}
