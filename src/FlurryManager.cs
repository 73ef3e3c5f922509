/*
 * Collects gameplay, tutorial, store and purchase analytics on Android and sends them as Flurry
 * events, adding the persisted player id as a UserID parameter to each event sent through LogEvent
 * or LogEventWithParameters. Unity lifecycle callbacks drive the session: Start loads or creates
 * persisted values in PlayerPrefs and calls InitSession. OnApplicationPause flushes the open
 * store, game-state and session events and ends the Flurry session, and Update opens a new one
 * after a long enough absence. Public methods bump counters or store context in shared fields, and
 * the private Log methods read those fields to build one parameter dictionary per event. Victory
 * and loss reports only raise flags, which Update turns into tutorial and death events; second
 * counts come from GetAbsoluteTimeInSeconds, while the install date uses UTC DateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Meant to exist once in the scene: Instance finds it by type, and Start looks up the GameManager
/// and LeagueManager objects by name, so both must exist before Start runs. Most public methods
/// only forward their arguments to a private Log method; the rest change the fields below, which
/// those Log methods read later.
/// </summary>
public class FlurryManager : MonoBehaviour {
	/// <summary>
	/// Static, so it outlives this component: the continue time, StartSession and SetUserID are
	/// sent from Start only the first time any instance starts in the process, and Update handles
	/// every later session restart itself.
	/// </summary>
	private static bool _bindingInitialized = false;
	
	// Save tag
	public const string SAVE_TAG_FLURRY_PLAYER_ID = "FlurryPlayerId";
	/// <summary>
	/// PlayerPrefs keys whose values persist between launches. The install flag is an int 0 or 1
	/// and the install date a string; session count, exit condition, last play time, tutorial flag,
	/// tutorial seconds and total game seconds are ints.
	/// </summary>
	public const string SAVE_TAG_FLURRY_APP_INSTALL = "FlurryAppInstall";
	public const string SAVE_TAG_FLURRY_APP_INSTALL_DATE = "FlurryAppInstallDate";
	public const string SAVE_TAG_FLURRY_CURRENT_SESSION = "FlurryCurrentSession";
	public const string SAVE_TAG_FLURRY_LAST_EXIT_CONDITION = "FlurryLastExitCondition";
	public const string SAVE_TAG_FLURRY_LAST_PLAY_TIME = "FlurryLastPlayTime";
	public const string SAVE_TAG_FLURRY_COMPLETED_TUTORIAL = "FlurryCompletedTutorial";
	public const string SAVE_TAG_FLURRY_TUTORIAL_TIME = "FlurryTutorialTime";
	public const string SAVE_TAG_FLURRY_TOTAL_GAME_TIME = "FlurryTotalGameTime";
	
	/// <summary>
	/// Passed unchanged to StartSession in Start and again from Update when a new session begins;
	/// exposed read-only through FlurryApiKey.
	/// </summary>
	private string _flurryApiKey = "YOUR_FLURRY_API_KEY";
	private string _flurryPlayerUniqueId = string.Empty;
	/// <summary>
	/// Continue times are in seconds and converted to milliseconds by SetSessionContinueSeconds, so
	/// 10 becomes 10000 and 300 becomes 300000. Update also compares the seconds spent in
	/// background against the active value to decide whether to open a new session.
	/// </summary>
	private const int _flurrySessionContinueDefaultTime = 10; // 10 seconds
	private const int _flurrySessionContinueIAPTime = 300; // 5 minutes
	/// <summary>
	/// Holds whichever continue time was last sent: OpenIAPBuyPopup raises it to the IAP value, and
	/// Update lowers it back to the default after BuyProcessCompleted has asked for that.
	/// </summary>
	private int _flurrySessionContinueTime = _flurrySessionContinueDefaultTime; // 10 seconds
	/// <summary>
	/// Set by BuyProcessCompleted and consumed by the next Update, which restores the default
	/// continue time and clears the flag.
	/// </summary>
	private bool _flurryRestoreSessionContinueDefaultTime = false;
	/// <summary>
	/// True from OpenIAPBuyPopup until BuyProcessCompleted. While set, a pause only saves the IAP
	/// exit condition and play time without ending the session, and a resume never opens a new
	/// session however long the absence was.
	/// </summary>
	private bool _flurrySessionContinueTimeIAPInProgress = false;
	
	/// <summary>
	/// Set when the app returns to the foreground; Update clears it on its next call and decides
	/// there whether to continue or restart the session.
	/// </summary>
	private bool _returnedFromPause = false;
	
	private GameManager _gameManager;
	private LeagueManager _leagueManager;
	private CombatController _combatController;
	
	/// <summary>
	/// Guards OnApplicationPause, so a pause arriving before Start has found the managers and
	/// opened the session is ignored.
	/// </summary>
	private bool _initialized = false;
	
	/// <summary>
	/// One-based count of sessions for this install, incremented and saved by InitSession; most
	/// events carry it as User Session ID.
	/// </summary>
	private int _currentSession = 0;
	/// <summary>
	/// Read from PlayerPrefs by InitSession to report how the previous run ended, then set to
	/// Crashed and saved, so a run that stops without reaching the pause or quit handlers is
	/// reported as Crashed on the next App_Init.
	/// </summary>
	private ExitCondition _lastExitCondition = ExitCondition.Crashed;
	private StartCondition _startCondition = StartCondition.Launch;
	
	/// <summary>
	/// Seconds from GetAbsoluteTimeInSeconds at the moment the last pause began; Update subtracts
	/// it on resume to measure the time in background.
	/// </summary>
	private int _pauseStartTime = 0;
	/// <summary>
	/// Set by InitSession. The previous run's saved last play time goes into _lastSessionStartTime,
	/// and the difference between the two becomes Seconds Since Last Play.
	/// </summary>
	private int _currentSessionStartTime = 0;
	private int _lastSessionStartTime = 0;
	
	/// <summary>
	/// Checkpoint for counting foreground time. ProcessGameTime adds the seconds since it to
	/// _totalGameTime and moves it forward; resume and InitSession move it to now so background
	/// time is not counted.
	/// </summary>
	private int _sessionCheckTime = 0;
	/// <summary>
	/// Running total of foreground seconds across all sessions, saved under the total game time
	/// key. It only grows when a pause calls ProcessGameTime, so events report the total as of the
	/// last pause.
	/// </summary>
	private int _totalGameTime = 0;
	
	/// <summary>
	/// UTC install moment used for the Days parameter, the whole days since install; Start replaces
	/// this default with the stored date when one exists.
	/// </summary>
	private DateTime _installDateTime = DateTime.UtcNow;
	
	// to have consistence at the store behaviour and the combat behaviour, the events
	// are processed just at the update, where we have the ThreadSupport support o/
	private bool _combatWonEventFlag = false;
	/// <summary>
	/// Raised by PlayerVictory and PlayerLost and cleared by Update, which then updates the
	/// per-session counts and _lastCombatResult.
	/// </summary>
	private bool _combatLostEventFlag = false;
	private int _combatsWonInSession = 0;
	private int _combatsLostInSession = 0;
	/// <summary>
	/// StartCombat sets it to Abandoned, and only Update changes it to Won or Lost when it consumes
	/// a flag; EndCombat reads it to decide whether a tutorial combat was abandoned.
	/// </summary>
	private CombatResult _lastCombatResult = CombatResult.None;
	
	/// <summary>
	/// Zero-based indices from LeagueManager captured at StartCombat and reported by
	/// GetLastCombatIndexString; -1 means no combat has been recorded and prints as 0.
	/// </summary>
	private int _lastLeagueIndex = -1;
	private int _lastTournamentSetIndex = -1;
	private int _lastTournamentIndex = -1;
	private int _lastTierIndex = -1;
	private int _lastCombatIndex = -1;

	/// <summary>
	/// True between StartTutorialCombat and EndCombat. The tutorial indices below are a separate
	/// snapshot used only by the Tutorial_Combat events and GetTutorialCombatIndexString.
	/// </summary>
	private bool _combatTutorialInProgress = false;
	/// <summary>
	/// Shared start moment for whichever tutorial step or store tutorial began last; each
	/// Start...Step method overwrites it, so only one step can be timed at once.
	/// </summary>
	private int _tutorialStepStartTime = 0;
	private int _tutorialLeagueIndex = -1;
	private int _tutorialTournamentSetIndex = -1;
	private int _tutorialTournamentIndex = -1;
	private int _tutorialTierIndex = -1;
	private int _tutorialCombatIndex = -1;
	
	/// <summary>
	/// Per-tutorial-combat state. InProgress spans the whole combat and StepsInProgress only the
	/// scripted steps; counters named AfterSteps grow only while InProgress is true and
	/// StepsInProgress is false.
	/// </summary>
	private bool _tutorialCombat1InProgress = false;
	private bool _tutorialCombat1StepsInProgress = false;
	private int _tutorialCombat1StartTime = 0;
	private int _tutorialCombat1EndStepsTime = 0;
	private int _tutorialCombat1BlocksAfterSteps = 0;
	private int _tutorialCombat1AttacksAfterSteps = 0;
	private int _tutorialCombat1ScratchesAfterSteps = 0;
	private int _tutorialCombat1EnemyHitsAfterSteps = 0;
	private int _tutorialCombat1CombosAfterSteps = 0;
	/// <summary>
	/// The attack window counts attacks between StartTutorialCombat1Step3AttackWindow and its end
	/// call, independently of the InProgress flags.
	/// </summary>
	private bool _tutorialCombat1Step3AttackWindow = false;
	private int _tutorialCombat1Step3Attacks = 0;
	
	/// <summary>
	/// Same pattern as the first tutorial combat, adding counts of successful and failed dodges.
	/// </summary>
	private bool _tutorialCombat2InProgress = false;
	private bool _tutorialCombat2StepsInProgress = false;
	private int _tutorialCombat2StartTime = 0;
	private int _tutorialCombat2EndStepsTime = 0;
	private int _tutorialCombat2BlocksAfterSteps = 0;
	private int _tutorialCombat2AttacksAfterSteps = 0;
	private int _tutorialCombat2ScratchesAfterSteps = 0;
	private int _tutorialCombat2EnemyHitsAfterSteps = 0;
	private int _tutorialCombat2DodgesSuccessfulAfterSteps = 0;
	private int _tutorialCombat2DodgesFailAfterSteps = 0;
	private bool _tutorialCombat2Step3AttackWindow = false;
	private int _tutorialCombat2Step3Attacks = 0;	
	
	/// <summary>
	/// Third tutorial combat: attacks, enemy hits and dodges after the steps, plus how many of each
	/// potion kind were used after the steps.
	/// </summary>
	private bool _tutorialCombat3InProgress = false;
	private bool _tutorialCombat3StepsInProgress = false;
	private int _tutorialCombat3StartTime = 0;
	private int _tutorialCombat3EndStepsTime = 0;
	private int _tutorialCombat3AttacksAfterSteps = 0;
	private int _tutorialCombat3EnemyHitsAfterSteps = 0;
	private int _tutorialCombat3DodgesSuccessfulAfterSteps = 0;
	private int _tutorialCombat3HealthPotionsUsed = 0;
	private int _tutorialCombat3AttackPotionsUsed = 0;
	private int _tutorialCombat3BlockPotionsUsed = 0;
	
	/// <summary>
	/// Fourth tutorial combat: special attacks after the steps are split by level 1, 2 and 3.
	/// </summary>
	private bool _tutorialCombat4InProgress = false;
	private bool _tutorialCombat4StepsInProgress = false;
	private int _tutorialCombat4StartTime = 0;
	private int _tutorialCombat4EndStepsTime = 0;
	private int _tutorialCombat4AttacksAfterSteps = 0;
	private int _tutorialCombat4EnemyHitsAfterSteps = 0;
	private int _tutorialCombat4DodgesSuccessfulAfterSteps = 0;
	private int _tutorialCombat4Special1AfterSteps = 0;
	private int _tutorialCombat4Special2AfterSteps = 0;
	private int _tutorialCombat4Special3AfterSteps = 0;
	
	/// <summary>
	/// Fifth tutorial combat: specials, parries and potions of any kind are each kept as one total
	/// after the steps.
	/// </summary>
	private bool _tutorialCombat5InProgress = false;
	private bool _tutorialCombat5StepsInProgress = false;
	private int _tutorialCombat5StartTime = 0;
	private int _tutorialCombat5EndStepsTime = 0;
	private int _tutorialCombat5AttacksAfterSteps = 0;
	private int _tutorialCombat5EnemyHitsAfterSteps = 0;
	private int _tutorialCombat5DodgesSuccessfulAfterSteps = 0;
	private int _tutorialCombat5SpecialsAfterSteps = 0;
	private int _tutorialCombat5ParriesAfterSteps = 0;
	private int _tutorialCombat5PotionsAfterSteps = 0;
	
	/// <summary>
	/// Set on the first IAP purchase of the session together with its time, and reset by
	/// InitSession. StartCombat counts combats begun after that purchase, and a pause logs
	/// App_Session_Paying_User while the flag is set.
	/// </summary>
	private bool _boughtIAPInThisSession = false;
	private int _boughtIAPTime = 0;
	private int _combatsStartedSinceIAPBuy = 0;
	
	/// <summary>
	/// Context for the purchase in flight, cleared at the end of BuyProcessCompleted after its
	/// events are logged. GetItemPrice reports the IAP price string only for the StoreData that
	/// OpenIAPBuyPopup received.
	/// </summary>
	private StoreData _lastIapItem = null;
	private string _lastIapItemPrice = null;
	/// <summary>
	/// Filled by BuyIapFailedError and added to the error label of IAP_Failed and
	/// Store_Item_Not_Enough_Money when the result is FailedIAP.
	/// </summary>
	private string _lastIapError = null;
	/// <summary>
	/// Snapshot taken by BuyFailed when a soft or hard currency cost cannot be met: the item plus
	/// the player's balances at that moment, reported later by LogStoreItemNotEnoughMoney.
	/// </summary>
	private StoreData _notEnoughMoneyItem = null;
	/// <summary>
	/// Set by BuyStartSuggestionMode; Store_Item_Not_Enough_Money is sent only while this is true
	/// and the purchase completes on the Store screen.
	/// </summary>
	private bool _notEnoughMoneySuggestItemFlag = false;
	private int _notEnoughMoneyPlayerSC = 0;
	private int _notEnoughMoneyPlayerHC = 0;
	
	/// <summary>
	/// Empty means no category is being timed. A non-empty name is logged as Store_Category, with
	/// the seconds since _currentCategoryEnterTime, when the category changes, the store is left or
	/// the app pauses.
	/// </summary>
	private string _currentStoreCategory = string.Empty;
	/// <summary>
	/// Purchases whose GetItemUniqueIdentifier equals this value are left out of
	/// Store_Item_Acquired and do not count as buying something in the store session.
	/// </summary>
	private string _tutorialStoreItem = "WeaponDrusus_SC";
	private int _currentCategoryEnterTime = 0;
	/// <summary>
	/// Open from entering the STORE state until leaving it; Store_Session then reports its length
	/// and whether anything, or any IAP, was bought during it.
	/// </summary>
	private bool _storeSessionActive = false;
	private int _storeSessionEnterTime = 0;
	private bool _storeSessionBoughtSomething = false;
	private bool _storeSessionBoughtIAP = false;
	
	/// <summary>
	/// The state whose timed Game_State event is open and when it began; LogGameState ends that
	/// event and starts the next one on each change.
	/// </summary>
	private GameManager.State _gameCurrentState = GameManager.State.INTRO;
	private int _gameStateStartTime = 0;
	
	/// <summary>
	/// Per-combat statistics reset by StartCombat and filled by the Player... callbacks; the
	/// attempt and success pairs give the success percentages in Game_Combat_Death.
	/// </summary>
	private float _gameCombatStartHealth = 0f;
	private int _gameCombatStartTime = 0;
	private int _gameCombatHealthPotionsUsed = 0;
	private int _gameCombatPlayerBlockAttempts = 0;
	private int _gameCombatPlayerBlocksSuccessful = 0;
	private int _gameCombatPlayerDodgeAttempts = 0;
	private int _gameCombatPlayerDodgesSuccessful = 0;
	private int _gameCombatPlayerParryAttempts = 0;
	private int _gameCombatPlayerParriesSuccessful = 0;
	private int _gameCombatPlayerAttacks = 0;
	private int _gameCombatPlayerScratches = 0;
	private int _gameCombatPlayerAttacksBlocked = 0;
	private int _gameCombatPlayerSkipedCutscenes = 0;
	/// <summary>
	/// Set by CombatEndReward; if it is still false when EndCombat runs, a Game_Combat event with
	/// result Abandoned and zero rewards is sent instead.
	/// </summary>
	private bool _gameCombatPlayerEarnedReward = false;

	/// <summary>
	/// Cached by the Instance getter.
	/// </summary>
	private static FlurryManager _instance;

    // These are the string unique identifier characters
    private string[] _uniqueIdCharacters = {
        "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9"
    };
    private const int _uniqueIdSize = 40;
	
	/// <summary>
	/// Used only for its member names in the index strings, where tournament set index 0 maps to
	/// Regular, 1 to Elite and any other value to None.
	/// </summary>
	public enum TournamentType {
		None,
		Regular,
		Elite
	}
	
	public enum CombatResult {
		None,
		Won,
		Lost,
		Abandoned
	}
	
	/// <summary>
	/// Saved in PlayerPrefs as its integer value, so inserting or reordering members changes how a
	/// value saved by an earlier run is read back.
	/// </summary>
	public enum ExitCondition {
		UserEndedApp,
		Tapjoy,
		PlayHaven,
		AdManager,
		HelpPage,
		Crashed,
		IAP,
		FirstRun
	}

	/// <summary>
	/// Reported as Entry in App_Init: Launch when the session comes from Start, Resume when Update
	/// opens a new session after a long absence.
	/// </summary>
	public enum StartCondition {
		Launch,
		Resume
	}
	
	/// <summary>
	/// Uses Unity's overloaded null test, so a destroyed component also counts as missing and
	/// triggers a fresh FindObjectOfType search; the result is null when no FlurryManager is in the
	/// scene.
	/// </summary>
	public static FlurryManager Instance {
		get {
			if (_instance == null || !_instance) {
				_instance = FindObjectOfType(typeof(FlurryManager)) as FlurryManager;
			} 
			return _instance;
		}
	}

	public string FlurryApiKey {
		get {
			return _flurryApiKey;
		}
	}

	public string FlurryPlayerUniqueId {
		get {
			return _flurryPlayerUniqueId;
		}
	}

	/// <summary>
	/// Removes the three subscriptions made in Start. It relies on Start having assigned
	/// _gameManager.
	/// </summary>
	private void OnDestroy() {
		_gameManager.EventOnEnterState -= GameManagerOnEnterState;
		
		EtceteraTwoManager.localNotificationReceived -= localNotificationReceived;    // Only Android
		EtceteraManager.remoteNotificationReceived -= remoteNotificationReceived;    // Only Android
	}
	
	/// <summary>
	/// Order matters: the managers and the player id must exist before the session starts and
	/// before InitSession reads the game state, and InitSession must run before LogGameIntroMovie
	/// so that event carries the new session number.
	/// </summary>
	private void Start() {
		_initialized = true;
		
		// Sets the unique player id
		_gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		// GameObject.Find returns null when no object has the given name, so objects with exactly
		// these names must be in the scene.
		_leagueManager = GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
		
		// From here on each GameManager state change reaches GameManagerOnEnterState.
		_gameManager.EventOnEnterState += GameManagerOnEnterState;
		
		// The id is created once per install and kept in PlayerPrefs, so later launches reuse it
		// for SetUserID and for the UserID parameter.
		_flurryPlayerUniqueId = PlayerPrefs.GetString(SAVE_TAG_FLURRY_PLAYER_ID, string.Empty);
		
		// There is yet not an unique player id
		if (_flurryPlayerUniqueId.Equals(string.Empty)) {
			// GenerateUniqueIdentifier returns a device id, a hardware serial or a new Guid
			// string, whichever it gets first.
			_flurryPlayerUniqueId = GenerateUniqueIdentifier();

			PlayerPrefs.SetString(SAVE_TAG_FLURRY_PLAYER_ID, _flurryPlayerUniqueId);
		}
		
		// Flurry Connections
		if (!_bindingInitialized) {	
			// These method calls go back to the Android library
			SetSessionContinueSeconds(_flurrySessionContinueTime);
			// Skipped on later starts because the static _bindingInitialized is already true.
			StartSession(_flurryApiKey);
			SetUserID(_flurryPlayerUniqueId);
			
			_bindingInitialized = true;
		}
		
		// First launch of the install: App_Installed is logged and the flag saved right after
		// keeps it from repeating.
		if (PlayerPrefs.GetInt(SAVE_TAG_FLURRY_APP_INSTALL, 0) == 0) {
			LogAppInstalled();
			
			PlayerPrefs.SetInt(SAVE_TAG_FLURRY_APP_INSTALL, 1);
			
			// Taken as UTC so the Days parameter, which subtracts from DateTime.UtcNow, is not
			// shifted by the device time zone.
			_installDateTime = DateTime.UtcNow;
			// The date is stored in the invariant culture's short date and short time format, in
			// UTC, and read back with the same culture, so a change of device language or region
			// reads it alike. Minutes are the finest unit kept.
			PlayerPrefs.SetString(SAVE_TAG_FLURRY_APP_INSTALL_DATE, _installDateTime.ToString("g", CultureInfo.InvariantCulture));
		} else {
			// An install flag without a stored date gets the current time as its install date, so
			// Days starts counting from this launch.
			if (PlayerPrefs.GetString(SAVE_TAG_FLURRY_APP_INSTALL_DATE, string.Empty) == string.Empty) {
				_installDateTime = DateTime.UtcNow;
				PlayerPrefs.SetString(SAVE_TAG_FLURRY_APP_INSTALL_DATE, _installDateTime.ToString("g", CultureInfo.InvariantCulture));
			} else {
				// DateTime.Parse throws a FormatException if the stored string is not in a form
				// the invariant culture can read.
				_installDateTime = DateTime.Parse(PlayerPrefs.GetString(SAVE_TAG_FLURRY_APP_INSTALL_DATE), CultureInfo.InvariantCulture);
			}
		}
		
		// Start always reports Launch; only Update reports Resume.
		_startCondition = StartCondition.Launch;
		
		// Increments the session count, logs App_Init and opens the first Game_State timed event.
		InitSession();
		
		LogGameIntroMovie();
		
		// Writes the id, install and session keys set above to disk at once.
		PlayerPrefs.Save();
		
		// Each notification callback only logs an event; OnDestroy removes both.
		EtceteraTwoManager.localNotificationReceived += localNotificationReceived;    // Only Android
        EtceteraManager.remoteNotificationReceived += remoteNotificationReceived;    // Only Android
	}
	
	/// <summary>
	/// Opens an analytics session. Called from Start and from Update when the app returns after
	/// more than the continue time in background; both callers have _gameManager set already.
	/// </summary>
	private void InitSession() {
		// App_Init
		_currentSession = PlayerPrefs.GetInt(SAVE_TAG_FLURRY_CURRENT_SESSION, 0);
		// Example: a saved count of 4 becomes session 5 and is saved back at once, so the counter
		// keeps rising even if this run ends abruptly.
		_currentSession += 1;
		PlayerPrefs.SetInt(SAVE_TAG_FLURRY_CURRENT_SESSION, _currentSession);	
		
		// FirstRun is the default only when no exit condition has ever been saved.
		_lastExitCondition = (ExitCondition) PlayerPrefs.GetInt(SAVE_TAG_FLURRY_LAST_EXIT_CONDITION, (int)ExitCondition.FirstRun);
		
		// The checkpoint moves to now and the saved total is reloaded, so foreground time resumes
		// counting from this moment.
		ResetGameTimeCheck();
		_totalGameTime = PlayerPrefs.GetInt(SAVE_TAG_FLURRY_TOTAL_GAME_TIME, 0);
		
		_currentSessionStartTime = GetAbsoluteTimeInSeconds();
		// On the very first run no time is saved, so the default is the current start time and
		// Seconds Since Last Play comes out 0.
		_lastSessionStartTime = PlayerPrefs.GetInt(SAVE_TAG_FLURRY_LAST_PLAY_TIME, _currentSessionStartTime);
		
		// Saved now so the next run has a last play time even if this one never pauses; the pause
		// handler overwrites it later.
		PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_PLAY_TIME, _currentSessionStartTime);
		
		// Must come before the exit condition is overwritten below, because App_Init reports the
		// value from the previous run.
		LogAppInit();
		// just to know if the session crashed...
		_lastExitCondition = ExitCondition.Crashed;
		// Stays Crashed unless a pause, a quit or an IAP pause replaces it.
		PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_EXIT_CONDITION, (int) _lastExitCondition);
		
		PlayerPrefs.Save();

		
		// App_Session
		if (_gameManager.CurrentState != GameManager.State.COMBAT) {
			// Outside combat the last combat indices are cleared to -1, which prints as 0; inside
			// a combat they are kept so events still name the running fight.
			_lastLeagueIndex = -1;
			_lastTournamentSetIndex = -1;
			_lastTournamentIndex = -1;
			_lastTierIndex = -1;
			_lastCombatIndex = -1;
		}
		
		// Per-session counters start over; an IAP buy time of 0 means no purchase yet this
		// session.
		_combatsWonInSession = 0;
		_combatsLostInSession = 0;
		
		_boughtIAPInThisSession = false;
		_boughtIAPTime = 0;
		_combatsStartedSinceIAPBuy = 0;
		
		// When a session begins while the store is open, a store session starts at once, keeping
		// the current category name but restarting its timer; otherwise all store tracking is
		// cleared.
		if (_gameManager.CurrentState == GameManager.State.STORE) {
			_currentCategoryEnterTime = GetAbsoluteTimeInSeconds();
			_storeSessionActive = true;
			_storeSessionEnterTime = GetAbsoluteTimeInSeconds();
			_storeSessionBoughtSomething = false;
			_storeSessionBoughtIAP = false;
		} else {
			_currentStoreCategory = string.Empty;
			_currentCategoryEnterTime = 0;
			
			_storeSessionActive = false;
			_storeSessionEnterTime = 0;
			_storeSessionBoughtSomething = false;
			_storeSessionBoughtIAP = false;
		}
		
		// Starts the timed Game_State event for the state the game is in now.
		_gameStateStartTime = GetAbsoluteTimeInSeconds();
		_gameCurrentState = _gameManager.CurrentState;
		LogGameState(true);
	}
	
	// when the game goes to background...
	private void OnApplicationPause(bool pause) {
		// Nothing is tracked before Start, since _gameManager and the session fields are not set
		// yet.
		if (!_initialized) {
			return;
		}
		// Unity passes true when the app goes to background and false when it returns.
		if (pause) {
			_pauseStartTime = GetAbsoluteTimeInSeconds();
			// Adds the foreground seconds since the last checkpoint to the saved total before
			// anything is logged, so the events below carry the updated total.
			ProcessGameTime(_pauseStartTime);
			
			// Outside an IAP flow the pause closes the session: exit condition, play time and the
			// open events are flushed, then the Flurry session ends.
			if (!_flurrySessionContinueTimeIAPInProgress) {
				// Only Crashed is turned into UserEndedApp; any other value is saved unchanged.
				if (_lastExitCondition == ExitCondition.Crashed) {
					_lastExitCondition = ExitCondition.UserEndedApp;
				}
				PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_EXIT_CONDITION, (int) _lastExitCondition);
				PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_PLAY_TIME, GetAbsoluteTimeInSeconds());
				
				// A tutorial combat still running when the app goes to background is reported as
				// abandoned.
				if (_combatTutorialInProgress) {
					LogTutorialCombatAbandoned();
				}
				
				// Logged before App_Session, so a paying session produces both events.
				if (_boughtIAPInThisSession) {
					LogAppSessionPayingUser();
				}
				
				// Store category and store session are logged here but their fields are not
				// cleared; InitSession resets them if the absence leads to a new session.
				if (_currentStoreCategory != string.Empty) {
					LogStoreCategory(_currentStoreCategory);
				}
				if (_storeSessionActive) {
					LogStoreSession();
				}
				
				// Ends the timed Game_State event for the current state; Update starts a new one
				// on resume.
				LogGameState(false);
				
				// App_Session
				LogAppSession();
				
				// Ends the session...
				EndSession ();
			} else {
				// While a purchase popup is open, the pause keeps the session open and only saves
				// the IAP exit condition and the play time.
				_lastExitCondition = ExitCondition.IAP;
				PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_EXIT_CONDITION, (int) _lastExitCondition);
				PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_PLAY_TIME, GetAbsoluteTimeInSeconds());
			}
		} else {
			// The resume work is left to Update, which checks this flag at the start of its next
			// call.
			_returnedFromPause = true;
		}
		
		// Flushes the keys written above on every pause and every resume.
		PlayerPrefs.Save();
	}

	// watch out, this event is not reliable, don't trust in it too much...
	private void OnApplicationQuit() {
		Debug.Log("user ended the app");
		
		// Overrides any earlier condition, and ends the session without the store, game-state and
		// App_Session events that the pause handler sends.
		_lastExitCondition = ExitCondition.UserEndedApp;
		
		PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_EXIT_CONDITION, (int) _lastExitCondition);
		
		EndSession();	
	}
	
	// because we are not using the thread support, those callback methods, will be called
	// on a different thread...
	// we use this update method to process the events
	private void Update() {
		// Resume handling: compares the time in background with the continue time active when the
		// app left.
		if (_returnedFromPause) {
			_returnedFromPause = false;
			
			// Example: paused at 1000 and back at 1015 gives 15 seconds; with the 10 second
			// default that opens a new session, while an IAP is in progress it does not.
			int secondsInBackground = GetAbsoluteTimeInSeconds() - _pauseStartTime;
			
			// too much time in background, we refresh the session
			if (!_flurrySessionContinueTimeIAPInProgress && (secondsInBackground > _flurrySessionContinueTime)) {
				// A new session reports Resume as its entry and reopens the Flurry session with
				// the same key and user id before InitSession increments the session count.
				_startCondition = StartCondition.Resume;
				
				StartSession (_flurryApiKey);
				SetUserID(_flurryPlayerUniqueId);
				
				InitSession();
			} else {
				// A short absence continues the same session: the exit condition goes back to
				// Crashed for crash detection, and a fresh Game_State timed event starts because a
				// non-IAP pause ended the previous one.
				_lastExitCondition = ExitCondition.Crashed;
				PlayerPrefs.SetInt(SAVE_TAG_FLURRY_LAST_EXIT_CONDITION, (int) _lastExitCondition);
				
				_gameStateStartTime = GetAbsoluteTimeInSeconds();
				_gameCurrentState = _gameManager.CurrentState;
				LogGameState(true);
			}
			
			// Foreground time counting restarts here, so the time spent in background is never
			// added to the total.
			ResetGameTimeCheck();
		}
		
		// Runs on the first Update after BuyProcessCompleted asked for it, returning Flurry to the
		// default continue time.
		if (_flurryRestoreSessionContinueDefaultTime) {
			_flurryRestoreSessionContinueDefaultTime = false;

			_flurrySessionContinueTime = _flurrySessionContinueDefaultTime;
			SetSessionContinueSeconds(_flurrySessionContinueTime);
		}

		// Victory and loss are handled here on the main loop; each branch ends whichever tutorial
		// combat is still marked in progress, adding its seconds to the stored tutorial time and
		// closing its timed session event.
		if (_combatWonEventFlag) {
			_combatWonEventFlag = false;
			_combatsWonInSession += 1;
			_lastCombatResult = CombatResult.Won;
			
			// Concluded is sent for a win while _combatTutorialInProgress is still true; EndCombat
			// clears that flag.
			if (_combatTutorialInProgress) {
				LogTutorialCombatConcluded();
			}
			
			if (_tutorialCombat1InProgress) {
				_tutorialCombat1InProgress = false;
				
				// Seconds since this tutorial combat started, e.g. started at 500 and won at 620
				// adds 120.
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat1StartTime);
				
				LogTutorialCombat1Session(false);
			}
			if (_tutorialCombat2InProgress) {
				_tutorialCombat2InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat2StartTime);
				
				LogTutorialCombat2Session(false);
			}
			if (_tutorialCombat3InProgress) {
				_tutorialCombat3InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat3StartTime);
				
				LogTutorialCombat3Session(false);
			}
			if (_tutorialCombat4InProgress) {
				_tutorialCombat4InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat4StartTime);
				
				LogTutorialCombat4Session(false);
			}
			if (_tutorialCombat5InProgress) {
				_tutorialCombat5InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat5StartTime);
				
				LogTutorialCombat5Session(false);
				
				// The only place the tutorial is marked complete: the fifth tutorial combat must
				// be won while still in progress. It runs after that combat's time was added, so
				// Tutorial_Complete includes it.
				CompletedTutorial();
			}
		}
		
		// A loss mirrors the victory branch without completing the tutorial, and also sends
		// Game_Combat_Death with this combat's statistics.
		if (_combatLostEventFlag) {
			_combatLostEventFlag = false;
			_combatsLostInSession += 1;
			_lastCombatResult = CombatResult.Lost;
			
			if (_combatTutorialInProgress) {
				LogTutorialCombatDeath();
			}
			
			if (_tutorialCombat1InProgress) {
				_tutorialCombat1InProgress = false;

				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat1StartTime);

				LogTutorialCombat1Session(false);
			}
			if (_tutorialCombat2InProgress) {
				_tutorialCombat2InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat2StartTime);
				
				LogTutorialCombat2Session(false);
			}
			if (_tutorialCombat3InProgress) {
				_tutorialCombat3InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat3StartTime);
				
				LogTutorialCombat3Session(false);
			}
			if (_tutorialCombat4InProgress) {
				_tutorialCombat4InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat4StartTime);
				
				LogTutorialCombat4Session(false);
			}
			if (_tutorialCombat5InProgress) {
				_tutorialCombat5InProgress = false;
				
				AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat5StartTime);
				
				LogTutorialCombat5Session(false);
			}
			
			// Uses the CombatController found on entering COMBAT; without it the enemy life
			// percentage is reported as 100.
			LogGameCombatDeath();
		}
	}
	
	/// <summary>
	/// Subscribed to GameManager.EventOnEnterState in Start. Keeps the combat controller reference,
	/// store timing and the Game_State timed event in line with the state being entered.
	/// </summary>
	public void GameManagerOnEnterState(GameManager.State state) {
		// anytime the state changes, checks if we have to start or end some "watch" on the behaviour
		
		if (state == GameManager.State.COMBAT) {
			// Looked up by name on each entry into combat and dropped on any other state, so
			// LogGameCombatDeath only sees it while in combat.
			_combatController = GameObject.Find("CombatController").GetComponent<CombatController>();
			_gameCombatPlayerSkipedCutscenes = 0;
		} else {
			_combatController = null;
		}
		
		// Entering the store opens a new store session with no category; leaving it flushes the
		// open category and store session events and clears them.
		if (state == GameManager.State.STORE) {
			_currentStoreCategory = string.Empty;
			_currentCategoryEnterTime = GetAbsoluteTimeInSeconds();
			_storeSessionActive = true;
			_storeSessionEnterTime = GetAbsoluteTimeInSeconds();
			_storeSessionBoughtSomething = false;
			_storeSessionBoughtIAP = false;
		} else {
			if (_currentStoreCategory != string.Empty) {
				LogStoreCategory(_currentStoreCategory);
				
				_currentStoreCategory = string.Empty;
				_currentCategoryEnterTime = 0;
			}
			if (_storeSessionActive) {
				LogStoreSession();
				
				_storeSessionActive = false;
				_storeSessionBoughtSomething = false;
				_storeSessionBoughtIAP = false;
			}
		}
		
		// Compares with the state whose timed event is open, so re-entering the same state leaves
		// the Game_State event running. The new state is then read from _gameManager.CurrentState.
		if (state != _gameCurrentState) {
			LogGameState(false);
			
			_gameStateStartTime = GetAbsoluteTimeInSeconds();
			_gameCurrentState = _gameManager.CurrentState;
			LogGameState(true);
		}
	}
	
	// on Game_Combat
	public void ConsumeItemHealthPotion() {
		// Each consume method logs Game_Use_Potion with a fixed type label; the stamina potion is
		// reported as Block.
		LogGameUsePotion("Health");
	}
	
	// on Game_Combat
	public void ConsumeItemStaminaPotion() {
		LogGameUsePotion("Block");
	}
	
	// on Game_Combat
	public void ConsumeItemAttackPotion() {
		LogGameUsePotion("Attack");
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerSkipCutscene() {
		// Counted for the combat until EndCombat reports it in Game_Combat_User_Behaviors and
		// resets it; entering COMBAT also resets it.
		_gameCombatPlayerSkipedCutscenes += 1;
	}
	
	// on Store_Category
	public void StoreChangeCurrentCategoryName(string categoryName) {
		// Times one category at a time. Example: entering category A at 100 and switching to B at
		// 130 logs Store_Category for A with 30 seconds and starts timing B; passing the same name
		// again leaves its timer running.
		if (_currentStoreCategory == string.Empty) {
			_currentStoreCategory = categoryName;
			_currentCategoryEnterTime = GetAbsoluteTimeInSeconds();
		} else {
			if (_currentStoreCategory != categoryName) {
				// log the old category
				LogStoreCategory(_currentStoreCategory);
				_currentCategoryEnterTime = GetAbsoluteTimeInSeconds();
			}
			_currentStoreCategory = categoryName;
		}
	}
	
	// on IAP_Completed
	public void OpenIAPBuyPopup(StoreData storeData, string iapPrice) {
		// Keeps the item and its price string so GetItemPrice can report the IAP price when the
		// purchase finishes, and raises the continue time to 300 seconds for as long as the popup
		// flow lasts.
		_lastIapItem = storeData;
		_lastIapItemPrice = iapPrice;
		
		_flurrySessionContinueTime = _flurrySessionContinueIAPTime;
		SetSessionContinueSeconds(_flurrySessionContinueTime);
		_flurrySessionContinueTimeIAPInProgress = true;
	}
	
	// on IAP_Completed
	public void BuyIapFailedError(string error) {
			// we have a error code... o/
		_lastIapError = error;
	}
	
	// on Store_Item_Not_Enough_Money
	public void BuyFailed(StoreData storeData, BuyHelper.BuyResult buyResult, BuyHelper.ScreenID screenId) {
		// Only currency shortfalls are recorded; other failure results leave the not-enough-money
		// fields as they were.
		if (buyResult == BuyHelper.BuyResult.FailedCostSoftCurrency || buyResult == BuyHelper.BuyResult.FailedCostHardCurrency) {
			// not enough money
			_notEnoughMoneyItem = storeData;
			
			// Store_Item_Not_Enough_Money is sent only later from BuyProcessCompleted, and it
			// reports these captured balances rather than the balances at that later moment.
			_notEnoughMoneyPlayerSC = _gameManager.PlayerProfile.CurrentSoftCurrency;
			_notEnoughMoneyPlayerHC = _gameManager.PlayerProfile.CurrentHardCurrency;
		}
	}
	
	// on Store_Item_Not_Enough_Money
	public void BuyStartSuggestionMode() {
		// Marks that the current purchase flow went through suggestion mode; BuyProcessCompleted
		// reads the flag and clears it.
		_notEnoughMoneySuggestItemFlag = true;
	}
	
	// Store_Item_Not_Enough_Money, Store_Item_Acquired, Combat_Suggested_Item_Acquired, IAP_Failed, IAP_Completed, Store_Session
	public void BuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult buyResult, BuyHelper.ScreenID screenId) {
		// A null item ends the purchase flow without logging anything; only the per-purchase
		// context is cleared, and the return comes before the continue-time restore at the end.
		if (storeData == null) {
			// clean the fields related to the BuyProcess
			_lastIapItem = null;
			_lastIapItemPrice = null;
			_lastIapError = null;
			_notEnoughMoneyItem = null;
			_notEnoughMoneySuggestItemFlag = false;
			_notEnoughMoneyPlayerSC = 0;
			_notEnoughMoneyPlayerHC = 0;
			
			return;
		}
		
		// The first successful IAP of the session marks the session as paying and stamps the time
		// used for Session Seconds Since Buy.
		if (storeData.IapCost.IsValid()) {
			if (buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess) {
				if (!_boughtIAPInThisSession) {
					_boughtIAPInThisSession = true;
					
					_boughtIAPTime = GetAbsoluteTimeInSeconds();
				}
			}
		}
		
		// Store_Item_Acquired
		if (screenId == BuyHelper.ScreenID.Store) {
			if (buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess) {
				// Store screen purchases send Store_Item_Acquired, plus Store_HC_Item_Acquired
				// when the item has a hard currency cost, except for the tutorial store item.
				if (GetItemUniqueIdentifier(storeData) != _tutorialStoreItem) {
					LogStoreItemAdquired(storeData);
					
					if (storeData.BuyCost.HardCurrency > 0) {
						LogStoreHCItemAdquired(storeData);
					}
					
					// Case-insensitive match on the category name, so GIFT or gift both count; the
					// redeemed item is described as its name, a dash and its id.
					if (storeData.Category.ToLower() == "Gift".ToLower()) {
						GiftRedeemed(storeData.ItemData.name + " - " + storeData.ItemData.Id);
					}
				}
			}
		}
		
		// Store_Item_Not_Enough_Money
		if (screenId == BuyHelper.ScreenID.Store && _notEnoughMoneySuggestItemFlag) {
			// Sent only when suggestion mode was started; LogStoreItemNotEnoughMoney further
			// requires that BuyFailed recorded an item.
			LogStoreItemNotEnoughMoney(buyResult);
		}
		
		// Store_Session
		if (screenId == BuyHelper.ScreenID.Store && _storeSessionActive) {
			// Feeds the YES or NO answers of Store_Session; the tutorial item does not count as
			// buying something.
			if (buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess) {
				if (GetItemUniqueIdentifier(storeData) != _tutorialStoreItem) {
					_storeSessionBoughtSomething = true;
				}
			
				// The IAP answer is set for any IAP item, the tutorial item included.
				if (storeData.IapCost.IsValid()) {
					_storeSessionBoughtIAP = true;
				}
			}
		}
		
		// Combat_Suggested_Item_Acquired
		if (screenId == BuyHelper.ScreenID.MiniStore) {
			// Purchases on the MiniStore screen send Combat_Suggested_Item_Acquired, and potions
			// also Combat_Suggested_Item_Acquired_Potion with stock and stat percentages.
			if (buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess) {
				LogCombatSuggestedItemAdquired(storeData);
				
				if (storeData.ItemData != null && ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Potion) {
					LogCombatSuggestedItemAdquiredPotion(storeData);
				}
			}
		}
		
		// IAP_Completed
		if (storeData.IapCost.IsValid()) {
			// IAP_Completed and IAP_Failed are sent for any screen, before the context fields they
			// read are cleared below.
			if (buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess) {
				LogIAPCompleted(storeData, screenId);
			}
		}
		// IAP_Failed
		if (storeData.IapCost.IsValid()) {
			// These four results count as failed IAPs; other failure results send no IAP_Failed.
			if (buyResult == BuyHelper.BuyResult.FailedCancel || buyResult == BuyHelper.BuyResult.FailedSugestedItemCancel || buyResult == BuyHelper.BuyResult.FailedIAP || buyResult == BuyHelper.BuyResult.FailedIAPCancelled) {
				LogIAPFailed(storeData, buyResult);
			}
		}
		
		// Hands the restore of the default continue time to the next Update.
		if (_flurrySessionContinueTimeIAPInProgress) {
			_flurrySessionContinueTimeIAPInProgress = false;
			_flurryRestoreSessionContinueDefaultTime = true;
		}
		
		// clean the fields related to the BuyProcess
		_lastIapItem = null;
		// Cleared after each completed flow so a later purchase cannot report this one's price,
		// error or shortfall.
		_lastIapItemPrice = null;
		_lastIapError = null;
		_notEnoughMoneyItem = null;
		_notEnoughMoneySuggestItemFlag = false;
		_notEnoughMoneyPlayerSC = 0;
		_notEnoughMoneyPlayerHC = 0;
	}
	
	//StoreItemCompare, Item, TargetX
	public void StoreItemCompare(ItemData equippedItem, StoreData storeItem) {
		// Forwards to LogStoreItemCompare, which sends nothing unless the owned item is
		// equippable.
		LogStoreItemCompare(equippedItem, storeItem);
	}
	
	// on Game_Combat
	public void CombatEndReward(int xp, int sc, bool victory, bool invictus) {
		// The result label is Won Invictus, Won or Lost; setting the reward flag stops EndCombat
		// from sending an Abandoned Game_Combat for the same fight.
		if (victory) {
			if (invictus) {
				LogGameCombat(xp, sc, "Won Invictus");
			} else {
				LogGameCombat(xp, sc, "Won");
			}
		} else {
			LogGameCombat(xp, sc, "Lost");
		}
		
		_gameCombatPlayerEarnedReward = true;
	}
	
	// on Game_Combat
	public void TournamentEndReward(TournamentData tournament, int xp, int sc, bool invictus) {
		// The tournament is identified by the last combat indices captured in StartCombat.
		LogGameTournament(tournament, xp, sc, invictus);
	}
	
	// on Game_Combat
	public void TournamentReplayEndReward(TournamentData tournament, int xp, int sc, bool wasInvictus, bool invictus) {
		LogGameTournamentReplay(tournament, xp, sc, wasInvictus, invictus);
	}
	
	// on Game_Combat
	public void StartCombat() {
		// Snapshot of where the fight is, used by each event that reports Last Combat or Combat
		// until the next StartCombat or a new session outside combat.
		_lastLeagueIndex = _leagueManager.CurrentLeagueIndex;
		_lastTournamentSetIndex = _leagueManager.CurrentTournamentSetIndex;
		_lastTournamentIndex = _leagueManager.CurrentTournamentIndex;
		_lastTierIndex = _leagueManager.CurrentTierIndex;
		_lastCombatIndex = _leagueManager.CurrentCombatIndex;
		// Stays Abandoned unless Update consumes a win or loss flag before EndCombat runs.
		_lastCombatResult = CombatResult.Abandoned;
		
		// Counts combats started after the session's first IAP, reported as Combats Since Buy.
		if (_boughtIAPInThisSession) {
			_combatsStartedSinceIAPBuy += 1;
		}
		
		// Current Hp at the start, later reported as Health Start beside the Hp read when
		// Game_Combat is logged.
		_gameCombatStartHealth = _gameManager.PlayerProfile.PlayerConfig.Stats.Hp;
		_gameCombatStartTime = GetAbsoluteTimeInSeconds();
		_gameCombatHealthPotionsUsed = 0;
		_gameCombatPlayerBlockAttempts = 0;
		_gameCombatPlayerBlocksSuccessful = 0;
		_gameCombatPlayerDodgeAttempts = 0;
		_gameCombatPlayerDodgesSuccessful = 0;
		_gameCombatPlayerParryAttempts = 0;
		_gameCombatPlayerParriesSuccessful = 0;
		_gameCombatPlayerAttacks = 0;
		_gameCombatPlayerScratches = 0;
		_gameCombatPlayerAttacksBlocked = 0;
		_gameCombatPlayerEarnedReward = false;
	}
	
	// on Game_Combat
	public void EndCombat(bool victory, bool invictus, bool quit) {
		// Abandoned is decided from the result field, so a tutorial fight whose win or loss flag
		// Update has not consumed yet is reported as abandoned here.
		if (_combatTutorialInProgress) {
			if (_lastCombatResult == CombatResult.Abandoned) {
				LogTutorialCombatAbandoned();
			}
			
			_combatTutorialInProgress = false;
		}
		
		// Any tutorial combat still in progress is closed with its time and session event; when
		// Update has already consumed a win or loss these flags are false and nothing is sent
		// twice.
		if (_tutorialCombat1InProgress) {
			_tutorialCombat1InProgress = false;
				
			AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat1StartTime);
				
			LogTutorialCombat1Session(false);
		}
		if (_tutorialCombat2InProgress) {
			_tutorialCombat2InProgress = false;
				
			AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat2StartTime);
				
			LogTutorialCombat2Session(false);
		}
		if (_tutorialCombat3InProgress) {
			_tutorialCombat3InProgress = false;
				
			AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat3StartTime);
				
			LogTutorialCombat3Session(false);
		}
		if (_tutorialCombat4InProgress) {
			_tutorialCombat4InProgress = false;
				
			AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat4StartTime);
				
			LogTutorialCombat4Session(false);
		}
		if (_tutorialCombat5InProgress) {
			_tutorialCombat5InProgress = false;
				
			AddTutorialTime(GetAbsoluteTimeInSeconds() - _tutorialCombat5StartTime);
				
			LogTutorialCombat5Session(false);
		}
		
		// Sent for each combat that reaches EndCombat, tutorial or not, with the counts gathered
		// since StartCombat.
		LogCombatUserBehaviors();

		_gameCombatPlayerSkipedCutscenes = 0;

		// Sometimes, durring tutorial, the player exits before finish, so we must check for pending Game_Combat data
		if (!_gameCombatPlayerEarnedReward) {
			// Combats that end without CombatEndReward get a zero-reward Abandoned entry, so
			// Game_Combat is sent even without a reward.
			LogGameCombat(0, 0, "Abandoned");
		}
	}
	
	// on GiftStoreCategory
	public void GiftStoreCategoryEvent(bool itensActive) {
		// The seconds in Gift_StoreCategory are measured from the current store category's entry
		// time.
		LogGiftStoreCategory(itensActive);
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerVictory(PlayerVictoryStageData victoryStageData) {
		// Only raises a flag; Update processes the win on its next call.
		_combatWonEventFlag = true;
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLost(PlayerLostStageData lostStageData) {
		_combatLostEventFlag = true;
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularBlockSuccessful() {
		// A successful block counts as an attempt and a success, a failed one only as an attempt;
		// Game_Combat_Death divides the two for the block success percentage.
		_gameCombatPlayerBlockAttempts += 1;
		_gameCombatPlayerBlocksSuccessful += 1;
		
		// Tutorial block counters grow only after the scripted steps have ended, and only for the
		// first and second tutorial combats.
		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1BlocksAfterSteps += 1;
		}
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2BlocksAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularBlockFailed() {
		_gameCombatPlayerBlockAttempts += 1;
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttackBlockSuccessful() {
		_gameCombatPlayerBlockAttempts += 1;
		_gameCombatPlayerBlocksSuccessful += 1;

		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1BlocksAfterSteps += 1;
		}
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2BlocksAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttackBlockFailed() {
		_gameCombatPlayerBlockAttempts += 1;
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularDodgeSuccessful() {
		// Dodges follow the same attempt and success pattern; successes also count for tutorial
		// combats 2 to 5 after their steps.
		_gameCombatPlayerDodgeAttempts += 1;
		_gameCombatPlayerDodgesSuccessful += 1;

		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2DodgesSuccessfulAfterSteps += 1;
		}
		
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3DodgesSuccessfulAfterSteps += 1;
		}
		
		if (_tutorialCombat4InProgress && !_tutorialCombat4StepsInProgress) {
			_tutorialCombat4DodgesSuccessfulAfterSteps += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5DodgesSuccessfulAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularDodgeFailed() {
		// Only the second tutorial combat tracks failed dodges.
		_gameCombatPlayerDodgeAttempts += 1;
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2DodgesFailAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttackDodgeSuccessful() {
		_gameCombatPlayerDodgeAttempts += 1;
		_gameCombatPlayerDodgesSuccessful += 1;
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2DodgesSuccessfulAfterSteps += 1;
		}
		
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3DodgesSuccessfulAfterSteps += 1;
		}
		
		if (_tutorialCombat4InProgress && !_tutorialCombat4StepsInProgress) {
			_tutorialCombat4DodgesSuccessfulAfterSteps += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5DodgesSuccessfulAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttackDodgeFailed() {
		_gameCombatPlayerDodgeAttempts += 1;
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2DodgesFailAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularParrySuccessful() {
		// Parries count for the combat totals and, after its steps, for the fifth tutorial combat.
		_gameCombatPlayerParryAttempts += 1;
		_gameCombatPlayerParriesSuccessful += 1;
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5ParriesAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularParryFailed() {
		_gameCombatPlayerParryAttempts += 1;
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttackParrySuccessful() {
		_gameCombatPlayerParryAttempts += 1;
		_gameCombatPlayerParriesSuccessful += 1;
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5ParriesAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttackParryFailed() {
		_gameCombatPlayerParryAttempts += 1;
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerScratch() {
		// Reported as Scratches in Game_Combat_User_Behaviors and as Glances After Steps in the
		// first two tutorial sessions.
		_gameCombatPlayerScratches += 1;
		
		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1ScratchesAfterSteps += 1;
		}
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2ScratchesAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerRegularAttack(float hitCount, bool critical) {
		// Counts one attack for the combat, for any open step 3 attack window, and for each
		// tutorial combat past its steps.
		_gameCombatPlayerAttacks += 1;
		
		if (_tutorialCombat1Step3AttackWindow) {
			_tutorialCombat1Step3Attacks += 1;
		}
		
		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1AttacksAfterSteps += 1;
		}
		
		if (_tutorialCombat2Step3AttackWindow) {
			_tutorialCombat2Step3Attacks += 1;
		}
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2AttacksAfterSteps += 1;
		}
		
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3AttacksAfterSteps += 1;
		}
		
		if (_tutorialCombat4InProgress && !_tutorialCombat4StepsInProgress) {
			_tutorialCombat4AttacksAfterSteps += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5AttacksAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerLastAttack(int lastAttackSize, int hitCount) {
		// Same as a regular attack, except that in the first tutorial combat it also counts as a
		// combo after the steps.
		_gameCombatPlayerAttacks += 1;
		
		if (_tutorialCombat1Step3AttackWindow) {
			_tutorialCombat1Step3Attacks += 1;
		}
		
		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1AttacksAfterSteps += 1;
		}
		
		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1CombosAfterSteps += 1;
		}
		
		if (_tutorialCombat2Step3AttackWindow) {
			_tutorialCombat2Step3Attacks += 1;
		}
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2AttacksAfterSteps += 1;
		}
				
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3AttacksAfterSteps += 1;
		}
				
		if (_tutorialCombat4InProgress && !_tutorialCombat4StepsInProgress) {
			_tutorialCombat4AttacksAfterSteps += 1;
		}
				
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5AttacksAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerAttackMissed() {
		// do nothing...
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerAttackBlocked() {
		// Reported as Enemy Blocks in Game_Combat_User_Behaviors.
		_gameCombatPlayerAttacksBlocked += 1;
	}
	
	/// <summary>
	/// Only the tutorial combats track specials: the fourth by level, where levels other than 1, 2
	/// and 3 are not counted, and the fifth as one total.
	/// </summary>
	public void PlayerSpecialAttack(int specialLevel) {
		if (_tutorialCombat4InProgress && !_tutorialCombat4StepsInProgress) {
			if (specialLevel == 1) {
				_tutorialCombat4Special1AfterSteps += 1;
			}
			if (specialLevel == 2) {
				_tutorialCombat4Special2AfterSteps += 1;
			}
			if (specialLevel == 3) {
				_tutorialCombat4Special3AfterSteps += 1;
			}
		}

		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5SpecialsAfterSteps += 1;
		}
	}
	
	/// <summary>
	/// Each call counts one enemy hit for any tutorial combat past its steps, whatever the amount.
	/// </summary>
	public void PlayerReduceHitPoints(ref float amount) {
		if (_tutorialCombat1InProgress && !_tutorialCombat1StepsInProgress) {
			_tutorialCombat1EnemyHitsAfterSteps += 1;
		}
		
		if (_tutorialCombat2InProgress && !_tutorialCombat2StepsInProgress) {
			_tutorialCombat2EnemyHitsAfterSteps += 1;
		}
		
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3EnemyHitsAfterSteps += 1;
		}
		
		if (_tutorialCombat4InProgress && !_tutorialCombat4StepsInProgress) {
			_tutorialCombat4EnemyHitsAfterSteps += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5EnemyHitsAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerHealthPotion() {
		// Only health potions add to the combat count shown in Game_Combat_Death; all three potion
		// kinds count for tutorial combats 3 and 5.
		_gameCombatHealthPotionsUsed += 1;
		
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3HealthPotionsUsed += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5PotionsAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerAttackPowerPotion() {
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3AttackPotionsUsed += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5PotionsAfterSteps += 1;
		}
	}
	
	// on Game_Combat_User_Behaviors
	public void PlayerStaminaPotion() {
		if (_tutorialCombat3InProgress && !_tutorialCombat3StepsInProgress) {
			_tutorialCombat3BlockPotionsUsed += 1;
		}
		
		if (_tutorialCombat5InProgress && !_tutorialCombat5StepsInProgress) {
			_tutorialCombat5PotionsAfterSteps += 1;
		}
	}

	// Game_LevelUp_SkillPoints, after level-up
	public void PlayerLevelUp(int totalSkillPoints, int healthSkillPoints, int attackSkillPoints, int blockSkillPoints) {
		// Like the forwarders below, only passes its arguments to the matching Log method, which
		// adds the session number and current player state.
		LogGamePlayerLevelUp(totalSkillPoints, healthSkillPoints, attackSkillPoints, blockSkillPoints);
	}
	
	// Game_LevelUp, after level up
	public void GameLevelUp(int earnedSC, int earnedHC, int extraSkillPoints) {
		LogGameLevelUp(earnedSC, earnedHC, extraSkillPoints);
	}
	
	// Game_SkillPoint, after level up
	public void GameSkillPoint(int healthSkill, int attackSkill, int blockSkill, int healthEquipBonus, int attackEquipBonus, int blockEquipBonus) {
		LogGameSkillPoint(healthSkill, attackSkill, blockSkill, healthEquipBonus, attackEquipBonus, blockEquipBonus);
	}
	
	// Social_Friends, after validate the FB access token
	public void SocialFriends(int netFriends, int gameFriends) {
		LogSocialFriends(netFriends, gameFriends);
	}
	
	// PlayHaven_Popup
	public void PlayHavenPopup(string action, string flow) {
		LogPlayHavenPopup(action, flow);
	}
	
	// PlayHaven_MoreGames
	public void PlayHavenMoreGames(string action, string flow) {
		LogPlayHavenMoreGames(action, flow);
	}
	
	// Store_OfferBanner
	public void StoreOfferBannerClick(string flow, string item) {
		LogStoreOfferBannerClick(flow, item);
	}
	
	// Gift_Available
	public void GiftAvailable(string item) {
		LogGiftAvailable(item);
	}
	
	/// <summary>
	/// Also called from BuyProcessCompleted for gift category purchases on the Store screen.
	/// </summary>
	public void GiftRedeemed(string item) {
		LogGiftRedeemed(item);
	}
	
	/// <summary>
	/// Common start for each tutorial combat: marks a tutorial fight in progress and snapshots its
	/// indices for the Tutorial_Combat events, separate from the last-combat indices that
	/// StartCombat sets.
	/// </summary>
	public void StartTutorialCombat() {
		_combatTutorialInProgress = true;
		_tutorialLeagueIndex = _leagueManager.CurrentLeagueIndex;
		_tutorialTournamentSetIndex = _leagueManager.CurrentTournamentSetIndex;
		_tutorialTournamentIndex = _leagueManager.CurrentTournamentIndex;
		_tutorialTierIndex = _leagueManager.CurrentTierIndex;
		_tutorialCombatIndex = _leagueManager.CurrentCombatIndex;
		
		LogTutorialCombatStarted();
	}
	
	/// <summary>
	/// Starts the timed Tutorial_Combat1_Session event with zeroed counters; Update ends the same
	/// event on a win or loss, or EndCombat does.
	/// </summary>
	public void StartTutorialCombat1() {
		StartTutorialCombat();
		
		_tutorialCombat1InProgress = true;
		_tutorialCombat1StepsInProgress = true;
		
		// The start time is set before the session event is opened below, so that event reports 0
		// seconds.
		_tutorialCombat1StartTime = GetAbsoluteTimeInSeconds();
		_tutorialCombat1EndStepsTime = 0;
		_tutorialCombat1BlocksAfterSteps = 0;
		_tutorialCombat1AttacksAfterSteps = 0;
		_tutorialCombat1ScratchesAfterSteps = 0;
		_tutorialCombat1EnemyHitsAfterSteps = 0;
		_tutorialCombat1CombosAfterSteps = 0;
		
		LogTutorialCombat1Session(true);
	}
	
	/// <summary>
	/// From here on the AfterSteps counters grow, and the session event splits its time at this
	/// moment.
	/// </summary>
	public void EndTutorialCombat1Steps() {
		_tutorialCombat1StepsInProgress = false;
		_tutorialCombat1EndStepsTime = GetAbsoluteTimeInSeconds();
	}
	
	/// <summary>
	/// Step events are timed events paired by name; the seconds parameter is measured from
	/// _tutorialStepStartTime set here, so the start event reports about 0.
	/// </summary>
	public void StartTutorialCombat1Step1() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat1Step1(true);
	}
	
	public void EndTutorialCombat1Step1() {
		LogTutorialCombat1Step1(false);
	}
	
	public void StartTutorialCombat1Step2() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat1Step2(true);
	}
	
	public void EndTutorialCombat1Step2() {
		LogTutorialCombat1Step2(false);
	}
	
	public void StartTutorialCombat1Step3() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat1Step3(true);
	}
	
	public void EndTutorialCombat1Step3() {
		LogTutorialCombat1Step3(false);
	}
	
	/// <summary>
	/// Opens a window that counts attacks whatever the InProgress flags say; the count starts from
	/// 0 each time.
	/// </summary>
	public void StartTutorialCombat1Step3AttackWindow() {
		_tutorialCombat1Step3AttackWindow = true;
		_tutorialCombat1Step3Attacks = 0;
	}
	
	public void EndTutorialCombat1Step3AttackWindow() {
		// Logs only if the window is open, so a second end call sends nothing.
		if (_tutorialCombat1Step3AttackWindow) {
			_tutorialCombat1Step3AttackWindow = false;
		
			LogTutorialCombat1Step3AttackWindow();
		}
	}
	
	/// <summary>
	/// Same shape as the first tutorial combat, with dodge counters added.
	/// </summary>
	public void StartTutorialCombat2() {
		StartTutorialCombat();
		
		_tutorialCombat2InProgress = true;
		_tutorialCombat2StepsInProgress = true;
		
		_tutorialCombat2StartTime = GetAbsoluteTimeInSeconds();
		_tutorialCombat2EndStepsTime = 0;
		_tutorialCombat2BlocksAfterSteps = 0;
		_tutorialCombat2AttacksAfterSteps = 0;
		_tutorialCombat2ScratchesAfterSteps = 0;
		_tutorialCombat2EnemyHitsAfterSteps = 0;
		_tutorialCombat2DodgesSuccessfulAfterSteps = 0;
		_tutorialCombat2DodgesFailAfterSteps = 0;
		
		LogTutorialCombat2Session(true);
	}
	
	public void EndTutorialCombat2Steps() {
		_tutorialCombat2StepsInProgress = false;
		_tutorialCombat2EndStepsTime = GetAbsoluteTimeInSeconds();
	}
	
	public void StartTutorialCombat2Step1() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat2Step1(true);
	}
	
	public void EndTutorialCombat2Step1() {
		LogTutorialCombat2Step1(false);
	}
	
	public void StartTutorialCombat2Step2() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat2Step2(true);
	}
	
	public void EndTutorialCombat2Step2() {
		LogTutorialCombat2Step2(false);
	}
	
	public void StartTutorialCombat2Step3() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat2Step3(true);
	}
	
	public void EndTutorialCombat2Step3() {
		LogTutorialCombat2Step3(false);
	}
	
	public void StartTutorialCombat2Step3AttackWindow() {
		_tutorialCombat2Step3AttackWindow = true;
		_tutorialCombat2Step3Attacks = 0;
	}
	
	public void EndTutorialCombat2Step3AttackWindow() {
		if (_tutorialCombat2Step3AttackWindow) {
			_tutorialCombat2Step3AttackWindow = false;
		
			LogTutorialCombat2Step3AttackWindow();
		}
	}
	
	/// <summary>
	/// Third tutorial combat: also zeroes the per-kind potion counters.
	/// </summary>
	public void StartTutorialCombat3() {
		StartTutorialCombat();
		
		_tutorialCombat3InProgress = true;
		_tutorialCombat3StepsInProgress = true;
		
		_tutorialCombat3StartTime = GetAbsoluteTimeInSeconds();
		_tutorialCombat3EndStepsTime = 0;
		_tutorialCombat3AttacksAfterSteps = 0;
		_tutorialCombat3EnemyHitsAfterSteps = 0;
		_tutorialCombat3DodgesSuccessfulAfterSteps = 0;
		
		_tutorialCombat3HealthPotionsUsed = 0;
		_tutorialCombat3AttackPotionsUsed = 0;
		_tutorialCombat3BlockPotionsUsed = 0;
		
		LogTutorialCombat3Session(true);
	}
	
	public void EndTutorialCombat3Steps() {
		_tutorialCombat3StepsInProgress = false;
		_tutorialCombat3EndStepsTime = GetAbsoluteTimeInSeconds();
	}
	
	public void StartTutorialCombat3Step1() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat3Step1(true);
	}
	
	public void EndTutorialCombat3Step1() {
		LogTutorialCombat3Step1(false);
	}
	
	public void StartTutorialCombat3Step2() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat3Step2(true);
	}
	
	public void EndTutorialCombat3Step2() {
		LogTutorialCombat3Step2(false);
	}
	
	public void StartTutorialCombat3Step3() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat3Step3(true);
	}
	
	public void EndTutorialCombat3Step3() {
		LogTutorialCombat3Step3(false);
	}
	
	/// <summary>
	/// Fourth tutorial combat: also zeroes the per-level special counters.
	/// </summary>
	public void StartTutorialCombat4() {
		StartTutorialCombat();
		
		_tutorialCombat4InProgress = true;
		_tutorialCombat4StepsInProgress = true;
		
		_tutorialCombat4StartTime = GetAbsoluteTimeInSeconds();
		_tutorialCombat4EndStepsTime = 0;
		_tutorialCombat4AttacksAfterSteps = 0;
		_tutorialCombat4EnemyHitsAfterSteps = 0;
		_tutorialCombat4DodgesSuccessfulAfterSteps = 0;
		
		_tutorialCombat4Special1AfterSteps = 0;
		_tutorialCombat4Special2AfterSteps = 0;
		_tutorialCombat4Special3AfterSteps = 0;
		
		LogTutorialCombat4Session(true);
	}
	
	public void EndTutorialCombat4Steps() {
		_tutorialCombat4StepsInProgress = false;
		_tutorialCombat4EndStepsTime = GetAbsoluteTimeInSeconds();
	}
	
	public void StartTutorialCombat4Step1() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat4Step1(true);
	}
	
	public void EndTutorialCombat4Step1() {
		LogTutorialCombat4Step1(false);
	}
	
	public void StartTutorialCombat4Step2() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat4Step2(true);
	}
	
	public void EndTutorialCombat4Step2() {
		LogTutorialCombat4Step2(false);
	}
	
	public void StartTutorialCombat4Step3() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat4Step3(true);
	}
	
	public void EndTutorialCombat4Step3() {
		LogTutorialCombat4Step3(false);
	}
	
	/// <summary>
	/// Fifth tutorial combat; a win while it is in progress is what completes the tutorial in
	/// Update.
	/// </summary>
	public void StartTutorialCombat5() {
		StartTutorialCombat();
		
		_tutorialCombat5InProgress = true;
		_tutorialCombat5StepsInProgress = true;
		
		_tutorialCombat5StartTime = GetAbsoluteTimeInSeconds();
		_tutorialCombat5EndStepsTime = 0;
		_tutorialCombat5AttacksAfterSteps = 0;
		_tutorialCombat5EnemyHitsAfterSteps = 0;
		_tutorialCombat5DodgesSuccessfulAfterSteps = 0;
		_tutorialCombat5SpecialsAfterSteps = 0;
		_tutorialCombat5ParriesAfterSteps = 0;
		_tutorialCombat5PotionsAfterSteps = 0;
		
		LogTutorialCombat5Session(true);
	}
	
	public void EndTutorialCombat5Steps() {
		_tutorialCombat5StepsInProgress = false;
		_tutorialCombat5EndStepsTime = GetAbsoluteTimeInSeconds();
	}
	
	public void StartTutorialCombat5Step1() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat5Step1(true);
	}
	
	public void EndTutorialCombat5Step1() {
		LogTutorialCombat5Step1(false);
	}
	
	public void StartTutorialCombat5Step2() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialCombat5Step2(true);
	}
	
	public void EndTutorialCombat5Step2() {
		LogTutorialCombat5Step2(false);
	}
	
	/// <summary>
	/// Reuses the shared step start time, so starting it resets the timer of any tutorial step
	/// still open.
	/// </summary>
	public void StartTutorialStore() {
		_tutorialStepStartTime = GetAbsoluteTimeInSeconds();
		
		LogTutorialStore(true);
	}
	
	public void EndTutorialStore() {
		LogTutorialStore(false);
	}
	/// <summary>
	/// Each received notification only logs an event with the session number.
	/// </summary>
	private void localNotificationReceived(string info) {
        LogLocalNotification();
    }

    private void remoteNotificationReceived(Hashtable dict) {
        LogPushNotification();
    }

	/// <summary>
    /// Starts a new session with Flurry API Key
    /// </summary>
    /// <param name="apiKey">Api key.</param>
    public void StartSession(string apiKey)
    {
        FlurryAndroid.onStartSession(apiKey);
    }

    /// <summary>
    /// Logs the event with the user id as its only parameter.
    /// </summary>
    /// <param name="eventName">Name of event.</param>
    /// <param name="isTimed">If set to <c>true</c> it's a timed event.</param>
    public void LogEvent(string eventName, bool isTimed)
    {

        // Sends only the user id; used for App_Installed.
        Dictionary<string, string> newEventParams = new Dictionary<string, string>();
        
    	newEventParams.Add("UserID", _flurryPlayerUniqueId);

		FlurryAndroid.logEvent(eventName, newEventParams, isTimed);
    }

    /// <summary>
    /// Logs the event with parameters (overloaded method with parameters).
    /// </summary>
    /// <param name="eventName">Name of event.</param>
    /// <param name="parameters">Dictionary of parameters.</param>
    /// <param name="isTimed">If set to <c>true</c> it's a timed event.</param>
    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed) {
    	
    	// Adds the UserID key to the caller's dictionary before sending, so that dictionary must
    	// not already hold that key, since Dictionary.Add throws on a duplicate.
    	parameters.Add("UserID", _flurryPlayerUniqueId);
		
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}
	
	/// <summary>
	/// Ends a timed event by name; the overload below passes final parameters with the end, which
	/// is how step and session seconds are reported.
	/// </summary>
	public void LogEventEnd(string eventName) {
		FlurryAndroid.endTimedEvent(eventName);
	}

	public void LogEventEnd(string eventName, Dictionary<string, string> parameters) {
    	FlurryAndroid.endTimedEvent(eventName, parameters);
	}

    /// <summary>
    /// Ends the session (which also calls sendAllReports())
    /// </summary>
    public void EndSession()
    {
        FlurryAndroid.onEndSession();
    }

    public void SetDebugLogEnabled()
    {
    }

    /// <summary>
    /// Sets the user ID so that the user can be identified easily in the dashboard
    /// </summary>
    /// <param name="userId">User unique identifier</param>
    public void SetUserID(string userId)
    {
        FlurryAndroid.setUserID(userId);
    }

    /// <summary>
    /// Sets the session continue seconds
    /// This is the length of time the app can be on the background before Flurry will start a new session
    /// The default value is 10 seconds
    /// </summary>
    /// <param name="seconds">s.</param>
    public void SetSessionContinueSeconds(int seconds)
    {
        // Example: 10 seconds becomes 10000 milliseconds.
        FlurryAndroid.setContinueSessionMillis(seconds * 1000);
    }

    /// <summary>
    /// Get the unique device identifier...
    /// </summary>
    public string GenerateUniqueIdentifier()
    {
        // Tries the sources in order and keeps the first non-null one.
        string uniqueIdentifier = null;
        
        // The current Android activity is needed to reach the phone system service.
        var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity  = actClass.GetStatic<AndroidJavaObject>("currentActivity");
 
        if (uniqueIdentifier == null) {
            if (Debug.isDebugBuild)
                Debug.Log("Trying to get unique device id...");
            // A null service skips straight to the hardware serial.
            AndroidJavaObject pidObj = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
            if (pidObj != null) {
                uniqueIdentifier = pidObj.Call<string>("getDeviceId");
            }
        }
        if (uniqueIdentifier == null) {
            if (Debug.isDebugBuild)
                Debug.Log("Trying to get hardware serial number...");
            
            AndroidJavaClass buildclass = new AndroidJavaClass("android.os.Build");
            
            if (buildclass != null) {
	            // Reading the serial can throw on some devices. The exception is swallowed and the
	            // random id below stands in.
	            try {
                    uniqueIdentifier = buildclass.GetStatic<string> ("SERIAL");
                } catch (System.Exception exception) {
                    if (Debug.isDebugBuild)
                        Debug.Log("Caught exception: " + exception.ToString());
                    uniqueIdentifier = null;
                }
            }
        }
        
        // A non-null result is kept as returned, so the format of the id depends on which source
        // supplied it.
        if (uniqueIdentifier != null) {
            if (Debug.isDebugBuild)
                Debug.Log("Use following device id: " + uniqueIdentifier);
        } else {
            if (Debug.isDebugBuild)
                Debug.Log("Couldn't get device id" );
            // A random id stands in, kept like any other.
            uniqueIdentifier = Guid.NewGuid().ToString();
        }
        
        return uniqueIdentifier;
    }

	/// <summary>
	/// Whole seconds elapsed since a fixed local-time epoch; the value fits an int for about 68
	/// years after it. Stored start times all use this measure, so their differences give
	/// durations.
	/// </summary>
	public int GetAbsoluteTimeInSeconds() {
		DateTime time = new DateTime(2010, 1, 1);
		DateTime now = DateTime.Now;
		
		// Example: a now one day and 30.7 seconds after the epoch gives 86430.7 total seconds,
		// which the int cast truncates to 86430.
		long ticks = now.Ticks - time.Ticks;
		
		return (int) new TimeSpan(ticks).TotalSeconds;
	}
	
	/// <summary>
	/// Indices are zero-based, so 1 is added for display and -1 shows as 0. Example: league 0, set
	/// 1, tournament 2, tier 0, combat 3 gives League: 1; Tournament Type: Elite; Tournament: 3;
	/// Tier: 1; Combat: 4.
	/// </summary>
	public string GetLastCombatIndexString() {
		string combatIndex = string.Empty;
		
		combatIndex += "League: " + (_lastLeagueIndex + 1);
		if (_lastTournamentSetIndex == 0) {
			combatIndex += "; Tournament Type: " + TournamentType.Regular.ToString();
		} else if (_lastTournamentSetIndex == 1) {
			combatIndex += "; Tournament Type: " + TournamentType.Elite.ToString();
		} else {
			combatIndex += "; Tournament Type: " + TournamentType.None.ToString();
		}
		combatIndex += "; Tournament: " + (_lastTournamentIndex + 1);
		combatIndex += "; Tier: " + (_lastTierIndex + 1);
		combatIndex += "; Combat: " + (_lastCombatIndex + 1);
		
		return combatIndex;
	}
	
	/// <summary>
	/// Same format without tier and combat.
	/// </summary>
	public string GetLastTournamentIndexString() {
		string combatIndex = string.Empty;
		
		combatIndex += "League: " + (_lastLeagueIndex + 1);
		if (_lastTournamentSetIndex == 0) {
			combatIndex += "; Tournament Type: " + TournamentType.Regular.ToString();
		} else if (_lastTournamentSetIndex == 1) {
			combatIndex += "; Tournament Type: " + TournamentType.Elite.ToString();
		} else {
			combatIndex += "; Tournament Type: " + TournamentType.None.ToString();
		}
		combatIndex += "; Tournament: " + (_lastTournamentIndex + 1);
		
		return combatIndex;
	}
	
	/// <summary>
	/// Same format built from the tutorial snapshot taken in StartTutorialCombat.
	/// </summary>
	public string GetTutorialCombatIndexString() {
		string combatIndex = string.Empty;
		
		combatIndex += "League: " + (_tutorialLeagueIndex + 1);
		if (_tutorialTournamentSetIndex == 0) {
			combatIndex += "; Tournament Type: " + TournamentType.Regular.ToString();
		} else if (_tutorialTournamentSetIndex == 1) {
			combatIndex += "; Tournament Type: " + TournamentType.Elite.ToString();
		} else {
			combatIndex += "; Tournament Type: " + TournamentType.None.ToString();
		}
		combatIndex += "; Tournament: " + (_tutorialTournamentIndex + 1);
		combatIndex += "; Tier: " + (_tutorialTierIndex + 1);
		combatIndex += "; Combat: " + (_tutorialCombatIndex + 1);
		
		return combatIndex;
	}
	
	/// <summary>
	/// Accumulates across sessions in PlayerPrefs until the tutorial is marked complete; after
	/// that, calls change nothing. Example: adding 120 and then 95 seconds leaves 215.
	/// </summary>
	private void AddTutorialTime(int seconds) {
		if (PlayerPrefs.GetInt(SAVE_TAG_FLURRY_COMPLETED_TUTORIAL, 0) == 0) {
			int tutorialTime = PlayerPrefs.GetInt(SAVE_TAG_FLURRY_TUTORIAL_TIME, 0);
			
			tutorialTime += seconds;
			
			PlayerPrefs.SetInt(SAVE_TAG_FLURRY_TUTORIAL_TIME, tutorialTime);
		}
	}
	
	/// <summary>
	/// Runs once per install: the flag is set before logging, so later calls and AddTutorialTime
	/// stop.
	/// </summary>
	private void CompletedTutorial() {
		if (PlayerPrefs.GetInt(SAVE_TAG_FLURRY_COMPLETED_TUTORIAL, 0) == 0) {
			PlayerPrefs.SetInt(SAVE_TAG_FLURRY_COMPLETED_TUTORIAL, 1);
			
			int tutorialTime = PlayerPrefs.GetInt(SAVE_TAG_FLURRY_TUTORIAL_TIME, 0);
			
			LogTutorialComplete(tutorialTime);
		}
	}
	
	/// <summary>
	/// Example: item data with id X inside a store entry with id Y gives X_Y; a store entry without
	/// item data gives its own id.
	/// </summary>
	private string GetItemUniqueIdentifier(StoreData storeData) {
		string itemUniqueId = string.Empty;
		
		if (storeData.ItemData != null) {
			itemUniqueId = storeData.ItemData.Id + "_" + storeData.Id;
		} else {
			itemUniqueId = storeData.Id;
		}
		
		return itemUniqueId;
	}
	
	/// <summary>
	/// Checked in this order, so an IAP item reports IAP even if it also has a buy cost, and an
	/// item with both hard and soft cost reports HC.
	/// </summary>
	private string GetItemCurrencyType(StoreData storeData) {
		if (storeData.IapCost.IsValid()) {
			return "IAP";
		} else if (storeData.BuyCost.HardCurrency > 0) {
			return "HC";
		} else if (storeData.BuyCost.SoftCurrency > 0) {
			return "SC";
		} else {
			return "FREE";
		}
	}
	
	/// <summary>
	/// IAP prices come only from the popup price string, and only while this is the StoreData given
	/// to OpenIAPBuyPopup and not yet cleared; other prices are the currency amount, chosen in the
	/// same order as GetItemCurrencyType.
	/// </summary>
	private string GetItemPrice(StoreData storeData) {
		if (storeData.IapCost.IsValid()) {
			if (_lastIapItem == storeData && _lastIapItemPrice != null) {
				return _lastIapItemPrice;
			} else {
				return "Could not get item price";
			}
		} else if (storeData.BuyCost.HardCurrency > 0) {
			return storeData.BuyCost.HardCurrency.ToString();
		} else if (storeData.BuyCost.SoftCurrency > 0) {
			return storeData.BuyCost.SoftCurrency.ToString();
		} else {
			return "0";
		}
	}
	
	private void LogAppInstalled() {
		LogEvent("App_Installed", false);
	}
	
	/// <summary>
	/// Sent once per session from InitSession, before the exit condition is reset to Crashed.
	/// </summary>
	private void LogAppInit() {
		string bundleVersion = string.Empty;
		if (AppManager.Instance != null && AppManager.Instance.LoadedAssetBundlesId != null) {
			bundleVersion = AppManager.Instance.LoadedAssetBundlesId;
		}
		
		// Zero on the first run, since the saved last play time then defaults to this session's
		// start.
		int secondsSinceLastPlay = _currentSessionStartTime - _lastSessionStartTime;
		// Integer division truncates, so 90000 seconds gives 1 day.
		int daysSinceLastPlay = secondsSinceLastPlay / (24*60*60);
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Device Model", Utils.GetIphoneGeneration().ToString());
		newEventParams.Add("Entry", _startCondition.ToString());
		newEventParams.Add("Last Exit Condition", _lastExitCondition.ToString());
		newEventParams.Add("Seconds Since Last Play", secondsSinceLastPlay.ToString());
		newEventParams.Add("OS", SystemInfo.operatingSystem);
		newEventParams.Add("Days Since Last Play", daysSinceLastPlay.ToString());
		newEventParams.Add("Bundle Version", bundleVersion);
		
		LogEventWithParameters("App_Init", newEventParams, false);
	}
	
	/// <summary>
	/// Sent on each pause outside an IAP flow, just before the Flurry session ends.
	/// </summary>
	private void LogAppSession() {
		// Counts from InitSession's start time, so short absences that keep the session are
		// included.
		int currentSessionTime = GetAbsoluteTimeInSeconds() - _currentSessionStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Game State", _gameManager.CurrentState.ToString());
		newEventParams.Add("Session Seconds", currentSessionTime.ToString());
		newEventParams.Add("Combats Won", _combatsWonInSession.ToString());
		newEventParams.Add("Combats Lost", _combatsLostInSession.ToString());
		newEventParams.Add("Exit Event", _lastExitCondition.ToString());
		// Whole days since install, floored: 36 hours gives 1.
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		
		LogEventWithParameters("App_Session", newEventParams, false);
	}
	
	private void LogAppSessionPayingUser() {
		int currentSessionTime = GetAbsoluteTimeInSeconds() - _currentSessionStartTime;
		// Measured from the first IAP of this session.
		int currentSessionTimeSinceBought = GetAbsoluteTimeInSeconds() - _boughtIAPTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Game State", _gameManager.CurrentState.ToString());
		newEventParams.Add("Session Seconds", currentSessionTime.ToString());
		newEventParams.Add("Session Seconds Since Buy", currentSessionTimeSinceBought.ToString());
		newEventParams.Add("Combats Since Buy", _combatsStartedSinceIAPBuy.ToString());
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		
		LogEventWithParameters("App_Session_Paying_User", newEventParams, false);
	}
	
	/// <summary>
	/// The four Tutorial_Combat events share this parameter set: the session number and the
	/// tutorial combat index string.
	/// </summary>
	private void LogTutorialCombatStarted() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Combat", GetTutorialCombatIndexString());
		
		LogEventWithParameters("Tutorial_Combat_Started", newEventParams, false);
	}
	
	private void LogTutorialCombatDeath() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Combat", GetTutorialCombatIndexString());
		
		LogEventWithParameters("Tutorial_Combat_Death", newEventParams, false);
	}
	
	private void LogTutorialCombatAbandoned() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Combat", GetTutorialCombatIndexString());
		
		LogEventWithParameters("Tutorial_Combat_Abandoned", newEventParams, false);
	}
	
	private void LogTutorialCombatConcluded() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Combat", GetTutorialCombatIndexString());
		
		LogEventWithParameters("Tutorial_Combat_Concluded", newEventParams, false);
	}
	
	/// <summary>
	/// On start the step time was just set, so Seconds at this Step is about 0; on end it is the
	/// time spent in the step. The other step logs follow the same pattern.
	/// </summary>
	private void LogTutorialCombat1Step1(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat1_Step1", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat1_Step1", newEventParams);
		}
	}
	
	private void LogTutorialCombat1Step2(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat1_Step2", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat1_Step2", newEventParams);
		}
	}
	
	private void LogTutorialCombat1Step3(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat1_Step3", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat1_Step3", newEventParams);
		}
	}
	
	/// <summary>
	/// Reports the attacks counted while the window was open.
	/// </summary>
	private void LogTutorialCombat1Step3AttackWindow() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Attacks", _tutorialCombat1Step3Attacks.ToString());
		
		LogEventWithParameters("Tutorial_Combat1_Step3_AttackWindow", newEventParams, false);
	}
	
	/// <summary>
	/// Splits the combat time at the end of the steps. Example: started at 100, steps ended at 160,
	/// logged at 200 gives 60 during, 40 after and 100 total. The other session logs use the same
	/// split.
	/// </summary>
	private void LogTutorialCombat1Session(bool start) {
		int duringStepsTime = 0;
		int afterStepsTime = 0;
		int totalTime = 0;
		
		// While the steps are still running, all elapsed time counts as during steps and none as
		// after.
		if (_tutorialCombat1StepsInProgress) {
			// during steps, have to use current time (will be probabely only when the player dies or abandons on the first combat)
			duringStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat1StartTime;
			afterStepsTime = 0;
		} else {
			duringStepsTime = _tutorialCombat1EndStepsTime - _tutorialCombat1StartTime;
			afterStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat1EndStepsTime;
		}
		
		totalTime = duringStepsTime + afterStepsTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds During Steps", duringStepsTime.ToString());
		newEventParams.Add("Seconds After Steps", afterStepsTime.ToString());
		newEventParams.Add("Seconds Total", totalTime.ToString());
		newEventParams.Add("Blocks After Steps", _tutorialCombat1BlocksAfterSteps.ToString());
		newEventParams.Add("Attacks After Steps", _tutorialCombat1AttacksAfterSteps.ToString());
		newEventParams.Add("Glances After Steps", _tutorialCombat1ScratchesAfterSteps.ToString());
		newEventParams.Add("Enemy Hits", _tutorialCombat1EnemyHitsAfterSteps.ToString());
		newEventParams.Add("Combos", _tutorialCombat1CombosAfterSteps.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat1_Session", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat1_Session", newEventParams);
		}
	}
	
	private void LogTutorialCombat2Step1(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat2_Step1", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat2_Step1", newEventParams);
		}
	}
	
	private void LogTutorialCombat2Step2(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat2_Step2", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat2_Step2", newEventParams);
		}
	}
	
	private void LogTutorialCombat2Step3(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat2_Step3", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat2_Step3", newEventParams);
		}
	}
	
	private void LogTutorialCombat2Step3AttackWindow() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Attacks", _tutorialCombat2Step3Attacks.ToString());
		
		LogEventWithParameters("Tutorial_Combat2_Step3_AttackWindow", newEventParams, false);
	}
	
	private void LogTutorialCombat2Session(bool start) {
		int duringStepsTime = 0;
		int afterStepsTime = 0;
		int totalTime = 0;
		
		if (_tutorialCombat2StepsInProgress) {
			// during steps, have to use current time (will be probabely only when the player dies or abandons on the first combat)
			duringStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat2StartTime;
			afterStepsTime = 0;
		} else {
			duringStepsTime = _tutorialCombat2EndStepsTime - _tutorialCombat2StartTime;
			afterStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat2EndStepsTime;
		}
		
		totalTime = duringStepsTime + afterStepsTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds During Steps", duringStepsTime.ToString());
		newEventParams.Add("Seconds After Steps", afterStepsTime.ToString());
		newEventParams.Add("Seconds Total", totalTime.ToString());
		newEventParams.Add("Blocks After Steps", _tutorialCombat2BlocksAfterSteps.ToString());
		newEventParams.Add("Attacks After Steps", _tutorialCombat2AttacksAfterSteps.ToString());
		newEventParams.Add("Glances After Steps", _tutorialCombat2ScratchesAfterSteps.ToString());
		newEventParams.Add("Enemy Hits", _tutorialCombat2EnemyHitsAfterSteps.ToString());
		newEventParams.Add("Dodges Successful", _tutorialCombat2DodgesSuccessfulAfterSteps.ToString());
		newEventParams.Add("Dodges Failed", _tutorialCombat2DodgesFailAfterSteps.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat2_Session", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat2_Session", newEventParams);
		}
	}
	
	private void LogTutorialCombat3Step1(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat3_Step1", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat3_Step1", newEventParams);
		}
	}
	
	private void LogTutorialCombat3Step2(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat3_Step2", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat3_Step2", newEventParams);
		}
	}
	
	private void LogTutorialCombat3Step3(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat3_Step3", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat3_Step3", newEventParams);
		}
	}
	
	private void LogTutorialCombat3Session(bool start) {
		int duringStepsTime = 0;
		int afterStepsTime = 0;
		int totalTime = 0;
		
		if (_tutorialCombat3StepsInProgress) {
			// during steps, have to use current time (will be probabely only when the player dies or abandons on the first combat)
			duringStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat3StartTime;
			afterStepsTime = 0;
		} else {
			duringStepsTime = _tutorialCombat3EndStepsTime - _tutorialCombat3StartTime;
			afterStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat3EndStepsTime;
		}
		
		totalTime = duringStepsTime + afterStepsTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds During Steps", duringStepsTime.ToString());
		newEventParams.Add("Seconds After Steps", afterStepsTime.ToString());
		newEventParams.Add("Seconds Total", totalTime.ToString());
		newEventParams.Add("Attacks After Steps", _tutorialCombat3AttacksAfterSteps.ToString());
		newEventParams.Add("Enemy Hits", _tutorialCombat3EnemyHitsAfterSteps.ToString());
		newEventParams.Add("Dodges", _tutorialCombat3DodgesSuccessfulAfterSteps.ToString());
		newEventParams.Add("Health Potions Used", _tutorialCombat3HealthPotionsUsed.ToString());
		newEventParams.Add("Attack Potions Used", _tutorialCombat3AttackPotionsUsed.ToString());
		newEventParams.Add("Block Potions Used", _tutorialCombat3BlockPotionsUsed.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat3_Session", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat3_Session", newEventParams);
		}
	}
	
	private void LogTutorialCombat4Step1(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat4_Step1", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat4_Step1", newEventParams);
		}
	}
	
	private void LogTutorialCombat4Step2(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat4_Step2", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat4_Step2", newEventParams);
		}
	}
	
	private void LogTutorialCombat4Step3(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat4_Step3", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat4_Step3", newEventParams);
		}
	}
	
	private void LogTutorialCombat4Session(bool start) {
		int duringStepsTime = 0;
		int afterStepsTime = 0;
		int totalTime = 0;
		
		if (_tutorialCombat4StepsInProgress) {
			// during steps, have to use current time (will be probabely only when the player dies or abandons on the first combat)
			duringStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat4StartTime;
			afterStepsTime = 0;
		} else {
			duringStepsTime = _tutorialCombat4EndStepsTime - _tutorialCombat4StartTime;
			afterStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat4EndStepsTime;
		}
		
		totalTime = duringStepsTime + afterStepsTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds During Steps", duringStepsTime.ToString());
		newEventParams.Add("Seconds After Steps", afterStepsTime.ToString());
		newEventParams.Add("Seconds Total", totalTime.ToString());
		newEventParams.Add("Attacks After Steps", _tutorialCombat4AttacksAfterSteps.ToString());
		newEventParams.Add("Enemy Hits", _tutorialCombat4EnemyHitsAfterSteps.ToString());
		newEventParams.Add("Dodges", _tutorialCombat4DodgesSuccessfulAfterSteps.ToString());
		newEventParams.Add("Special1", _tutorialCombat4Special1AfterSteps.ToString());
		newEventParams.Add("Special2", _tutorialCombat4Special2AfterSteps.ToString());
		newEventParams.Add("Special3", _tutorialCombat4Special3AfterSteps.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat4_Session", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat4_Session", newEventParams);
		}
	}
	
	private void LogTutorialCombat5Step1(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat5_Step1", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat5_Step1", newEventParams);
		}
	}
	
	private void LogTutorialCombat5Step2(bool start) {
		int stepSeconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds at this Step", stepSeconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat5_Step2", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat5_Step2", newEventParams);
		}
	}
	
	private void LogTutorialCombat5Session(bool start) {
		int duringStepsTime = 0;
		int afterStepsTime = 0;
		int totalTime = 0;
		
		if (_tutorialCombat5StepsInProgress) {
			// during steps, have to use current time (will be probabely only when the player dies or abandons on the first combat)
			duringStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat5StartTime;
			afterStepsTime = 0;
		} else {
			duringStepsTime = _tutorialCombat5EndStepsTime - _tutorialCombat5StartTime;
			afterStepsTime = GetAbsoluteTimeInSeconds() - _tutorialCombat5EndStepsTime;
		}
		
		totalTime = duringStepsTime + afterStepsTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds During Steps", duringStepsTime.ToString());
		newEventParams.Add("Seconds After Steps", afterStepsTime.ToString());
		newEventParams.Add("Seconds Total", totalTime.ToString());
		newEventParams.Add("Attacks After Steps", _tutorialCombat5AttacksAfterSteps.ToString());
		newEventParams.Add("Enemy Hits", _tutorialCombat5EnemyHitsAfterSteps.ToString());
		newEventParams.Add("Dodges", _tutorialCombat5DodgesSuccessfulAfterSteps.ToString());
		newEventParams.Add("Specials", _tutorialCombat5SpecialsAfterSteps.ToString());
		newEventParams.Add("Parries", _tutorialCombat5ParriesAfterSteps.ToString());
		newEventParams.Add("Potions", _tutorialCombat5PotionsAfterSteps.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Combat5_Session", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Combat5_Session", newEventParams);
		}
	}
	
	/// <summary>
	/// Seconds is the tutorial time summed by AddTutorialTime over the tutorial combats, possibly
	/// across several sessions.
	/// </summary>
	private void LogTutorialComplete(int secondsToComplete) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds", secondsToComplete.ToString());
		
		LogEventWithParameters("Tutorial_Complete", newEventParams, false);
	}
	
	/// <summary>
	/// Timed from _tutorialStepStartTime like the combat steps.
	/// </summary>
	private void LogTutorialStore(bool start) {
		int seconds = GetAbsoluteTimeInSeconds() - _tutorialStepStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds", seconds.ToString());
		
		if (start) {
			LogEventWithParameters("Tutorial_Store", newEventParams, true);
		} else {
			LogEventEnd("Tutorial_Store", newEventParams);
		}
	}
	
	/// <summary>
	/// Reads the balances at the moment BuyProcessCompleted runs, and the price from GetItemPrice,
	/// which needs the IAP context that is cleared only afterwards.
	/// </summary>
	private void LogStoreItemAdquired(StoreData storeData) {
		if (storeData != null) {
			Dictionary<string, string> newEventParams = new Dictionary<string, string>();
			newEventParams.Add("User Session ID", _currentSession.ToString());
			newEventParams.Add("Category", storeData.Category);
			newEventParams.Add("Last Combat", GetLastCombatIndexString());
			newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
			newEventParams.Add("Item", GetItemUniqueIdentifier(storeData));
			newEventParams.Add("Player HC", _gameManager.PlayerProfile.CurrentHardCurrency.ToString());
			newEventParams.Add("Player SC", _gameManager.PlayerProfile.CurrentSoftCurrency.ToString());
			newEventParams.Add("Currency", GetItemCurrencyType(storeData));
			newEventParams.Add("Price", GetItemPrice(storeData));
			newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
			
			LogEventWithParameters("Store_Item_Acquired", newEventParams, false);
		}
	}
	
	/// <summary>
	/// Same parameters as Store_Item_Acquired under its own event name; the caller sends it only
	/// for hard currency costs.
	/// </summary>
	private void LogStoreHCItemAdquired(StoreData storeData) {
		if (storeData != null) {
			Dictionary<string, string> newEventParams = new Dictionary<string, string>();
			newEventParams.Add("User Session ID", _currentSession.ToString());
			newEventParams.Add("Category", storeData.Category);
			newEventParams.Add("Last Combat", GetLastCombatIndexString());
			newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
			newEventParams.Add("Item", GetItemUniqueIdentifier(storeData));
			newEventParams.Add("Player HC", _gameManager.PlayerProfile.CurrentHardCurrency.ToString());
			newEventParams.Add("Player SC", _gameManager.PlayerProfile.CurrentSoftCurrency.ToString());
			newEventParams.Add("Currency", GetItemCurrencyType(storeData));
			newEventParams.Add("Price", GetItemPrice(storeData));
			newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
			
			LogEventWithParameters("Store_HC_Item_Acquired", newEventParams, false);
		}
	}
	
	/// <summary>
	/// Needs the item stored by BuyFailed; without it nothing is sent. A FailedIAP result with a
	/// stored error becomes the result name, a colon and the error.
	/// </summary>
	private void LogStoreItemNotEnoughMoney(BuyHelper.BuyResult buyResult) {
		if (_notEnoughMoneyItem != null) {
			string buyError = string.Empty;
			if (buyResult == BuyHelper.BuyResult.FailedIAP && _lastIapError != null) {
				buyError = buyResult.ToString() + ": " + _lastIapError;
			} else {
				buyError = buyResult.ToString();
			}
			
			Dictionary<string, string> newEventParams = new Dictionary<string, string>();
			newEventParams.Add("User Session ID", _currentSession.ToString());
			newEventParams.Add("Category", _notEnoughMoneyItem.Category);
			newEventParams.Add("Bought IAP", buyError);
			newEventParams.Add("Item", GetItemUniqueIdentifier(_notEnoughMoneyItem));
			newEventParams.Add("Player HC", _notEnoughMoneyPlayerHC.ToString());
			newEventParams.Add("Player SC", _notEnoughMoneyPlayerSC.ToString());
			newEventParams.Add("Currency", GetItemCurrencyType(_notEnoughMoneyItem));
			newEventParams.Add("Price", GetItemPrice(_notEnoughMoneyItem));
			
			LogEventWithParameters("Store_Item_Not_Enough_Money", newEventParams, false);
		}
	}
	
	private void LogStoreItemCompare(ItemData equippedItem, StoreData storeItem) {
		// Only owned equippable items are reported; the cast to ItemEquippable depends on this
		// type check.
		if (ItemData.GetItemType(equippedItem) == ItemData.ItemType.Equippable) {
			ItemEquippable.EquipType itemEquipType = ItemEquippable.GetEquipType((ItemEquippable) equippedItem);
			
			Dictionary<string, string> newEventParams = new Dictionary<string, string>();
			newEventParams.Add("User Session ID", _currentSession.ToString());
			newEventParams.Add("Type", itemEquipType.ToString());
			newEventParams.Add("Last Combat", GetLastCombatIndexString());
			newEventParams.Add("Item Owned", equippedItem.Id);
			newEventParams.Add("Item", GetItemUniqueIdentifier(storeItem));
			newEventParams.Add("Currency", GetItemCurrencyType(storeItem));
			newEventParams.Add("Price", GetItemPrice(storeItem));
			
			LogEventWithParameters("Store_Item_Compare", newEventParams, false);
		}
	}
	
	/// <summary>
	/// Sends YES or NO for whether gifts are active, with seconds since the current category's
	/// entry time.
	/// </summary>
	private void LogGiftStoreCategory(bool itensActive) {
		int seconds = GetAbsoluteTimeInSeconds() - _currentCategoryEnterTime;
		string itemsAvaliableLabel = "NO";
		
		if (itensActive) {
			itemsAvaliableLabel = "YES";
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Gifts Active", itemsAvaliableLabel);
		newEventParams.Add("Seconds At Category", seconds.ToString());
		
		LogEventWithParameters("Gift_StoreCategory", newEventParams, false);
	}
	
	/// <summary>
	/// Seconds since the category's enter time, so callers log before moving that time forward.
	/// </summary>
	private void LogStoreCategory(string categoryName) {
		int seconds = GetAbsoluteTimeInSeconds() - _currentCategoryEnterTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds At Category", seconds.ToString());
		newEventParams.Add("Category", categoryName);
		
		LogEventWithParameters("Store_Category", newEventParams, false);
	}
	
	/// <summary>
	/// Seconds since the store was entered, with YES or NO for any purchase and any IAP during the
	/// visit.
	/// </summary>
	private void LogStoreSession() {
		int seconds = GetAbsoluteTimeInSeconds() - _storeSessionEnterTime;
		string boughtSomethingLabel = "NO";
		string boughtIAPLabel = "NO";
		
		if (_storeSessionBoughtSomething) {
			boughtSomethingLabel = "YES";
		}
		
		if (_storeSessionBoughtIAP) {
			boughtIAPLabel = "YES";
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Bought Something", boughtSomethingLabel);
		newEventParams.Add("Bought IAP", boughtIAPLabel);
		newEventParams.Add("Seconds at Store", seconds.ToString());
		
		LogEventWithParameters("Store_Session", newEventParams, false);
	}
	
	/// <summary>
	/// Price IAP is whatever GetItemPrice returns, so items without an IAP cost report their
	/// currency amount here.
	/// </summary>
	private void LogCombatSuggestedItemAdquired(StoreData storeData) {
		if (storeData != null) {
			Dictionary<string, string> newEventParams = new Dictionary<string, string>();
			newEventParams.Add("User Session ID", _currentSession.ToString());
			newEventParams.Add("Combat", GetLastCombatIndexString());
			newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
			newEventParams.Add("Item", GetItemUniqueIdentifier(storeData));
			newEventParams.Add("Price IAP", GetItemPrice(storeData));
			newEventParams.Add("Type", storeData.Category);
			
			LogEventWithParameters("Combat_Suggested_Item_Acquired", newEventParams, false);
		}
	}
	
	private void LogCombatSuggestedItemAdquiredPotion(StoreData storeData) {
		if (storeData != null && storeData.ItemData != null) {
			if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Potion) {
				// Combat_Suggested_Item_Acquired_Potion
				float playerBaseHit = _gameManager.PlayerProfile.PlayerConfig.Stats.BaseHp;
				float playerBaseBlock = _gameManager.PlayerProfile.PlayerConfig.Stats.BaseStamina;
				float playerHit = _gameManager.PlayerProfile.PlayerConfig.Stats.Hp;
				float playerBlock = _gameManager.PlayerProfile.PlayerConfig.Stats.Stamina;
				
				// Skipped when either base stat is 0 or less; otherwise percentages are truncated,
				// e.g. 45 Hp of a 60 base gives 75.
				if (playerBaseHit > 0 && playerBaseBlock > 0) {
					
					int hitPercentage = (int) (100 * playerHit / playerBaseHit);
					int blockPercentage = (int) (100 * playerBlock / playerBaseBlock);
					
					Dictionary<string, string> newEventParams = new Dictionary<string, string>();
					newEventParams.Add("User Session ID", _currentSession.ToString());
					newEventParams.Add("Combat", GetLastCombatIndexString());
					newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
					newEventParams.Add("Item", GetItemUniqueIdentifier(storeData));
					newEventParams.Add("Price IAP", GetItemPrice(storeData));
					newEventParams.Add("Health Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetHealthPotionAmount().ToString());
					newEventParams.Add("Block Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetStaminaPotionAmount().ToString());
					newEventParams.Add("Attack Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetAttackPotionAmount().ToString());
					newEventParams.Add("Life % at Combat", hitPercentage.ToString());
					newEventParams.Add("Block % at Combat", blockPercentage.ToString());
					
					LogEventWithParameters("Combat_Suggested_Item_Acquired_Potion", newEventParams, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Game State is the state whose Game_State event is open, not read again from GameManager.
	/// </summary>
	private void LogIAPCompleted(StoreData storeData, BuyHelper.ScreenID screenId) {
		string androidId = "Android ID: " + storeData.IapCost.IapIdAndroid;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Item", GetItemUniqueIdentifier(storeData));
		newEventParams.Add("IAP Item ID", androidId);
		newEventParams.Add("Price IAP", GetItemPrice(storeData));
		newEventParams.Add("Flow", screenId.ToString());
		newEventParams.Add("Game State", _gameCurrentState.ToString());
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		
		LogEventWithParameters("IAP_Completed", newEventParams, false);
	}
	
	/// <summary>
	/// A FailedIAP result with a stored error becomes the result name, a colon and the error; other
	/// results send just their name.
	/// </summary>
	private void LogIAPFailed(StoreData storeData, BuyHelper.BuyResult buyResult) {
		string buyError = string.Empty;
		if (buyResult == BuyHelper.BuyResult.FailedIAP && _lastIapError != null) {
			buyError = buyResult.ToString() + ": " + _lastIapError;
		} else {
			buyError = buyResult.ToString();
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Error", buyError);
		newEventParams.Add("Item", GetItemUniqueIdentifier(storeData));
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		
		LogEventWithParameters("IAP_Failed", newEventParams, false);
	}
	
	/// <summary>
	/// With start true the seconds are about 0, since callers set _gameStateStartTime first; with
	/// false they give the time spent in the state.
	/// </summary>
	private void LogGameState(bool start) {
		int seconds = GetAbsoluteTimeInSeconds() - _gameStateStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Game State", _gameCurrentState.ToString());
		newEventParams.Add("Seconds", seconds.ToString());
		
		if (start) {
			LogEventWithParameters("Game_State", newEventParams, true);
		} else {
			LogEventEnd("Game_State", newEventParams);
		}
	}
	
	/// <summary>
	/// Stock counts are read when the potion is reported and percentages compare current to base
	/// stats; nothing is sent if a base stat is 0 or less.
	/// </summary>
	private void LogGameUsePotion(string potionType) {
		float playerBaseHit = _gameManager.PlayerProfile.PlayerConfig.Stats.BaseHp;
		float playerBaseBlock = _gameManager.PlayerProfile.PlayerConfig.Stats.BaseStamina;
		float playerHit = _gameManager.PlayerProfile.PlayerConfig.Stats.Hp;
		float playerBlock = _gameManager.PlayerProfile.PlayerConfig.Stats.Stamina;
		
		if (playerBaseHit > 0 && playerBaseBlock > 0) {
			
			int hitPercentage = (int) (100 * playerHit / playerBaseHit);
			int blockPercentage = (int) (100 * playerBlock / playerBaseBlock);
			
			Dictionary<string, string> newEventParams = new Dictionary<string, string>();
			newEventParams.Add("User Session ID", _currentSession.ToString());
			newEventParams.Add("Game State", _gameCurrentState.ToString());
			newEventParams.Add("Type", potionType);
			newEventParams.Add("Health Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetHealthPotionAmount().ToString());
			newEventParams.Add("Block Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetStaminaPotionAmount().ToString());
			newEventParams.Add("Attack Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetAttackPotionAmount().ToString());
			newEventParams.Add("Life %", hitPercentage.ToString());
			newEventParams.Add("Block %", blockPercentage.ToString());
			
			LogEventWithParameters("Game_Use_Potion", newEventParams, false);
		}
	}
	
	/// <summary>
	/// Seconds since StartCombat. The health values use float ToString, which follows the current
	/// culture.
	/// </summary>
	private void LogGameCombat(int xp, int sc, string combatResult) {
		int seconds = GetAbsoluteTimeInSeconds() - _gameCombatStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Seconds", seconds.ToString());
		newEventParams.Add("Combat", GetLastCombatIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Health Start", _gameCombatStartHealth.ToString());
		newEventParams.Add("Health End", _gameManager.PlayerProfile.PlayerConfig.Stats.Hp.ToString());
		newEventParams.Add("Earned XP", xp.ToString());
		newEventParams.Add("Earned SC", sc.ToString());
		newEventParams.Add("Combat Result", combatResult);
		newEventParams.Add("Player HC", _gameManager.PlayerProfile.CurrentHardCurrency.ToString());
		
		LogEventWithParameters("Game_Combat", newEventParams, false);
	}
	
	private void LogGameCombatDeath() {
		int hitPercentage = 100;
		// Enemy life defaults to 100 unless a controller with positive initial hit points is
		// present; e.g. 30 of 120 gives 25.
		if (_combatController != null && _combatController.EnemyControllerWrapper != null && _combatController.EnemyControllerWrapper.InitialHitPoints > 0) {
			hitPercentage = (int) (100f * _combatController.EnemyControllerWrapper.CurrentHitPoints / _combatController.EnemyControllerWrapper.InitialHitPoints);
		}
		
		// Success rates are truncated and 0 without attempts: 2 of 3 blocks gives 66.
		int blockSuccessPercentage = 0;
		if (_gameCombatPlayerBlockAttempts > 0) {
			blockSuccessPercentage = (int) (100f * _gameCombatPlayerBlocksSuccessful / _gameCombatPlayerBlockAttempts);
		}
		
		int dodgeSuccessPercentage = 0;
		if (_gameCombatPlayerDodgeAttempts > 0) {
			dodgeSuccessPercentage = (int) (100f * _gameCombatPlayerDodgesSuccessful / _gameCombatPlayerDodgeAttempts);
		}
		
		int parrySuccessPercentage = 0;
		if (_gameCombatPlayerParryAttempts > 0) {
			parrySuccessPercentage = (int) (100f * _gameCombatPlayerParriesSuccessful / _gameCombatPlayerParryAttempts);
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Combat", GetLastCombatIndexString());
		newEventParams.Add("Health Potions Stock", _gameManager.PlayerProfile.PlayerInventory.GetHealthPotionAmount().ToString());
		newEventParams.Add("Health Potions Used at Last Fight", _gameCombatHealthPotionsUsed.ToString());
		newEventParams.Add("Enemy Life %", hitPercentage.ToString());
		newEventParams.Add("Block Success %", blockSuccessPercentage.ToString());
		newEventParams.Add("Dodge Success %", dodgeSuccessPercentage.ToString());
		newEventParams.Add("Parry Success %", parrySuccessPercentage.ToString());
		
		LogEventWithParameters("Game_Combat_Death", newEventParams, false);
	}
	
	/// <summary>
	/// Sent from EndCombat with the totals gathered since StartCombat.
	/// </summary>
	private void LogCombatUserBehaviors() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Combat", GetLastCombatIndexString());
		newEventParams.Add("Dodges Successful", _gameCombatPlayerDodgesSuccessful.ToString());
		newEventParams.Add("Blocks Successful", _gameCombatPlayerBlocksSuccessful.ToString());
		newEventParams.Add("Parry Successful", _gameCombatPlayerParriesSuccessful.ToString());
		newEventParams.Add("Scratches", _gameCombatPlayerScratches.ToString());
		newEventParams.Add("Attacks", _gameCombatPlayerAttacks.ToString());
		newEventParams.Add("Skip Cutscene", _gameCombatPlayerSkipedCutscenes.ToString());
		newEventParams.Add("Enemy Blocks", _gameCombatPlayerAttacksBlocked.ToString());
		
		LogEventWithParameters("Game_Combat_User_Behaviors", newEventParams, false);
	}
	
	/// <summary>
	/// Invictus is sent as YES or NO.
	/// </summary>
	private void LogGameTournament(TournamentData tournament, int xp, int sc, bool invictus) {
		string invictusString = "NO";
		
		if (invictus) {
			invictusString = "YES";
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Tournament", GetLastTournamentIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Earned XP", xp.ToString());
		newEventParams.Add("Earned SC", sc.ToString());
		newEventParams.Add("Invictus", invictusString);
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		
		LogEventWithParameters("Game_Tournament", newEventParams, false);
	}
	
	/// <summary>
	/// Reports the earlier and the new invictus state, each as YES or NO.
	/// </summary>
	private void LogGameTournamentReplay(TournamentData tournament, int xp, int sc, bool wasInvictus, bool invictus) {
		string wasInvictusString = "NO";
		
		if (wasInvictus) {
			wasInvictusString = "YES";
		}
		
		string invictusString = "NO";
		
		if (invictus) {
			invictusString = "YES";
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Tournament", GetLastTournamentIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Earned XP", xp.ToString());
		newEventParams.Add("Earned SC", sc.ToString());
		newEventParams.Add("Was Invictus?", wasInvictusString);
		newEventParams.Add("Got Invictus Now?", invictusString);
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		
		LogEventWithParameters("Game_Tournament_Replay", newEventParams, false);
	}

	private void LogGameIntroMovie() {
		string skipMovieLabel = "YES"; // true
		// Reports NO only when the video player exists and its SkippedPercentage is above 0.6,
		// e.g. 0.75; a value of 0.6 or less, or no player, reports YES.
		if (VideoPlayerManager.Instance != null && VideoPlayerManager.Instance.SkippedPercentage > 0.6f) {
			skipMovieLabel = "NO"; // false
		}
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Tap to Skip", skipMovieLabel);
		
		LogEventWithParameters("Game_Intro_Movie", newEventParams, false);
	}
	
	/// <summary>
	/// The totals come from the base stats at the time of the call.
	/// </summary>
	private void LogGamePlayerLevelUp(int totalSkillPoints, int healthSkillPoints, int attackSkillPoints, int blockSkillPoints) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("Total Skill Points", totalSkillPoints.ToString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Skill Points Spent On Health", healthSkillPoints.ToString());
		newEventParams.Add("Skill Points Spent On Attack", attackSkillPoints.ToString());
		newEventParams.Add("Skill Points Spent On Block", blockSkillPoints.ToString());
		newEventParams.Add("Total Health", _gameManager.PlayerProfile.PlayerConfig.Stats.BaseHp.ToString());
		newEventParams.Add("Total Attack", _gameManager.PlayerProfile.PlayerConfig.Stats.BaseAttackPower.ToString());
		newEventParams.Add("Total Block", _gameManager.PlayerProfile.PlayerConfig.Stats.BaseStamina.ToString());
		
		LogEventWithParameters("Game_LevelUp_SkillPoints", newEventParams, false);
	}
	
	/// <summary>
	/// Seconds are measured from the start of the current game state.
	/// </summary>
	private void LogGameLevelUp(int earnedSC, int earnedHC, int extraSkillPoints) {
		int seconds = GetAbsoluteTimeInSeconds() - _gameStateStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("New Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Earned SC", earnedSC.ToString());
		newEventParams.Add("Earned HC", earnedHC.ToString());
		newEventParams.Add("Seconds", seconds.ToString());
		newEventParams.Add("Total Play Seconds", _totalGameTime.ToString());
		newEventParams.Add("Extra Skill Points", extraSkillPoints.ToString());
		
		LogEventWithParameters("Game_LevelUp", newEventParams, false);
	}
	
	private void LogGameSkillPoint(int healthSkill, int attackSkill, int blockSkill, int healthEquipBonus, int attackEquipBonus, int blockEquipBonus) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("New Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Health Skill", healthSkill.ToString());
		newEventParams.Add("Attack Skill", attackSkill.ToString());
		newEventParams.Add("Block Skill", blockSkill.ToString());
		newEventParams.Add("Health Equipment Bonus", healthEquipBonus.ToString());
		newEventParams.Add("Attack Equipment Bonus", attackEquipBonus.ToString());
		newEventParams.Add("Block Equipment Bonus", blockEquipBonus.ToString());
		
		LogEventWithParameters("Game_SkillPoint", newEventParams, false);
	}
	
	private void LogSocialFriends(int netFriends, int gameFriends) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Friends At Networks", netFriends.ToString());
		newEventParams.Add("Friends Playing the Game", gameFriends.ToString());
		
		LogEventWithParameters("Social_Friends", newEventParams, false);
	}
	
	private void LogPlayHavenPopup(string action, string flow) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Flow", flow);
		newEventParams.Add("Action", action);
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		
		LogEventWithParameters("PlayHaven_Popup", newEventParams, false);
	}
	
	private void LogPlayHavenMoreGames(string action, string flow) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Flow", flow);
		newEventParams.Add("Action", action);
		newEventParams.Add("Last Combat", GetLastCombatIndexString());
		
		LogEventWithParameters("PlayHaven_MoreGames", newEventParams, false);
	}
	
	private void LogStoreOfferBannerClick(string flow, string item) {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Flow", flow);
		newEventParams.Add("Item", item);
		
		LogEventWithParameters("Store_OfferBanner", newEventParams, false);
	}
	
	/// <summary>
	/// Seconds since the current game state began; Gift_Redeemed uses the same measure.
	/// </summary>
	private void LogGiftAvailable(string item) {
		int seconds = GetAbsoluteTimeInSeconds() - _gameStateStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Item", item);
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Seconds", seconds.ToString());
		
		LogEventWithParameters("Gift_Available", newEventParams, false);
	}
	
	private void LogGiftRedeemed(string item) {
		int seconds = GetAbsoluteTimeInSeconds() - _gameStateStartTime;
		
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		newEventParams.Add("Item", item);
		newEventParams.Add("Player Level", _gameManager.PlayerProfile.CurrentLevel.ToString());
		newEventParams.Add("Days", Math.Floor(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - _installDateTime.Ticks).TotalDays).ToString());
		newEventParams.Add("Seconds", seconds.ToString());
		
		LogEventWithParameters("Gift_Redeemed", newEventParams, false);
	}

	/// <summary>
	/// Local and push notification events carry only the session number and the user id.
	/// </summary>
	private void LogLocalNotification() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		
		LogEventWithParameters("Local_Notification", newEventParams, false);
	}

	private void LogPushNotification() {
		Dictionary<string, string> newEventParams = new Dictionary<string, string>();
		newEventParams.Add("User Session ID", _currentSession.ToString());
		
		LogEventWithParameters("Push_Notification", newEventParams, false);
	}

	/// <summary>
	/// Adds the foreground seconds since the checkpoint and saves the total. Example: checkpoint
	/// 1000, paused at 1600, total 5000 becomes 5600.
	/// </summary>
	private void ProcessGameTime(int time) {
		_totalGameTime += time - _sessionCheckTime;
		ResetGameTimeCheck();
		
		PlayerPrefs.SetInt(SAVE_TAG_FLURRY_TOTAL_GAME_TIME, _totalGameTime);
	}
	
	/// <summary>
	/// Moves the checkpoint to now; called at session start, on resume and after each addition.
	/// </summary>
	private void ResetGameTimeCheck() {
		_sessionCheckTime = GetAbsoluteTimeInSeconds();
	}
}
