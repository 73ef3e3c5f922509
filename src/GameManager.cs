/*
 * Builds the item database and player profile in Awake, loads or creates the save, then drives a
 * screen state machine. GotoState only queues a target. LateUpdate applies it, OnStateChanged
 * loads that state's scenes, and OnLevelWasLoaded calls OnEnterState once loading is done, which
 * points the screen controller's callbacks back into this class. Saves are either deferred through
 * Save, which sets a flag flushed in the next LateUpdate, or written at once by SaveImmediately as
 * one document with four tagged sections. Each frame it also syncs the wallet and purchases, maps
 * gamepad keys in combat and routes back keys to the active screen. Ad, review and notification
 * prompts hang off state entry and downloads.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Other code reaches this object through Instance. The profile, item database and current state
/// live here and are handed to each screen controller when its state is entered.
/// </summary>
public class GameManager : MonoBehaviour {

    /// <summary>
    /// INTRO and RESUME_TOURNAMENT_CHECK load no scene in OnStateChanged. RESUME_TOURNAMENT_CHECK
    /// only decides which screen state to queue next, while each remaining state maps to one scene
    /// load.
    /// </summary>
    public enum State {
        INTRO,
        RESUME_TOURNAMENT_CHECK,

        LEAGUE_SELECT,
        STORE,
        ENEMY_SELECT,
        PLAYER_STATUS,
        COMBAT,
    }

    /// <summary>
    /// Inspector-set pairing of a state with the clip PlayStateTransitionSound plays when that
    /// state is applied.
    /// </summary>
    [System.Serializable]
    public class StateTransitionSounds {
        public State _state;
        public AudioClip _onEnter;

        public State State {
            get {
                return _state;
            }
        }

        public AudioClip OnEnter {
            get {
                return _onEnter;
            }
        }
    }

    // Managers
    public SceneManager _sceneManager;
    public LeagueManager _leagueManager;
    public TipManager _tipManager;
    public TutorialManager _tutorialManager;
    public AchievementsManager _achievementsManager;
    public TimedEventManager _timedEventManager;

    // Tables
    public LevelTable _levelTable;
    public DefaultItemsTable _defaultItemsTable;
    public PlayerStatsTable _playerStatsTable;
    public FansBonusTable _fansBonusTable;
    /// <summary>
    /// Real time at which the app last went to background. ApplicationStateChanged subtracts it on
    /// return to decide whether to restart.
    /// </summary>
    private float _pauseStartTime;

    /// <summary>
    /// Seconds spent in background, outside combat, after which returning triggers
    /// AppManager.RestartIfNeeded; debug builds use the shorter value below. Example: background at
    /// 100 s and return at 170 s gives 70, above 60, so a release build restarts, while a 50 s
    /// absence would not.
    /// </summary>
    public float _pauseRestartMinimumTime = 60f;
    public float _developmentPauseRestartMinimumTime = 10f;

    // Store Initial Item
    private string _storeInitialItemId = string.Empty;
    /// <summary>
    /// Store focus for the next STORE entry, paired with _storeInitialItemId above. GoToStore
    /// clears both, and each GoTo*InStore helper sets one and clears the other. OnEnterState hands
    /// both to the store controller.
    /// </summary>
    private string _storeInitialCategoryId = string.Empty;

    // All Item database
    public ItemDataList[] _itemDataList;
    private ItemDatabase _itemDatabase;
    /// <summary>
    /// Subscription items taken from the store database and sorted by their store Order. Built in
    /// Awake and scanned by syncgWallet.
    /// </summary>
    private List<ItemData> _subscriptionsList;

    // Initialization
    public SaveDocumentAsset _initialGameSave;

    // Sounds
    public StateTransitionSounds[] _stateTransitionsSounds;

    // Private variables
    private PlayerProfile _playerProfile;
    public PlayerProfile PlayerProfile {
        get {
            return _playerProfile;
        }
    }

    // States
    private State _currentState;
    private State _previousState;
    /// <summary>
    /// _nextState and _changeState form a one-slot queue. GotoState fills them and LateUpdate
    /// consumes them, so a second accepted GotoState in the same frame overwrites the first target.
    /// </summary>
    private State _nextState;
    private bool _changeState;
    /// <summary>
    /// Set by Save and cleared by LateUpdate after one SaveImmediately, so several Save calls in
    /// one frame write the file once.
    /// </summary>
    private bool _savePending;

    /// <summary>
    /// Android Configuration object cached by XperiaConfigInit and polled by
    /// CheckForPhoneSlideStatus.
    /// </summary>
    private static AndroidJavaObject currentConfig;

    public State CurrentState {
        get {
            return _currentState;
        }
    }
    /// <summary>
    /// Stays true until HandlePlayHaven handles the first state other than INTRO. It gates the
    /// launch-only ad placement and the prestitial popup.
    /// </summary>
    private bool _launch  = true;

    /// <summary>
    /// EventBeforeEnterState fires before the per-state setup in OnEnterState. EventOnEnterState
    /// fires after it, once the ad and prestitial checks have run.
    /// </summary>
    public System.Action<State> EventBeforeEnterState;
    public System.Action<State> EventOnEnterState;

    // GWallet SyncGWallet
    private List<string> subscribedIDs = new List<string>();

    public BGMData _defaultGameplayBGM;
    public BGMData _defaultLeagueBGM;
    public BGMData _defaultEnemyBGM;

    public int _softCurrencyValueToRestore;
    public int _hardCurrencyValueToRestore;

    private static GameManager _instance;
    private bool _isXperiaPlay;
    private static string dataPath = null;

    string _androidKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    /// <summary>
    /// Searches the scene with FindObjectOfType whenever the cached reference is null or its Unity
    /// object has been destroyed, then caches the result. Returns null if no GameManager exists.
    /// </summary>
    public static GameManager Instance {
        get {
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Handles a string message sent to this object. Only "EnterForeground" is acted on: it asks
    /// AppManager to restart if needed, unless a fight is in progress.
    /// </summary>
    void OnApplicationEvent(string message) {

        if (message == "EnterForeground") {
            if (_currentState != State.COMBAT && AppManager.Instance != null) {
                AppManager.Instance.RestartIfNeeded();
            }
        }
    }

    /// <summary>
    /// Nothing runs on pause. On resume it refreshes Tapjoy points once the wrapper reports
    /// initialization, and it reconciles the wallet when GWallet is available.
    /// </summary>
    void OnApplicationPause(bool paused) {

        Debug.Log("[TJ] GameManager.OnApplicationPause paused=" + paused + " TapjoyManagerWrapper.tapjoyInit=" + TapjoyManagerWrapper.tapjoyInit);

        if (!paused && TapjoyManagerWrapper.tapjoyInit) {
            Debug.Log("[TJ] calling Tapjoy getpoints()");
            TapjoyAndroid.getTapPoints();
        }

        if (!paused && GWallet.Available()) {
            syncgWallet();
        }
    }

    /// <summary>
    /// Timestamps the move to background. On return outside combat, it restarts through AppManager
    /// only when the elapsed real time exceeds the threshold for the current build type.
    /// </summary>
    void ApplicationStateChanged(bool enterBackround) {

        if (enterBackround) {
            _pauseStartTime = Time.realtimeSinceStartup;
        }
        else {
            if (_currentState != State.COMBAT) {
                if (Time.realtimeSinceStartup - _pauseStartTime > (Debug.isDebugBuild ? _developmentPauseRestartMinimumTime : _pauseRestartMinimumTime) && AppManager.Instance != null) {
                    AppManager.Instance.RestartIfNeeded();
                }
            }
        }
    }

    //
    // Events
    //

    #region GameManager

    /* Processes IAP towards a given pid */
    public void HandleAsyncIAP(string pid) {

        // Credits a purchase that completed outside the normal buy flow. The store entry's Android
        // IAP id is trimmed and lower-cased before comparison but pid is not, so pid must already
        // be in that form to match. A matching non-currency item is passed over and the search
        // goes on. The first currency match adds both soft and hard currency, writes the profile
        // at once and shows an alert. With no match, nothing is saved or shown.
        bool finalized = false;

        foreach (StoreData d in this.StoreDatabase) {

            if (d.IapCost.IsValid() && d.IapCost.IapIdAndroid.Trim().ToLower() == pid)
            {
                if (d.ItemData is ItemCurrency) {
                    ItemCurrency ic = d.ItemData as ItemCurrency;
                    PlayerProfile.AddSoftCurrency(ic.SoftCurrency);
                    PlayerProfile.AddHardCurrency(ic.HardCurrency, pid + " - async");
                    finalized = true;
                    break;
                }

            }
        }

        if (finalized)
        {
            SaveImmediately();
            ShowAlertWithTitleMessageAndButton("Purchased", "Your previous purchase has been restored.", "OK");
        }
    }

    /// <summary>
    /// Called every frame from LateUpdate, on resume and from StartGame. It returns early while the
    /// wallet is unavailable or before the profile exists. Change is detected in two ways: the
    /// profile's own flag after transfer, and a scan for any plan now subscribed that is not yet in
    /// subscribedIDs. Open screens are told to refresh, and any change queues a deferred Save that
    /// LateUpdate writes on the following frame.
    /// </summary>
    public void syncgWallet() {
        if (!GWallet.Available() || _playerProfile == null)
            return;

        // Balança o magic wallet contra o cache do device (tem que ir la no server)
        _playerProfile.transfer();

        // Vê se mudaram inventário OU subscriptions
        bool inventoryChanged = _playerProfile.gwalletIsChanged();
        bool subscriptionsChanged = false;

        // Varre o array de subscriptions do Game Manager
        foreach (ItemData id in _subscriptionsList) {
            ItemSubscription isub = id as ItemSubscription;

            if (subscribedIDs.Contains(isub.SubscriptionID)) {
                continue;
            }

            // One newly subscribed plan is enough to trigger the full rebuild below, so the scan
            // stops there. A plan that stops being subscribed does not set the flag in this scan.
            if (GWallet.isSubscriberToPlan(isub.SubscriptionID)) {
                subscriptionsChanged = true;
                break;
            }
        }

        // Se nenhum dos dois mudou, acaba logo
        if (!inventoryChanged && !subscriptionsChanged) {
            return;
        }

        // Se subscriptions mudou, refaz a lista
        if (subscriptionsChanged) {
            // The list is cleared and refilled from every plan, so IDs that are no longer
            // subscribed drop out during this rebuild.
            subscribedIDs.Clear();
            foreach (ItemData id in _subscriptionsList) {
                ItemSubscription isub = id as ItemSubscription;
                if (GWallet.isSubscriberToPlan(isub.SubscriptionID)) {
                    subscribedIDs.Add(isub.SubscriptionID);
                }
            }
        }

        // Localis o StoreController e avisa base nas mudanças
        GameObject sc = GameObject.Find("StoreController");
        // Screens are found by object name. When the store or enemy selection is not loaded, its
        // refresh is skipped, but the save at the end still happens.
        if (sc != null) {
            StoreController stc = sc.GetComponent<StoreController>();

            // Inventory Feedback
            if (inventoryChanged) {
                stc.PlayerStatsChanged();
            }

            // Subscriptions Feedback
            if (subscriptionsChanged) {
                stc.DecideOffer();
                stc.RefreshList();
            }
        }

        // Tenta localizar o LeagueMenu e avisa base nas mudanças
        if (inventoryChanged) {
            GameObject enemySelectionObject = GameObject.Find("EnemySelectionController");
            if(enemySelectionObject != null) {
                EnemySelectionController esc = enemySelectionObject.GetComponent<EnemySelectionController>();

                // Inventory Feedback
                esc.UpdateCurrencies();
            }
        }

        if (inventoryChanged || subscriptionsChanged)
        {
            Save();
        }
    }

    /// <summary>
    /// Resolves the save location once through JNI and caches it in the static dataPath. It uses
    /// the current activity's app-private directory from getDir("etc", 0), with "savegame"
    /// appended.
    /// </summary>
    private static string SaveFilePath {
        get {
            if (dataPath == null) {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                        using (AndroidJavaObject paths = jo.Call<AndroidJavaObject>("getDir", new object[] { "etc", 0 })) {
                            dataPath = paths.Call<string>("getPath");
                        }
                    }
                }
            }

            return Path.Combine(dataPath, "savegame");
        }
    }

    #region Awake

    public BGMData DefaultGameplayBGM {
        get {
            return _defaultGameplayBGM;
        }
    }


    public BGMData DefaultLeagueBGM {
        get {
            return _defaultLeagueBGM;
        }
    }

    public BGMData DefaultEnemyBGM {
        get {
            return _defaultEnemyBGM;
        }
    }

    public int SoftCurrencyValueToRestore {
        get {
            return _softCurrencyValueToRestore;
        }
    }

    public int HardCurrencyValueToRestore {
        get {
            return _hardCurrencyValueToRestore;
        }
    }

    /// <summary>
    /// Removes the two notification handlers added in Awake, so the static events stop calling a
    /// destroyed manager.
    /// </summary>
    public void OnDestroy() {
        EtceteraManager.remoteNotificationReceived -= OnPushNotificationReceived;
        EtceteraTwoManager.localNotificationReceived -= OnLocalNotificationReceived;
    }

    /// <summary>
    /// Sends the expansion-file plan to Flurry only on the first run. The plan is stored under the
    /// same PlayerPrefs key, and a non-empty stored value marks it as reported. If obbPlan returns
    /// an empty string, the key stays empty and the event is sent again on the next launch.
    /// </summary>
    private void obbFlurry() {
        if (PlayerPrefs.GetString("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED") == string.Empty) {
            string androidOBBPlan = AppManager.Instance.obbPlan();
            PlayerPrefs.SetString("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED", androidOBBPlan);
            FlurryManager.Instance.LogEventWithParameters("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED", new Dictionary<string, string>() {
                    {"plan", androidOBBPlan}
                }, false);
            System.Console.WriteLine("OBB PLAN Reporting: Plan "+androidOBBPlan);
        }
        else {
            System.Console.WriteLine("OBB PLAN Reported, ignore ("+PlayerPrefs.GetString("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED")+")");
        }
    }

    /// <summary>
    /// Order matters here. The item database and subscription list must exist before the profile
    /// and BuyHelperFactory use StoreDatabase, and the profile must be built before Load fills it.
    /// Save only flags the result for writing in the first LateUpdate.
    /// </summary>
    public void Awake() {

        gameObject.AddComponent<GWalletBehavior>();

        GameObject tapjoyManagerObject = new GameObject("TapjoyAndroidManager");
        tapjoyManagerObject.AddComponent<TapjoyAndroidManager>();

        // Set before the item database is built and the save is loaded, since ItemEquippable holds
        // this mapping in a static member.
        ItemEquippable.StatToPower = _playerStatsTable.StatToPower;

        _itemDatabase = new ItemDatabase(_itemDataList);

        // Keeps only store entries whose item is a Subscription, orders them by the entry's Order
        // and keeps the ItemData. Example: entries with Order 3 and 1 put the Order 1 plan first.
        _subscriptionsList = this.StoreDatabase.Where(
            i => ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Subscription).OrderBy(
                i => i.Order).Select(
                    i => i.ItemData).ToList();

        // The scene manager hands its loading screen object to PrepareLoading so a tip can be
        // filled in.
        _sceneManager.EventPrepareLoading = PrepareLoading;

        _playerProfile = new PlayerProfile("Profile01",
            _levelTable,
            _defaultItemsTable,
            _playerStatsTable,
            _fansBonusTable,
            _timedEventManager);

        Load(); // Must load _playerProfile

        // Reseta alguns valores no perfil salvo que nao devem persistir entre power-offs
        _playerProfile.Launching();

        // salva alterações no perfil carregado
        Save();

        // Sets the shader level-of-detail cap per platform and GPU. The listed Android GPU names
        // get 450, any other Android GPU gets 350, and every platform other than Android and
        // iPhone gets 450. iPhone keeps the engine defaults, and every other branch turns
        // anti-aliasing off.
        switch (Application.platform) {

            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.Android:
                switch (SystemInfo.graphicsDeviceName) {
                    case "PowerVR SGX 543":
                    case "PowerVR SGX 540":
                    case "Mali-400 MP":
                    case "Adreno (TM) 220":
                    case "Adreno 220":
                    case "ULP GeForce":
                    case "NVIDIA Tegra":
                        Shader.globalMaximumLOD = 450;
                        QualitySettings.antiAliasing = 0;
                        break;
                    default:
                        Shader.globalMaximumLOD = 350;
                        QualitySettings.antiAliasing = 0;
                        break;
                }
                break;
            default:
                Shader.globalMaximumLOD = 450;
                QualitySettings.antiAliasing = 0;
                break;
        }

        // Runs on every platform. The device-model test inside decides whether slide polling
        // starts.
        XperiaConfigInit();
        // Receives the loaded and launched profile, so it must stay after Load and Launching.
        BuyHelperFactory.Instance.Init(_playerProfile, this.StoreDatabase);

        // Handlers are attached before stored notifications are restored below, and they are
        // detached in OnDestroy. The download callback is assigned, not added, so it replaces any
        // earlier one.
        EtceteraManager.remoteNotificationReceived += OnPushNotificationReceived;
        EtceteraTwoManager.localNotificationReceived += OnLocalNotificationReceived;
        _timedEventManager.EventGameEventsDownloaded = GameEventsDownloadedSucessful;

        EtceteraManager etc = FindObjectOfType(typeof(EtceteraManager)) as EtceteraManager;
        if (etc != null) {
            etc.restoreReceivedPushNotifications();
        }

        EtceteraTwoManager etc2 = FindObjectOfType(typeof(EtceteraTwoManager)) as EtceteraTwoManager;
        if (etc2 != null) {
            etc2.restoreReceivedLocalNotifications();
        }
    }

    /// <summary>
    /// Rebuilds the scheduled local notifications after each download. All of them are cleared
    /// first. Each message not yet displayed is then either shown now, when IsValid accepts it, and
    /// marked displayed so later downloads skip it, or scheduled for its StartDate with a launch
    /// button. Messages already displayed are neither shown nor rescheduled.
    /// </summary>
    void GameEventsDownloadedSucessful() {

        Etcetera2ManagerWrapper.Instance.ClearNotifications();

        List<TimedMessage> messages = _timedEventManager.GetAllMessages();

        foreach (TimedMessage timedMessage in messages) {

            if (!_timedEventManager.MessageWasDisplayed(timedMessage.Id)) {

                if (_timedEventManager.IsValid(timedMessage)) {
                    _timedEventManager.MarkMessageAsDisplayed(timedMessage.Id);
                    EtceteraManagerWrapper.Instance.ShowAlertWithTitleMessageAndButton(LocaleManager.GetString("gameEventMessageTitle"), timedMessage.Message, LocaleManager.GetString("gameEventMessageOkButton"));
                }
                else {
                    Etcetera2ManagerWrapper.Instance.AddNotification(timedMessage.Id, timedMessage.StartDate, timedMessage.Message, LocaleManager.GetString("gameEventScheduledMessageLaunchButton"));
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that waits one frame, then sets up purchasing and the expansion-file report. On
    /// iPhone with Game Center available but not signed in, StartGame waits for the authentication
    /// success or failure callback. In every other case it runs immediately.
    /// </summary>
    public IEnumerator Start() {
        yield return null;

        gameObject.AddComponent<IAPListenerScript>();

        CInAppPurchase.Init(new RemotePurchase.IAPDelegate(), _androidKey, gameObject.name);

        obbFlurry();

        if (Application.platform == RuntimePlatform.IPhonePlayer) {

            if (GameCenterControl.Instance.IsGameCenterAvailable() && !GameCenterControl.Instance.IsAuthenticated()) {

                GameCenterControl.Instance.Authenticate();
                GameCenterControl.Instance.PlayerAuthenticated += PlayerAuthenticated;
                GameCenterControl.Instance.PlayerFailedToAuthenticate += PlayerFailedToAuthenticate;
            }
            else {

                StartGame();
            }
        }
        else {
            StartGame();
        }
    }

    public void PlayerAuthenticated() {
        StartGame();
    }

    public void PlayerFailedToAuthenticate(string error) {
        StartGame();
    }

    /// <summary>
    /// Reconciles the wallet, then queues RESUME_TOURNAMENT_CHECK, which routes on to combat, enemy
    /// select or the league menu. GotoState drops the request while the scene manager is not ready
    /// to load.
    /// </summary>
    private void StartGame() {

        syncgWallet();
        Instance.GotoState(State.RESUME_TOURNAMENT_CHECK);

        // Start downloading the game events
        _timedEventManager.StartDownloadGameEvents();

        _tutorialManager.Init(_playerProfile.PlayerInventory);
    }
    #endregion

    #region OnLevelWasLoaded
    /// <summary>
    /// Entry setup for the current state is skipped while the scene manager still reports a load in
    /// progress. States that pass several scenes to GotoScene are therefore wired only after the
    /// load completes.
    /// </summary>
    public void OnLevelWasLoaded(int level) {
        if (!_sceneManager.IsLoadingScene()) {

            OnEnterState(_currentState);
        }
    }
    #endregion

    #region XperiaConfig

    public bool IsXperiaPlay {
        get {
            return _isXperiaPlay;
        }
    }

    /// <summary>
    /// Caches the current activity's resource configuration through JNI. It then flags the device
    /// when its model string contains the vendor name and one of two model codes, and starts slide
    /// polling only for that device.
    /// </summary>
    void XperiaConfigInit() {

        using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (var actObj = actClass.GetStatic<AndroidJavaObject>("currentActivity")) {
                currentConfig = actObj.Call<AndroidJavaObject>("getResources")
                    .Call<AndroidJavaObject>("getConfiguration");
            }
        }

        _isXperiaPlay = SystemInfo.deviceModel.Contains("Sony Ericsson")
                        && (SystemInfo.deviceModel.Contains("R800")
                            || SystemInfo.deviceModel.Contains("Z1i"));

        if (IsXperiaPlay) {
            StartCoroutine(CheckForPhoneSlideStatus());
        }
    }


    /// <summary>
    /// The navigation mask is read once, so the loop either never runs or polls every second for as
    /// long as the coroutine lives. It writes the shared UIManager.phoneControllerEnabled flag that
    /// LateUpdate and IndicateUpdate read.
    /// </summary>
    private IEnumerator CheckForPhoneSlideStatus() {
        int navCapabilities = currentConfig.Get<int>("navigation");

        // Check if the device has physical touch controls
        while ((navCapabilities & 2) > 0) {

            int nav = currentConfig.Get<int>("navigationHidden");
            // 0 -> does not have navigation buttons enabled
            // 1 -> Device with native controller, opened Native Keyboard
            // 2 -> Device with native controller, closed Native Keyboard

            if (nav == 2 || nav == 0) {
                UIManager.phoneControllerEnabled = false;
            }
            else {
                UIManager.phoneControllerEnabled = true;
            }

            yield return new WaitForSeconds(1); // just polling every one second
        }
    }
    #endregion

    /// <summary>
    /// A dodge, special or block hint shows only when physical controls are enabled, the player can
    /// perform that action now, and its GUI button is enabled. Potion, buff and stamina hints
    /// follow the controller flag alone. Does nothing when no CombatController object exists.
    /// </summary>
    public void IndicateUpdate(bool phoneController) {
        GameObject combatController = GameObject.Find("CombatController");
        if (combatController == null) {
            return;
        }

        CombatController CC = combatController.GetComponent<CombatController>();
        InputController IC = CC.InputControllerWrapper;
        GuiController GUIC = IC.getGuiController();

        CC.DodgeLeftIndicator.GetComponent<MeshRenderer>().enabled = phoneController && CC.PlayerControllerWrapper.CanHandleDodge && GUIC._isDodgeLeftEnabled;
        CC.DodgeRightIndicator.GetComponent<MeshRenderer>().enabled = phoneController && CC.PlayerControllerWrapper.CanHandleDodge && GUIC._isDodgeRightEnabled;
        CC.SpecialIndicator.GetComponent<MeshRenderer>().enabled = phoneController && CC.PlayerControllerWrapper.CanHandleSpecialAttack && GUIC._isSpecialAttackEnabled;
        CC.BlockButtonIndicator.GetComponent<MeshRenderer>().enabled = phoneController && CC.PlayerControllerWrapper.CanHandleBlock && GUIC._isBlockEnabled;

        CC.PotionIndicator.GetComponent<MeshRenderer>().enabled = phoneController;
        CC.BuffIndicator.GetComponent<MeshRenderer>().enabled = phoneController;
        CC.StaminaIndicator.GetComponent<MeshRenderer>().enabled = phoneController;

    }

    //
    // Utils
    //
    private AndroidJavaClass _utils;

    /// <summary>
    /// Creates the Java helper class on first access and reuses it afterwards.
    /// </summary>
    public AndroidJavaClass utils {
        get {
            if (_utils == null) _utils = new AndroidJavaClass("com.zenmetor.unity.Utils");

            return _utils;
        }
    }

    public void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonTitle) {
        AJavaTools.ShowAlert("EtceteraManagerWrapper", title, message, buttonTitle, string.Empty);
    }
    #endregion
    #region LateUpdate
    /// <summary>
    /// Runs the per-frame work in a fixed order: apply a queued state change, flush a pending save,
    /// sync the wallet and purchases, then drive combat input and back keys. syncgWallet runs after
    /// the flush, so a save it requests is written on the next frame.
    /// </summary>
    void LateUpdate() {

        if (_changeState) {
            _changeState = false;
            // Recorded only when a change is applied, so it names the state that was current just
            // before the latest applied transition.
            _previousState = _currentState;
            _currentState = _nextState;
            OnStateChanged(_currentState);
        }

        if (_savePending) {
            _savePending = false;
            SaveImmediately();
        }

        syncgWallet();
        CInAppPurchase.SyncTransactions();

        CombatController combatController = null;
        GameObject combatControllerObj = GameObject.Find("CombatController");
        if (combatControllerObj != null) {
            combatController = combatControllerObj.GetComponent<CombatController>();
        }

        // Gamepad handling needs both a finished load and a CombatController in the scene.
        if (!_sceneManager.IsLoadingScene()
            && combatController != null) {
            if (_currentState == State.COMBAT) {
                // While the fight runs unpaused, the cursor is hidden and reset. While paused, it
                // is shown and moved by the gamepad, but only once the tutorial is over.
                if (combatController.IsNotPaused()) {
                    combatController._cursorbutton.GetComponent<MeshRenderer>().enabled = false;
                    UIManager.ResetCursor();

                }
                else {
                    if (TutorialManager.TutorialIsOver) {
                        combatController._cursorbutton.GetComponent<MeshRenderer>().enabled = true;
                        UIManager.UpdateXPeriaButtonCursor(combatController._cursorbutton);
                    }
                }
                IndicateUpdate(UIManager.phoneControllerEnabled);
            }

            if (UIManager.phoneControllerEnabled && _currentState == State.COMBAT) {
                // This else-if chain forwards at most one press or release per frame. Buttons 1
                // and 3 dodge left and right, 0 blocks, 2 triggers the special attack, Pause opens
                // the potion menu and Return pauses.
                if (Input.GetKeyDown("joystick button 1")) {
                    combatController.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Left, true);
                }
                else if (Input.GetKeyUp("joystick button 1")) {
                    combatController.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Left, false);
                }
                else if (Input.GetKeyDown("joystick button 3")) {
                    combatController.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Right, true);
                }
                else if (Input.GetKeyUp("joystick button 3")) {
                    combatController.InputControllerWrapper.DodgePressed(CombatEnums.DodgeDirection.Right, false);
                }
                else if (Input.GetKeyDown("joystick button 0")) {
                    combatController.InputControllerWrapper.BlockPressed(true);
                }
                else if (Input.GetKeyUp("joystick button 0")) {
                    combatController.InputControllerWrapper.BlockPressed(false);
                }
                else if (Input.GetKeyDown("joystick button 2")) {
                    combatController.InputControllerWrapper.SpecialAttack(true);
                }
                else if (Input.GetKeyUp("joystick button 2")) {
                    combatController.InputControllerWrapper.SpecialAttack(false);
                }
                else if (Input.GetKeyDown(KeyCode.Pause)) {
                    combatController.InputControllerWrapper.PotionMenu(true);
                }
                else if (Input.GetKeyUp(KeyCode.Pause)) {
                    combatController.InputControllerWrapper.PotionMenu(false);
                }
                else if (Input.GetKeyDown(KeyCode.Return)) {
                    combatController.InputControllerWrapper.Pause(true);
                }
                else if (Input.GetKeyUp(KeyCode.Return)) {
                    combatController.InputControllerWrapper.Pause(false);
                }
            }
        }

        // A Menu release in combat goes to the fight's back handler with false. Otherwise, an
        // Escape or joystick button 3 release is routed per screen below.
        if (Input.GetKeyUp(KeyCode.Menu) && !_sceneManager.IsLoadingScene()) {

            if (_currentState == State.COMBAT && combatController != null) {
                combatController.BackKey(false);
            }
        }
        else {
            // The body runs at most once, because every path ends in a break. If TryCloseCurrent
            // closes an open popup, that consumes the key before any screen handling.
            while ((Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp("joystick button 3")) && !_sceneManager.IsLoadingScene()) {
                if (PopupManager.Instance.TryCloseCurrent()) {
                    break;
                }

                switch (_currentState) {
                    case State.STORE:
                        GameObject sc = GameObject.Find("StoreController");
                        if (sc != null) {
                            StoreController stc = sc.GetComponent<StoreController>();
                            stc.BackKey();
                        }
                        break;
                    case State.ENEMY_SELECT:
                        GameObject esc = GameObject.Find("EnemySelectionController");
                        if (esc != null) {
                            EnemySelectionController enemySelectionController = esc.GetComponent<EnemySelectionController>();
                            GameObject optionsObject = enemySelectionController._optionsPanel;
                            if (optionsObject.active) {
                                optionsObject.GetComponent<OptionsController>().BackKey();
                            }
                            else {
                                // So pode sair do jogo apos passar o tutorial loja de combate
                                if (_tutorialManager.FinishedStoreTutorialAtCombat) {
                                    // Both quit handlers are subscribed here, and each handler
                                    // removes both, so either answer leaves no subscription
                                    // behind.
                                    WindowManager.Instance.CloseAllWindows();
                                    PopupManager.Instance.EventPopupConfirmed += QuitConfirmed;
                                    PopupManager.Instance.EventPopupNotConfirmed += QuitNotConfirmed;
                                    PopupManager.Instance.ShowConfirmationPopup("Quit", "Are you sure?", PopupManager.PopupType.Big, "Yes", "No");
                                    PopupManager.Instance.BringToTop();
                                }
                            }
                        }
                        break;
                    case State.LEAGUE_SELECT:
                        LeagueMenuController lmc = GameObject.Find("LeagueMenu").GetComponent<LeagueMenuController>();

                        WindowManager.Instance.CloseAllWindows();
                        PopupManager.Instance.EventPopupConfirmed += QuitConfirmed;
                        PopupManager.Instance.EventPopupNotConfirmed += QuitNotConfirmed;
                        PopupManager.Instance.ShowConfirmationPopup("Quit", "Are you sure?", PopupManager.PopupType.Big, "Yes", "No");
                        PopupManager.Instance.BringToTop();
                        break;
                    case State.PLAYER_STATUS:
                        GameObject statsObject = GameObject.Find("StatsController");
                        if (statsObject != null) {
                            StatsController stc = statsObject.GetComponent<StatsController>();
                            stc.Back();
                        }
                        break;
                    case State.COMBAT:
                        GameObject combatObject = GameObject.Find("CombatController");
                        if (combatObject != null) {
                            combatController = combatObject.GetComponent<CombatController>();
                            GameObject pauseObject = combatController._pauseOverlay._optionsObject;
                            OptionsController optionsController = pauseObject.GetComponentInChildren<OptionsController>();
                            // Combat priority: an open options panel takes the key first. Next, an
                            // Escape release or a paused fight goes to BackKey(true). Otherwise,
                            // during a stage transition, a button 3 release skips the stage.
                            if (optionsController != null && optionsController.gameObject.active) {
                                optionsController.BackKey();
                            }
                            else if (Input.GetKeyUp(KeyCode.Escape) || !combatController.IsNotPaused()) {
                                combatController.BackKey(true);
                            }
                            else if (combatController._stageTransition && Input.GetKeyUp("joystick button 3")) {
                                combatController.SkipStage();
                            }
                        }
                        break;
                }
                break;
            }
        }
    }

    private void QuitNotConfirmed() {
        PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
    }

    private void QuitConfirmed() {
        PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
        AppManager.Instance.Quit();
    }

    #endregion

    #region Manage State
    /// <summary>
    /// Requests are dropped when the scene manager cannot load yet or the target is already
    /// current. Accepted requests flush PlayerPrefs and take effect in the next LateUpdate, and the
    /// last one accepted in a frame wins.
    /// </summary>
    public void GotoState(State state) {
        if (_sceneManager.ReadyToLoadScene() && _currentState != state) {
            // Force to save pending changes before change state
            PlayerPrefs.Save();

            _nextState = state;
            _changeState = true;
        }
    }

    /// <summary>
    /// Plays the transition clip, then either loads the state's scenes or, for
    /// RESUME_TOURNAMENT_CHECK, picks the next state. Controller wiring waits for OnEnterState once
    /// loading finishes.
    /// </summary>
    private void OnStateChanged(State state) {
        PlayStateTransitionSound(state);

        switch (state) {
            case State.INTRO:
                break;
            // On first play, HP is set to base, tournament 0 of league 0 and set 0 is selected,
            // and the game goes straight to combat. An unfinished tournament resumes at enemy
            // select with HP unchanged; otherwise HP is refilled and the league menu opens. Each
            // nested GotoState is accepted because _currentState already equals
            // RESUME_TOURNAMENT_CHECK.
            case State.RESUME_TOURNAMENT_CHECK:
                if (_tutorialManager.FirstPlay) {
                    _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
                    _leagueManager.OnTournamentSelection(0, 0, 0);
                    GotoState(State.COMBAT);
                }
                else if (_leagueManager.IsUnfinishedTournament()) {
                    GotoState(State.ENEMY_SELECT);
                }
                else {
                    _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
                    GotoState(State.LEAGUE_SELECT);
                }
                break;
            case State.LEAGUE_SELECT:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.DONT_UNLOAD_CURRENT, "leagueMenuScene");
                break;

            case State.ENEMY_SELECT:
                // Enemy select and combat also load the current tier's arena scene next to their
                // own, and only combat uses the full loading indication.
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "enemySelectionScene", _leagueManager.GetCurrentTier().Arena.Scene);
                break;
            case State.COMBAT:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.FULL_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "combatScene", _leagueManager.GetCurrentTier().Arena.Scene);
                break;
            case State.STORE:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "storeScene");
                break;
            case State.PLAYER_STATUS:
                _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "statsScene");
                break;
        }
    }

    /// <summary>
    /// Each screen state first closes windows and sets the popup delegates to null, which drops
    /// every earlier subscriber, the quit handlers included. It then finds its controller by object
    /// name and points the controller's callbacks back at this class. The lookups use GetComponent
    /// directly on Find results, so the named object must exist in the loaded scene.
    /// </summary>
    private void OnEnterState(State state) {

        if (EventBeforeEnterState != null) {
            EventBeforeEnterState(state);
        }

        switch (state) {
            case State.INTRO:
                break;
            case State.LEAGUE_SELECT:

                // Ensure all popups are closed
                WindowManager.Instance.CloseAllWindows();
                PopupManager.Instance.EventPopupConfirmed = null;
                PopupManager.Instance.EventPopupNotConfirmed = null;
                PopupManager.Instance.EventPopupClosed = null;

                // Entering the league menu abandons the current tournament and writes the save at
                // once.
                _leagueManager.ResetCurrentTournament();

                SaveImmediately();

                LeagueMenuController leagueMenuController = GameObject.Find("LeagueMenu").GetComponent<LeagueMenuController>();
                leagueMenuController.Init(_leagueManager.GetLeagues(), _leagueManager.CurrentLeagueIndex, _playerProfile);
                leagueMenuController.OnTournamentSelectionDelegate = OnTournamentSelection;

                // Add default Selection Music
                SoundManager.Instance.PlayBGM(_defaultLeagueBGM.BackgroundMusicLabel, 0.7f);

                break;
            case State.ENEMY_SELECT:

                // Ensure all popups are closed
                WindowManager.Instance.CloseAllWindows();
                PopupManager.Instance.EventPopupConfirmed = null;
                PopupManager.Instance.EventPopupNotConfirmed = null;
                PopupManager.Instance.EventPopupClosed = null;


                _leagueManager.ResetTournamentEnd();

                EnemySelectionController enemySelectionController = GameObject.Find("EnemySelectionController").GetComponent<EnemySelectionController>();
                enemySelectionController.Init(_playerProfile, _leagueManager.GetCurrentTier(), _leagueManager.GetTournamentProgression());
                enemySelectionController.EventOnCombatSelected = OnCombatSelected;
                enemySelectionController.EventGoToItemInStore = GoToItemInStore;
                enemySelectionController.EventGoToCategoryInStore = GoToCategoryInStore;
                enemySelectionController.EventGoToLeagueMenu = OnGoToLeagueMenu;

                // Add default Selection Music
                SoundManager.Instance.PlayBGM(_defaultEnemyBGM.BackgroundMusicLabel, 0.7f);


                break;
            case State.COMBAT:

                // Ensure all popups are closed
                WindowManager.Instance.CloseAllWindows();
                PopupManager.Instance.EventPopupConfirmed = null;
                PopupManager.Instance.EventPopupNotConfirmed = null;
                PopupManager.Instance.EventPopupClosed = null;

                CombatController cc = GameObject.Find("CombatController").GetComponent<CombatController>();
                cc.EventOnCombatEnd = OnCombatEnd;
                cc.EventOnGoToEnemySelection = OnGoToEnemySelection;
                cc.EventOnGoToLeagueMenu = OnGoToLeagueMenu;
                cc.EventOnGoToStatsMenu = OnGoToStats;
                // StartingHp is captured before Init so that OnCombatEnd can roll HP back on
                // defeat or carry it forward on victory.
                _playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.Hp;
                cc.Init(_playerProfile, _leagueManager.GetCombatData(), _leagueManager.GetCurrentTournament(), _leagueManager.GetRewardFactor(), _tutorialManager.FinishedStoreTutorial);

                _achievementsManager.ResetCombatValues();

                // Music priority is the enemy's soundtrack, then its fight style's, then the
                // arena's, else the default gameplay track. A label not registered with
                // SoundManager logs an error and starts no new track.
                string backgroundMusicLabel = _defaultGameplayBGM.BackgroundMusicLabel;

                if (_leagueManager.GetCombatData().EnemyData.SoundTrack != null) {
                    backgroundMusicLabel = _leagueManager.GetCombatData().EnemyData.SoundTrack.BackgroundMusicLabel;
                }
                else if (_leagueManager.GetCombatData().EnemyData.EnemyFightStyle.SoundTrack != null) {
                    backgroundMusicLabel = _leagueManager.GetCombatData().EnemyData.EnemyFightStyle.SoundTrack.BackgroundMusicLabel;
                }
                else if (_leagueManager.GetCurrentTier().Arena.SoundTrack != null) {
                    backgroundMusicLabel = _leagueManager.GetCurrentTier().Arena.SoundTrack.BackgroundMusicLabel;
                }

                if (SoundManager.Instance.BGMExists(backgroundMusicLabel)) {
                    SoundManager.Instance.PlayBGM(backgroundMusicLabel, 0.7f);
                }
                else {
                    Debug.LogError("Wrong BGM Data for item: " + backgroundMusicLabel + ". Probably not registered on BGMList.", SoundManager.Instance);
                }

                break;
            case State.STORE:

                // Ensure all popups are closed
                WindowManager.Instance.CloseAllWindows();
                PopupManager.Instance.EventPopupConfirmed = null;
                PopupManager.Instance.EventPopupNotConfirmed = null;
                PopupManager.Instance.EventPopupClosed = null;

                StoreController sc = GameObject.Find("StoreController").GetComponent<StoreController>();
                sc.EventGoToLeagueMenu = OnGoToLeagueMenu;
                sc.EventGoToEnemySelection = OnGoToEnemySelection;
                sc.EventPlayerStats = OnGoToStats;
                sc.Init(_playerProfile, this.StoreDatabase, _leagueManager.GetCurrentLeague().LeagueMenuBackground, _leagueManager.TournamentEnd);


                //## FTUE ## Passa no parametro a lista de itens a serem colocados no carousel da loja
                sc.SetInitialItem(_storeInitialItemId);
                //## FTUE ## Passa no parametro o id da categoria na qual o carousel tem que comecar
                sc.SetInitialCategory(_storeInitialCategoryId);

                break;
            case State.PLAYER_STATUS:

                // Ensure all popups are closed
                WindowManager.Instance.CloseAllWindows();
                PopupManager.Instance.EventPopupConfirmed = null;
                PopupManager.Instance.EventPopupNotConfirmed = null;
                PopupManager.Instance.EventPopupClosed = null;

                StatsController stc = GameObject.Find("StatsController").GetComponent<StatsController>();
                stc.EventGoToLeagueMenu = OnGoToLeagueMenu;
                stc.EventGoToEnemySelection = OnGoToEnemySelection;
                stc.EventOnGoToStore = GoToStore;
                stc.EventGoToItemInStore = GoToItemInStore;
                stc.Init(_playerProfile, _leagueManager.GetCurrentLeague().StatsMenuBackground, _leagueManager.GetCurrentLeague().LeagueEnvironmentMap, _leagueManager.TournamentEnd);

                break;
        }

        // ShowPrestitial must run before HandlePlayHaven, because HandlePlayHaven clears _launch
        // after the first non-INTRO entry.
        ShowPrestitial(state);
        HandlePlayHaven(state);

        // Call the "state" subscribers
        if (EventOnEnterState != null) {
            EventOnEnterState(state);
        }
    }

    private void OnGoToStats() {
        GotoState(GameManager.State.PLAYER_STATUS);
    }

    /// <summary>
    /// Both potion flags reset whatever the outcome. A victory carries current HP forward as the
    /// next StartingHp. A defeat rolls HP back to StartingHp, a quit also abandons the tournament,
    /// and a tutorial defeat bumps the counter PlayHavenCase2Defeats checks. _fromDefeat stays set
    /// until the next HandlePlayHaven, and both branches save at once.
    /// </summary>
    private void OnCombatEnd(bool victory, bool invictus, bool quit) {

        // Solved issue: MOD-EQUIP_END-017
        PlayerProfile.StaminaPotionUsed = false;
        PlayerProfile.AttackPotionUsed = false;

        if (victory) {
            PlayerProfile.PlayerConfig.Stats.StartingHp = PlayerProfile.PlayerConfig.Stats.Hp;
            _leagueManager.CombatVictory(invictus);
            _tutorialManager.CombatEnd(victory, invictus);

            SaveImmediately();
        }
        else {
            PlayerProfile.PlayerConfig.Stats.Hp = PlayerProfile.PlayerConfig.Stats.StartingHp;
            _leagueManager.CombatDefeat();
            if (quit) {
                _leagueManager.ResetCurrentTournament();
            }
            _tutorialManager.CombatEnd(victory, invictus);

            if (_leagueManager.IsInTutorial) {
                _playerProfile.TimesDefeatedOnTutorial++;
            }

            _fromDefeat = true;

            SaveImmediately();
        }
    }

    private void OnGoToEnemySelection() {
        GotoState(State.ENEMY_SELECT);
    }

    private void OnGoToLeagueMenu() {
        GotoState(State.LEAGUE_SELECT);
    }

    /// <summary>
    /// The selection is stored on the league manager before the state is queued, since entering
    /// enemy select reads the current tier from it.
    /// </summary>
    private void OnTournamentSelection(int tournamentIndex, int leagueIndex, int setIndex) {
        _leagueManager.OnTournamentSelection(tournamentIndex, leagueIndex, setIndex);
        GotoState(State.ENEMY_SELECT);
    }

    private void OnCombatSelected(int combatIndex) {
        _leagueManager.OnCombatSelected(combatIndex);
        GotoState(State.COMBAT);
    }

    /// <summary>
    /// A loading screen without a LoadingTip component gets no tip.
    /// </summary>
    private void PrepareLoading(GameObject loading) {
        LoadingTip loadingTip = loading.GetComponent<LoadingTip>();

        if (loadingTip) {
            TipManager.Tip tip = _tipManager.GenerateLoadingTip();
            loadingTip.SetTip(tip.Title, tip.Text);
        }
    }

    /// <summary>
    /// Queues whichever state was current before the latest applied transition.
    /// </summary>
    private void BackToPreviousState() {
        GotoState(_previousState);
    }

    private void GoToStore() {

        _storeInitialItemId = string.Empty;
        _storeInitialCategoryId = string.Empty;

        GotoState(State.STORE);
    }

    private void GoToItemInStore(string initialItemId) {

        _storeInitialItemId = initialItemId;
        _storeInitialCategoryId = string.Empty;

        GotoState(State.STORE);
    }

    // ## FTUE ## Metodo usado para definir o foco da loja a partir de outros estados
    private void GoToCategoryInStore(string initialCategoryId) {

        _storeInitialItemId = string.Empty;
        _storeInitialCategoryId = initialCategoryId;

        GotoState(State.STORE);
    }

    public void SetStoreFilter(int filter) {
    }

    public PlayerStatsTable PlayerStatsTable {
        get {
            return _playerStatsTable;
        }
    }

    public ItemDatabase ItemDatabase {
        get {
            return _itemDatabase;
        }
    }

    public StoreDatabase StoreDatabase {
        get {
            return _itemDatabase.StoreDatabase;
        }
    }

    public State PreviousState {
        get {
            return _previousState;
        }
    }

    /// <summary>
    /// Called by Load when no save file is read. It fills the managers from the bundled initial
    /// save but does not write the file itself; Awake's later Save does that.
    /// </summary>
    [ContextMenu("New Game")]
    public void NewGame() {
        Debug.Log("Loading Initial save");
        SaveDocument document = _initialGameSave.Document;
        Load(document.Root, document);
        //Save the profile the first time,
        //so we can create a accountID
        _playerProfile.transfer(true);
    }

    #endregion
    #region Save/Load
    public void Save() {
        _savePending = true;
    }

    /// <summary>
    /// Builds a fresh document on each call, at version 0, with the four manager sections. It
    /// returns whatever SaveDocument.Save reports for the write.
    /// </summary>
    [ContextMenu("Save Game")]
    public bool SaveImmediately() {
        SaveDocument document = new SaveDocument();
        document.Version = 0;

        Save(document.Root, document);
        return document.Save(SaveFilePath);
    }

    /// <summary>
    /// Returns true when the file was read. A null document falls back to NewGame and returns
    /// false.
    /// </summary>
    [ContextMenu("Load Save Game")]
    public bool Load() {
        SaveDocument saveDocument = SaveDocument.Load(SaveFilePath);

        if (saveDocument != null) {
            Load(saveDocument.Root, saveDocument);
            return true;
        }

        NewGame();
        return false;
    }

    /// <summary>
    /// Save and Load must use the same section keys, or a section written under one name is not
    /// read back.
    /// </summary>
    private const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";
    private const string SAVE_TAG_TOURNAMENT = "Tournament";
    private const string SAVE_TAG_TUTORIAL = "Tutorial";
    private const string SAVE_TAG_ACHIEVEMENTS = "Achievements";

    protected void Save(SaveObject saveObject, SaveDocument document) {
        SaveObject playerProfileObject = new SaveObject();
        _playerProfile.Save(playerProfileObject, document);
        saveObject[SAVE_TAG_PLAYER_PROFILE] = playerProfileObject;

        SaveObject tournamentObject = new SaveObject();
        _leagueManager.Save(tournamentObject, document);
        saveObject[SAVE_TAG_TOURNAMENT] = tournamentObject;

        SaveObject tutorialObject = new SaveObject();
        _tutorialManager.Save(tutorialObject, document);
        saveObject[SAVE_TAG_TUTORIAL] = tutorialObject;

        SaveObject achievementsObject = new SaveObject();
        _achievementsManager.Save(achievementsObject, document);
        saveObject[SAVE_TAG_ACHIEVEMENTS] = achievementsObject;
    }

    /// <summary>
    /// Reads the sections in the same order Save writes them: profile, tournament, tutorial,
    /// achievements.
    /// </summary>
    protected void Load(SaveObject saveObject, SaveDocument document) {

        _playerProfile.Load(saveObject[SAVE_TAG_PLAYER_PROFILE] as SaveObject, document);
        _leagueManager.Load(saveObject[SAVE_TAG_TOURNAMENT] as SaveObject, document);
        _tutorialManager.Load(saveObject[SAVE_TAG_TUTORIAL] as SaveObject, document);
        _achievementsManager.Load(saveObject[SAVE_TAG_ACHIEVEMENTS] as SaveObject, document);
    }
    #endregion

    #region Sounds

    /// <summary>
    /// Only the first entry whose state matches plays, and states without an entry are silent.
    /// </summary>
    private void PlayStateTransitionSound(State state) {
        foreach (StateTransitionSounds stateTransitionSounds in _stateTransitionsSounds) {
            if (stateTransitionSounds.State == state) {
                SoundManager.Instance.PlaySoundEffect(stateTransitionSounds.OnEnter);
                break;
            }
        }
    }


    #endregion

    #region PlayHaven

    /// <summary>
    /// Shown only on the launch entry into the league menu or enemy select, after the combat store
    /// tutorial. It also needs subscriptions to be available, isSubscriber to be non-zero, and
    /// LaunchTime modulo 7 to equal 2. Example: LaunchTime 9 gives 2 and shows the popup; 10 gives
    /// 3 and does not.
    /// </summary>
    public void ShowPrestitial(State state) {

        if (_launch) {

            if ((state == State.LEAGUE_SELECT || state == State.ENEMY_SELECT) && _tutorialManager.FinishedStoreTutorialAtCombat) {
                if (GWallet.IsSubscriptionAvailable() && GWallet.isSubscriber() != 0) {
                    if (this.PlayerProfile.LaunchTime % 7 == 2) {
                        PopupManager.Instance.ShowSimplePopup("", "", PopupManager.PopupType.Presitial);
                    }
                }
            }
        }
    }


    bool _fromDefeat;

    /// <summary>
    /// At most one prompt fires per state entry; in the league menu the order is review request,
    /// end of tournament, tutorial defeats, then launch. _fromDefeat is cleared on every entry, so
    /// the defeat placement can fire only on the first state entered after a lost fight.
    /// </summary>
    void HandlePlayHaven(State state) {
        switch (state) {
            case State.INTRO:
                _launch = true;
                break;
            case State.LEAGUE_SELECT:
                //// This case must be at the first condition. It's not a good code but we need. See Task: (#1227901)
                if(RequestReviewCondition()) {
                    EtceteraManagerWrapper.Instance.ShowReviewRequest();
                    SaveReviewVersion();
                }
                else if (PlayHavenCaseEndOfTournament()) {
                    PlayHavenManagerWrapper.Instance.ShowOnTournamentEnd(true);
                }
                else if (PlayHavenCase2Defeats()) {
                    PlayHavenManagerWrapper.Instance.ShowOnTutorialDefeats(true);
                }
                else if (PlayHavenCaseLaunch()) {
                    PlayHavenManagerWrapper.Instance.ShowOnLaunch(false);
                }
                break;
            case State.ENEMY_SELECT:
                if (PlayHavenCase2Defeats()) {
                    PlayHavenManagerWrapper.Instance.ShowOnTutorialDefeats(true);
                }
                else if (PlayHavenCaseLaunch()) {
                    PlayHavenManagerWrapper.Instance.ShowOnLaunch(false);
                }
                break;
            case State.STORE:
                if (PlayHavenCaseStoreLaunch()) {
                    PlayHavenManagerWrapper.Instance.ShowOnStore(true);
                }
                break;
            case State.COMBAT:
                break;
            case State.PLAYER_STATUS:
                break;
        }

        if (state != State.INTRO) {
            _launch = false;
        }

        _fromDefeat = false;
    }

    /// <summary>
    /// Example: with DefeatsInTutorialToShow at 2, the third tutorial defeat gives 3 &gt; 2. That
    /// counts only if the player just lost and is still in the tutorial.
    /// </summary>
    bool PlayHavenCase2Defeats() {
        return _fromDefeat
               && _playerProfile.TimesDefeatedOnTutorial > PlayHavenManagerWrapper.Instance.DefeatsInTutorialToShow
               && _leagueManager.IsInTutorial;
    }

    bool PlayHavenCaseEndOfTournament() {
        return _leagueManager.TournamentEnd;
    }

    bool OpenFeintCaseEndOfTournament() {
        bool case1Win = _leagueManager.TournamentEnd;
        bool case1_isTutorial = _leagueManager.CurrentLeagueIndex == 0;
        bool case1_isTutorialSet = _leagueManager.CurrentTournamentSetIndex == 0;
        bool case1_isTutorialTournament = _leagueManager.CurrentTournamentIndex == 0;
        return case1Win
               && case1_isTutorial
               && case1_isTutorialSet
               && case1_isTutorialTournament;
    }

    /// <summary>
    /// The launch placement needs the first state entry of this run plus a finished store tutorial.
    /// The store placement needs only the tutorial.
    /// </summary>
    bool PlayHavenCaseLaunch() {
        return _launch && _tutorialManager.FinishedStoreTutorial;
    }

    bool PlayHavenCaseStoreLaunch() {
        return _tutorialManager.FinishedStoreTutorial;
    }

