using UnityEngine;

/// <summary>
/// The first play goes straight into a combat; the combat store tutorial is over after a number of
/// won combats, and the store tutorial once the player owns its item.
/// </summary>
public class TutorialManager : MonoBehaviour {

    public int _storeTutorialAtCombat = 2;
    public string _storeTutorialItem = "WeaponDrusus";

    /// <summary>
    /// Static, so shared by every instance and not saved; Init, CombatEnd and Load recompute it.
    /// </summary>
    private static bool _tutorialIsOver;
    private bool _firstPlay = true;
    private int _combatsWon;
    private bool _finishedStoreTutorial;
    private PlayerInventory _inventory;

    public static bool TutorialIsOver {
        get { return _tutorialIsOver; }
    }

    public bool FirstPlay {
        get { return _firstPlay; }
    }

    public bool FinishedStoreTutorialAtCombat {
        // With the default of 2 this holds from the second win on.
        get { return _combatsWon >= _storeTutorialAtCombat; }
    }

    public bool FinishedStoreTutorial {
        // Owning the item counts too, but only after Init has given an inventory.
        get { return _finishedStoreTutorial || (_inventory != null && _inventory.Get(_storeTutorialItem) != null); }
    }

    public void Init(PlayerInventory inventory) {
        _inventory = inventory;
        UpdateTutorialIsOver();
    }

    public void CombatEnd(bool victory, bool invictus) {
        if (victory) {
            _firstPlay = false;
            // Losses neither count nor end the first play.
            _combatsWon++;
        }
        UpdateTutorialIsOver();
    }

    private void UpdateTutorialIsOver() {
        _tutorialIsOver = FinishedStoreTutorialAtCombat && FinishedStoreTutorial;
    }

    public void Save(SaveObject saveObject, SaveDocument document) {
        saveObject["FirstPlay"] = _firstPlay;
        saveObject["CombatsWon"] = _combatsWon;
        // The derived value is saved, so the step stays finished even if the item is later gone.
        saveObject["FinishedStoreTutorial"] = FinishedStoreTutorial;
    }

    public void Load(SaveObject saveObject, SaveDocument document) {
        if (saveObject == null) {
            // A missing node loads as defaults: first play, no wins, store tutorial not finished.
            saveObject = new SaveObject();
        }
        _firstPlay = saveObject.GetBool("FirstPlay", true);
        _combatsWon = saveObject.GetInt("CombatsWon", 0);
        _finishedStoreTutorial = saveObject.GetBool("FinishedStoreTutorial", false);
        UpdateTutorialIsOver();
    }
}
