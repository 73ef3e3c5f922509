using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game-event messages from the game's server, each valid between its start and end dates.
/// Which were shown is kept across launches.
/// </summary>
public class TimedEventManager : MonoBehaviour {

    private const string PLAYERPREFS_DISPLAYED = "DisplayedGameEvents";

    public string _gameEventsUrl;
    public System.Action EventGameEventsDownloaded;

    private List<TimedMessage> _messages = new List<TimedMessage>();

    public void StartDownloadGameEvents() {
        StartCoroutine(DownloadGameEvents());
    }

    private IEnumerator DownloadGameEvents() {
        WWW www = new WWW(_gameEventsUrl);
        yield return www;
        // On an error the previous messages are kept and no event is raised.
        if (www.error != null) {
            Debug.Log("Game events not downloaded: " + www.error);
            yield break;
        }
        // System.Text.Json matches property names case-sensitively by default and expects ISO 8601
        // dates.
        _messages = JsonSerializer.Deserialize<List<TimedMessage>>(www.text);
        if (EventGameEventsDownloaded != null) {
            EventGameEventsDownloaded();
        }
    }

    public List<TimedMessage> GetAllMessages() {
        return _messages;
    }

    public bool IsValid(TimedMessage message) {
        DateTime now = DateTime.Now;
        // Local time; the start is inclusive and the end exclusive.
        return message.StartDate <= now && now < message.EndDate;
    }

    public bool MessageWasDisplayed(string id) {
        return DisplayedIds().Contains(id);
    }

    public void MarkMessageAsDisplayed(string id) {
        List<string> displayed = DisplayedIds();
        if (!displayed.Contains(id)) {
            displayed.Add(id);
            // Ids are stored one per line, so an id must not contain a newline.
            PlayerPrefs.SetString(PLAYERPREFS_DISPLAYED, string.Join("\n", displayed.ToArray()));
            // Written to disk at once rather than waiting for Unity to save on quit.
            PlayerPrefs.Save();
        }
    }

    private List<string> DisplayedIds() {
        // RemoveEmptyEntries makes an unset or empty value an empty list.
        return new List<string>(PlayerPrefs.GetString(PLAYERPREFS_DISPLAYED, string.Empty).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }
}