#endregion
#region RateGame

    private const string PLAYERPREFS_REVIEWED_VERSION = "ReviewedVersion";

    /// <summary>
    /// A RateGame preference of 2 blocks the prompt for good. Otherwise it needs a finished
    /// tournament and no review recorded for the running app version. SaveReviewVersion stores that
    /// version, so a later version can ask again.
    /// </summary>
    bool RequestReviewCondition() {
        // If already displayed before, it will not display again
        if (PlayerPrefs.GetInt("RateGame") == 2) {
            Debug.Log("*** Rate Game Already Displayed!!! ***");
            return false;
        }

        bool case1Win = _leagueManager.TournamentEnd;
        bool wasntReviewedYet = !WasReviewed();
        return case1Win && wasntReviewedYet;
    }

    void SaveReviewVersion() {
        PlayerPrefs.SetString(PLAYERPREFS_REVIEWED_VERSION, AppManager.Instance.BuildInfo.AppVersion);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Without AppManager the running version cannot be read, so this reports reviewed and the
    /// prompt is suppressed.
    /// </summary>
    bool WasReviewed() {
        if (AppManager.Instance != null) {
            string reviewedVersion = PlayerPrefs.GetString(PLAYERPREFS_REVIEWED_VERSION, string.Empty);
            return reviewedVersion == AppManager.Instance.BuildInfo.AppVersion;
        }
        return true;
    }

    #endregion

    #region push notifications

    // Attach to the remoteNotificationReceived event from EtceteraManager. YourClass.Awake is a good place to subscribe.
    void OnPushNotificationReceived(Hashtable dict) {

        // Ignored during combat or without AppManager. A restart needs an aps table in the payload
        // and a restart key; only the key's presence is checked, not its value.
        if (_currentState != State.COMBAT && AppManager.Instance != null) {
            Hashtable aps = dict["aps"] as Hashtable;

            if (aps != null && dict.ContainsKey("restart")) {
                // Notifications that want to restart the app must contain a restart: true flag
                AppManager.Instance.Restart();
            }
        }
    }

    #endregion

    #region Local Notifications
    /// <summary>
    /// Marks the received string as a displayed message id, so GameEventsDownloadedSucessful will
    /// neither alert on it nor reschedule it. Null or empty strings are ignored.
    /// </summary>
    void OnLocalNotificationReceived(string info) {
        if (!string.IsNullOrEmpty(info) && _timedEventManager != null) {
            _timedEventManager.MarkMessageAsDisplayed(info);
        }
    }
    #endregion
}
