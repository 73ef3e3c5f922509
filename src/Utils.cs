using UnityEngine;

public static class Utils {

    public static void ResetXform(Transform t) {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>Runs the action when the button is tapped.</summary>
    public static void AddTapDelegate(UIButton button, System.Action onTap) {
        button.AddInputDelegate(delegate(ref POINTER_INFO ptr) {
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
                onTap();
            }
        });
    }

    /// <summary>Back from a menu: to enemy selection while a tournament is under way, else to the league menu.</summary>
    public static void GoBack(System.Action toEnemySelection, System.Action toLeagueMenu) {
        System.Action back = GameObject.Find("LeagueManager").GetComponent<LeagueManager>().IsUnfinishedTournament() ? toEnemySelection : toLeagueMenu;
        if (back != null) {
            back();
        }
    }

    public static iPhoneGeneration GetIphoneGeneration() {
        return iPhone.generation;
    }
}
