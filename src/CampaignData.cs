/*
 * An asset listing the campaign's leagues; its default empty array makes walks over the leagues
 * yield nothing.
 */
using UnityEngine;

public class CampaignData : ScriptableObject {

    public League[] _leagues = new League[0];

    public League[] Leagues {
        get { return _leagues; }
    }
}
