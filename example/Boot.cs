/*
 * Sets up the game host: it names the object that takes native messages, finds the game-events
 * URL, pairs each scene name with a builder, and loads the boot scene. Start reads the
 * GAME_SERVER_URL environment variable first. When that is missing or empty, it starts a local
 * server on a JSON file and uses the URL the server returns. Start must run before BuildBoot,
 * which reads `_gameEventsUrl`. Each builder makes an inactive root, adds controllers and named
 * child objects, assigns their fields, and only then activates the root. Arena scenes get only an
 * empty object named after the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part of the engine: it registers each scene the game loads and builds its objects,
/// with their inspector fields and data assets, as the editor would have saved them.
/// </summary>
public static class Boot {

    /// <summary>
    /// Set once in Start and handed to the TimedEventManager in BuildBoot; it stays null if
    /// BuildBoot runs before Start.
    /// </summary>
    private static string _gameEventsUrl;

    /// <summary>Registers the scenes and loads the boot scene.</summary>
    public static void Start() {
        // Matches the name of the GameManager child created in BuildBoot.
        EngineHost.NativeMessageReceiver = "GameManager";
        // A set variable wins, and the server below is then never started.
        _gameEventsUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(_gameEventsUrl)) {
            _gameEventsUrl = GameServer.Start(Path.Combine(AppContext.BaseDirectory, "Server", "GameEvents.json"));
        }
        EngineHost.RegisterScene("boot", BuildBoot);
        EngineHost.RegisterScene("leagueMenuScene", BuildLeagueMenu);
        EngineHost.RegisterScene("enemySelectionScene", BuildEnemySelection);
        EngineHost.RegisterScene("combatScene", BuildCombat);
        EngineHost.RegisterScene("storeScene", BuildStore);
        EngineHost.RegisterScene("statsScene", BuildStats);
        // One builder is registered per distinct arena scene name, taken from the campaign asset.
        foreach (string arena in ArenaScenes()) {
            // Copied to a local so that each delegate keeps its own scene name.
            string scene = arena;
            EngineHost.RegisterScene(scene, delegate { new GameObject(scene); });
        }
        // The boot scene is loaded only after every scene name has a builder.
        EngineHost.LoadFirstScene("boot");
    }

    /// <summary>
    /// Walks the leagues, tournament sets 0 and 1, their tournaments and their tiers, and keeps
    /// each arena scene once in first-seen order. For example, two tiers that both use "arenaA" add
    /// it once. An empty league array gives an empty list.
    /// </summary>
    private static List<string> ArenaScenes() {
        List<string> scenes = new List<string>();
        foreach (League league in Resources.Load<CampaignData>("Campaign").Leagues) {
            for (int set = 0; set < 2; set++) {
                foreach (TournamentData tournament in league.GetTournaments(set)) {
                    foreach (Tier tier in tournament.Tiers) {
                        // A linear check keeps duplicates out; the list is small, one entry per
                        // distinct arena.
                        if (!scenes.Contains(tier.Arena.Scene)) {
                            scenes.Add(tier.Arena.Scene);
                        }
                    }
                }
            }
        }
        return scenes;
    }

    /// <summary>A scene's root, inactive until its objects are set up.</summary>
    private static GameObject Root(string name) {
        GameObject root = new GameObject(name);
        // The root stays inactive while the builder adds and wires its components, and each
        // builder sets it active as its last step.
        root.active = false;
        return root;
    }

    private static GameObject Child(string name, Transform parent) {
        GameObject child = new GameObject(name);
        // Parenting through the transform places the child under the given root in the hierarchy.
        child.transform.parent = parent;
        return child;
    }

    private static T Add<T>(string name, Transform parent) where T : Component {
        // Returns the component, not the object; callers reach the object through `.gameObject` or
        // `.transform`.
        return Child(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Buttons are named with a 1-based suffix, so ("Combat", 4) gives Combat1, Combat2, Combat3
    /// and Combat4, stored at indices 0 to 3.
    /// </summary>
    private static UIButton[] Buttons(string prefix, int count, Transform parent) {
        UIButton[] buttons = new UIButton[count];
        for (int i = 0; i < count; i++) {
            buttons[i] = Add<UIButton>(prefix + (i + 1), parent);
        }
        return buttons;
    }

    /// <summary>
    /// Returns the GameObject, not the renderer, because callers store the object itself.
    /// </summary>
    private static GameObject WithRenderer(string name, Transform parent) {
        GameObject child = Child(name, parent);
        child.AddComponent<MeshRenderer>();
        return child;
    }

    /// <summary>
    /// Used by both the enemy-selection and the pause screens, so each scene gets buttons named
    /// OptionsClose and OptionsViolence under its own parent.
    /// </summary>
    private static GameObject OptionsPanel(Transform parent) {
        OptionsController options = Add<OptionsController>("Options", parent);
        options._btnClose = Add<UIButton>("OptionsClose", options.transform);
        options._btnViolence = Add<UIButton>("OptionsViolence", options.transform);
        return options.gameObject;
    }

    private static void BuildBoot() {
        GameObject app = Root("App");
        Transform t = app.transform;
        // The AppManager sits on the root object itself, not on a child, and is filled from its
        // own asset path.
        EngineHost.Fill(app.AddComponent<AppManager>(), "Scenes/AppManager");
        Add<SettingsManager>("SettingsManager", t);
        EngineHost.Fill(Add<SoundManager>("SoundManager", t), "Scenes/SoundManager");

        PopupManager popups = Add<PopupManager>("PopupManager", t);
        // The two popup layouts are separate child objects, and each holds its own buttons.
        popups._confirmationPopup = Child("ConfirmationPopup", popups.transform);
        popups._btnYes = Add<UIButton>("PopupYes", popups._confirmationPopup.transform);
        popups._btnNo = Add<UIButton>("PopupNo", popups._confirmationPopup.transform);
        popups._simplePopup = Child("SimplePopup", popups.transform);
        popups._btnClose = Add<UIButton>("PopupClose", popups._simplePopup.transform);

        Add<PlayHavenManagerWrapper>("PlayHavenManagerWrapper", t);
        Add<EtceteraManagerWrapper>("EtceteraManagerWrapper", t);
        Add<EtceteraManager>("EtceteraManager", t);
        Add<EtceteraTwoManager>("EtceteraTwoManager", t);

        SceneManager sceneManager = Add<SceneManager>("SceneManager", t);
        // The loading screen carries a LoadingTip and is switched off here so that it starts
        // hidden.
        sceneManager._loadingScreen = Child("LoadingScreen", sceneManager.transform);
        sceneManager._loadingScreen.AddComponent<LoadingTip>();
        sceneManager._loadingScreen.active = false;
        TipManager tipManager = Add<TipManager>("TipManager", t);
        EngineHost.Fill(tipManager, "Scenes/TipManager");
        TutorialManager tutorialManager = Add<TutorialManager>("TutorialManager", t);
        AchievementsManager achievementsManager = Add<AchievementsManager>("AchievementsManager", t);
        TimedEventManager timedEventManager = Add<TimedEventManager>("TimedEventManager", t);
        // Passes on the URL that Start found or obtained from the local server.
        timedEventManager._gameEventsUrl = _gameEventsUrl;
        LeagueManager leagueManager = Add<LeagueManager>("LeagueManager", t);
        // Loads the same "Campaign" asset that ArenaScenes reads.
        leagueManager._campaign = Resources.Load<CampaignData>("Campaign");

        // The managers created above are assigned to the GameManager directly, so they must exist
        // before these lines run.
        GameManager game = Add<GameManager>("GameManager", t);
        EngineHost.Fill(game, "Scenes/GameManager");
        game._sceneManager = sceneManager;
        game._leagueManager = leagueManager;
        game._tipManager = tipManager;
        game._tutorialManager = tutorialManager;
        game._achievementsManager = achievementsManager;
        game._timedEventManager = timedEventManager;

        Add<FlurryManager>("FlurryManager", t);
        // Activating the root last means every field above is set before the root becomes active.
        app.active = true;
    }

    private static void BuildLeagueMenu() {
        GameObject root = Root("LeagueMenu");
        LeagueMenuController menu = root.AddComponent<LeagueMenuController>();
        // Creates Tournament1 to Tournament3 and EliteTournament1 to EliteTournament3 as children
        // of the menu root.
        menu._regularButtons = Buttons("Tournament", 3, root.transform);
        menu._eliteButtons = Buttons("EliteTournament", 3, root.transform);
        root.active = true;
    }

    private static void BuildEnemySelection() {
        GameObject root = Root("EnemySelectionController");
        Transform t = root.transform;
        EnemySelectionController selection = root.AddComponent<EnemySelectionController>();
        selection._combatButtons = Buttons("Combat", 4, t);
        selection._btnBack = Add<UIButton>("EnemyBack", t);
        selection._btnStore = Add<UIButton>("EnemyStore", t);
        selection._btnSuggestedItem = Add<UIButton>("EnemySuggestedItem", t);
        selection._btnOptions = Add<UIButton>("EnemyOptions", t);
        // The options panel is a direct child of the selection root.
        selection._optionsPanel = OptionsPanel(t);
        // The camera object carries both a CameraController and an EnemySelectionCamera.
        GameObject camera = Child("EnemyCamera", t);
        camera.AddComponent<CameraController>();
        selection._camera = camera.AddComponent<EnemySelectionCamera>();
        // The idle behaviour is a plain object created with new, not a component.
        selection._camera._idleCamera = new IdleCameraBehaviour();
        root.active = true;
    }

    private static void BuildStore() {
        GameObject root = Root("StoreController");
        Transform t = root.transform;
        StoreController store = root.AddComponent<StoreController>();
        store._btnBack = Add<UIButton>("StoreBack", t);
        store._btnStats = Add<UIButton>("StoreStats", t);
        store._btnNext = Add<UIButton>("StoreNext", t);
        store._btnPrevious = Add<UIButton>("StorePrevious", t);
        store._btnBuy = Add<UIButton>("StoreBuy", t);
        store._btnCompare = Add<UIButton>("StoreCompare", t);

        // The compare window lives under its own controller and holds a frame, two card pivots and
        // a close button.
        ItemCompareController compare = Add<ItemCompareController>("ItemCompare", t);
        compare._window = Child("CompareWindow", compare.transform);
        WithRenderer("CompareFrame", compare._window.transform);
        // Only the pivots' transforms are kept; they mark where the equipped card and the store
        // card go.
        compare._equippedCardPivot = Child("EquippedCardPivot", compare._window.transform).transform;
        compare._storeCardPivot = Child("StoreCardPivot", compare._window.transform).transform;
        compare._btnClose = Add<UIButton>("CompareClose", compare._window.transform);
        // The card prefab gets a card controller and a renderer, so any copy made from it has
        // both.
        compare._cardPrefab = EngineHost.CreatePrefab("ItemCard");
        compare._cardPrefab.AddComponent<ItemCardController>();
        compare._cardPrefab.AddComponent<MeshRenderer>();
        store._itemCompare = compare;
        root.active = true;
    }

    private static void BuildStats() {
        GameObject root = Root("StatsController");
        Transform t = root.transform;
        StatsController stats = root.AddComponent<StatsController>();
        stats._btnBack = Add<UIButton>("StatsBack", t);
        stats._btnStore = Add<UIButton>("StatsStore", t);
        stats._btnUpgrade = Add<UIButton>("StatsUpgrade", t);
        root.active = true;
    }

    private static void BuildCombat() {
        GameObject root = Root("CombatController");
        Transform t = root.transform;
        CombatController combat = root.AddComponent<CombatController>();

        // The player object carries both PlayerController and PlayerSoundController, and each is
        // filled from its own asset.
        GameObject player = Child("Player", t);
        combat._player = player.AddComponent<PlayerController>();
        EngineHost.Fill(combat._player, "Scenes/Player");
        EngineHost.Fill(player.AddComponent<PlayerSoundController>(), "Scenes/PlayerSounds");
        combat._enemy = Add<EnemyController>("Enemy", t);
        combat._combatCamera = Add<CombatCamera>("CombatCamera", t);
        combat._inputController = Add<InputController>("InputController", t);
        // The Gesture is added to the InputController's own object.
        combat._inputController._gesture = combat._inputController.gameObject.AddComponent<Gesture>();

        GuiController gui = Add<GuiController>("Gui", t);
        Transform g = gui.transform;
        gui._btnSpecial = Add<UIButton>("Special", g);
        gui._btnPotionMenu = Add<UIButton>("PotionMenu", g);
        gui._btnHealthPotion = Add<UIButton>("UseHealthPotion", g);
        gui._btnAttackPotion = Add<UIButton>("UseAttackPotion", g);
        gui._btnStaminaPotion = Add<UIButton>("UseStaminaPotion", g);
        gui._btnPause = Add<UIButton>("PauseButton", g);
        gui._btnDodgeLeft = Add<UIButton>("DodgeLeft", g);
        gui._btnDodgeRight = Add<UIButton>("DodgeRight", g);
        combat._guiController = gui;

        PauseOverlay pause = Add<PauseOverlay>("PauseOverlay", t);
        pause._combatController = combat;
        pause._btnResume = Add<UIButton>("Resume", pause.transform);
        pause._btnQuit = Add<UIButton>("QuitCombat", pause.transform);
        pause._btnOptions = Add<UIButton>("PauseOptions", pause.transform);
        // The options panel is nested under a separate holder object, which the overlay keeps as
        // its own field.
        pause._optionsObject = Child("PauseOptionsHolder", pause.transform);
        pause._optionsPanel = OptionsPanel(pause._optionsObject.transform);
        // The overlay is switched off after its children are added, so it starts hidden even once
        // the root is activated.
        pause.gameObject.active = false;
        combat._pauseOverlay = pause;

        combat._cursorbutton = WithRenderer("Cursor", t);
        combat._dodgeLeftIndicator = WithRenderer("DodgeLeftIndicator", t);
        combat._dodgeRightIndicator = WithRenderer("DodgeRightIndicator", t);
        combat._specialIndicator = WithRenderer("SpecialIndicator", t);
        combat._blockButtonIndicator = WithRenderer("BlockButtonIndicator", t);
        combat._potionIndicator = WithRenderer("PotionIndicator", t);
        combat._buffIndicator = WithRenderer("BuffIndicator", t);
        combat._staminaIndicator = WithRenderer("StaminaIndicator", t);
        root.active = true;

        // Created as a separate root object, after the combat root is active, and not parented
        // under it.
        new GameObject("GeneralEffectsController").AddComponent<GeneralEffectsController>();
    }
}
