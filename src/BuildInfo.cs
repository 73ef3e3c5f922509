/*
 * A serializable holder for the app version string, exposed read-only.
 */
using System;

[Serializable]
public class BuildInfo {

    public string _appVersion;

    public string AppVersion {
        get { return _appVersion; }
    }
}
