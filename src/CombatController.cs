/*
 * Runs a fight and its ending. Init gives the enemy and the player one shared CombatTime, wires
 * them to the GUI and input, and subscribes to the player's events. A win or loss event only marks
 * the fight as over and starts a countdown of `_endDelay` seconds; Update counts it down and then
 * calls EndCombat. Quit skips the countdown and calls EndCombat at once. The `_ended` flag lets
 * only the first ending count. EndCombat adds the rewards, raises EventOnCombatEnd, reports to
 * analytics and then calls exactly one of the three leave events.
 */
using UnityEngine;

/// <summary>
/// The combat screen: it sets the fight up, pauses and resumes it, and when the fight is over
/// gives the rewards, reports the result and leaves for the screen the result calls for.
/// </summary>
public class CombatController : MonoBehaviour {

    public PlayerController _player;
    public EnemyController _enemy;
    public CombatCamera _combatCamera;
    public InputController _inputController;
    public GuiController _guiController;
    public PauseOverlay _pauseOverlay;
    public GameObject _cursorbutton;
    public GameObject _dodgeLeftIndicator;
    public GameObject _dodgeRightIndicator;
    public GameObject _specialIndicator;
    public GameObject _blockButtonIndicator;
    public GameObject _potionIndicator;
    public GameObject _buffIndicator;
    public GameObject _staminaIndicator;
    /// <summary>
    /// Set by the player's stage-end event and cleared by SkipStage or when its timer runs out.
    /// </summary>
    public bool _stageTransition;
    // Seconds the victory or death is shown before the combat ends.
    public float _endDelay = 2f;

    /// <summary>
    /// The arguments are victory, invictus and quit, in that order.
    /// </summary>
    public System.Action<bool, bool, bool> EventOnCombatEnd;
    public System.Action EventOnGoToEnemySelection;
    public System.Action EventOnGoToLeagueMenu;
    public System.Action EventOnGoToStatsMenu;

    private PlayerProfile _playerProfile;
    private CombatData _combatData;
    private TournamentData _tournament;
    /// <summary>
    /// Multiplies both the experience and the soft-currency rewards in EndCombat.
    /// </summary>
    private float _rewardFactor;
    private bool _paused;
    /// <summary>
    /// Guards Pause, Quit and FightOver, so that a fight ends only once.
    /// </summary>
    private bool _ended;
    private bool _victory;
    private float _endTimer;
    private float _stageTransitionTimer;

    public InputController InputControllerWrapper {
        get { return _inputController; }
    }

    public PlayerController PlayerControllerWrapper {
        get { return _player; }
    }

    public EnemyController EnemyControllerWrapper {
        get { return _enemy; }
    }

    public GameObject DodgeLeftIndicator {
        get { return _dodgeLeftIndicator; }
    }

    public GameObject DodgeRightIndicator {
        get { return _dodgeRightIndicator; }
    }

    public GameObject SpecialIndicator {
        get { return _specialIndicator; }
    }

    public GameObject BlockButtonIndicator {
        get { return _blockButtonIndicator; }
    }

    public GameObject PotionIndicator {
        get { return _potionIndicator; }
    }

    public GameObject BuffIndicator {
        get { return _buffIndicator; }
    }

    public GameObject StaminaIndicator {
        get { return _staminaIndicator; }
    }

    public void Init(PlayerProfile playerProfile, CombatData combatData, TournamentData tournament, float rewardFactor, bool finishedStoreTutorial) {
        _playerProfile = playerProfile;
        _combatData = combatData;
        _tournament = tournament;
        _rewardFactor = rewardFactor;

        // A single CombatTime is shared by the enemy and the player.
        CombatTime combatTime = new CombatTime();
        _enemy.Init(combatData.EnemyData, _player, combatTime);
        _player.Init(_enemy, _combatCamera, playerProfile, combatTime);
        _guiController.Init(_player);
        _inputController.Init(_player, this, _guiController);

        // These handlers only record the result; the rewards wait for the countdown in Update.
        _player.EventVictory += delegate(PlayerVictoryStageData data) { FightOver(true); };
        _player.EventLost += delegate(PlayerLostStageData data) { FightOver(false); };
        // The duration gives how long SkipStage stays allowed, unless a skip comes first.
        _player.EventPrepareStageEnd += delegate(float duration) {
            _stageTransition = true;
            _stageTransitionTimer = duration;
        };

        FlurryManager analytics = FlurryManager.Instance;
        // Handlers run in the order they were added, so FightOver sees each result before
        // analytics does.
        _player.EventVictory += analytics.PlayerVictory;
        _player.EventLost += analytics.PlayerLost;
        _player.EventRegularBlockSuccessful += analytics.PlayerRegularBlockSuccessful;
        _player.EventRegularBlockFailed += analytics.PlayerRegularBlockFailed;
        _player.EventLastAttackBlockSuccessful += analytics.PlayerLastAttackBlockSuccessful;
        _player.EventLastAttackBlockFailed += analytics.PlayerLastAttackBlockFailed;
        _player.EventRegularDodgeSuccessful += analytics.PlayerRegularDodgeSuccessful;
        _player.EventRegularDodgeFailed += analytics.PlayerRegularDodgeFailed;
        _player.EventLastAttackDodgeSuccessful += analytics.PlayerLastAttackDodgeSuccessful;
        _player.EventLastAttackDodgeFailed += analytics.PlayerLastAttackDodgeFailed;
        _player.EventRegularParrySuccessful += analytics.PlayerRegularParrySuccessful;
        _player.EventRegularParryFailed += analytics.PlayerRegularParryFailed;
        _player.EventLastAttackParrySuccessful += analytics.PlayerLastAttackParrySuccessful;
        _player.EventLastAttackParryFailed += analytics.PlayerLastAttackParryFailed;
        _player.EventScratch += analytics.PlayerScratch;
        _player.EventRegularAttack += analytics.PlayerRegularAttack;
        _player.EventLastAttack += analytics.PlayerLastAttack;
        _player.EventAttackMissed += analytics.PlayerAttackMissed;
        _player.EventAttackBlocked += analytics.PlayerAttackBlocked;
        _player.EventSpecialAttack += analytics.PlayerSpecialAttack;
        _player.EventReduceHitPoints += analytics.PlayerReduceHitPoints;
        // Each potion event has two analytics handlers: one for the player's action and one for
        // the item consumed.
        _player.EventHealthPotion += analytics.PlayerHealthPotion;
        _player.EventHealthPotion += analytics.ConsumeItemHealthPotion;
        _player.EventAttackPowerPotion += analytics.PlayerAttackPowerPotion;
        _player.EventAttackPowerPotion += analytics.ConsumeItemAttackPotion;
        _player.EventStaminaPotion += analytics.PlayerStaminaPotion;
        _player.EventStaminaPotion += analytics.ConsumeItemStaminaPotion;
        analytics.StartCombat();
    }

    public bool IsNotPaused() {
        return !_paused;
    }

    public void Pause() {
        // Pausing is ignored once the fight has ended, so the overlay cannot open over the ending.
        if (_paused || _ended) {
            return;
        }
        _paused = true;
        _player.Pause();
        _enemy.Paused = true;
        _pauseOverlay.Show(true);
    }

    public void Resume() {
        if (!_paused) {
            return;
        }
        _paused = false;
        // The overlay is hidden before the player and the enemy resume.
        _pauseOverlay.Show(false);
        _player.Resume();
        _enemy.Paused = false;
    }

    /// <summary>The menu key only pauses; the back key also resumes.</summary>
    public void BackKey(bool back) {
        // While paused, a call with back set to false does nothing.
        if (IsNotPaused()) {
            Pause();
        }
        else if (back) {
            Resume();
        }
    }

    public void SkipStage() {
        if (_stageTransition) {
            _stageTransition = false;
            // The player is forced to idle before the enemy skips, and the skip is counted only
            // when a transition was running.
            _player.ForceIdle();
            _enemy.SkipStageTransition();
            FlurryManager.Instance.PlayerSkipCutscene();
        }
    }

    /// <summary>Quitting from the pause overlay gives up the fight.</summary>
    public void Quit() {
        if (!_ended) {
            // `_endTimer` stays 0 here, so Update never calls EndCombat a second time, and a later
            // FightOver is ignored.
            _ended = true;
            _paused = false;
            _pauseOverlay.Show(false);
            EndCombat(false, true);
        }
    }

    private void FightOver(bool victory) {
        // The first result wins; a loss event after a victory changes nothing.
        if (!_ended) {
            _ended = true;
            _victory = victory;
            _endTimer = _endDelay;
        }
    }

    public void Update() {
        if (_stageTransition) {
            _stageTransitionTimer -= Time.deltaTime;
            // For example, a duration of 1.5 seconds clears the flag on the first frame after the
            // total elapsed time reaches 1.5.
            _stageTransition = _stageTransitionTimer > 0f;
        }
        // Once the timer reaches 0 or less, the `_endTimer > 0` test fails, so EndCombat runs
        // once.
        if (_ended && _endTimer > 0f) {
            _endTimer -= Time.deltaTime;
            if (_endTimer <= 0f) {
                EndCombat(_victory, false);
            }
        }
    }

    /// <summary>
    /// A win earns the combat's experience and soft currency, and either result the bonus
    /// experience of the player's breaks, all by the tournament's reward factor.
    /// </summary>
    private void EndCombat(bool victory, bool quit) {
        PlayerStatistics statistics = _player.Statistics;
        // Invictus counts only on a win.
        bool invictus = victory && statistics.Invictus;
        int xp = 0;
        int sc = 0;
        bool levelUp = false;
        // A quit adds nothing: xp and sc stay 0 and levelUp stays false.
        if (!quit) {
            // For example, XpReward 100, BonusXp 20 and factor 1.5 give 180 on a win and 30 on a
            // loss. The casts truncate, so SoftCurrencyReward 50 gives 75.
            xp = (int)(((victory ? _combatData.XpReward : 0) + statistics.BonusXp) * _rewardFactor);
            sc = victory ? (int)(_combatData.SoftCurrencyReward * _rewardFactor) : 0;
            levelUp = _playerProfile.AddExperience(xp);
            _playerProfile.AddSoftCurrency(sc);
        }

        if (EventOnCombatEnd != null) {
            EventOnCombatEnd(victory, invictus, quit);
        }

        FlurryManager analytics = FlurryManager.Instance;
        // Looks the manager up by the object name that BuildBoot gives it.
        LeagueManager leagueManager = GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
        if (!quit) {
            analytics.CombatEndReward(xp, sc, victory, invictus);
        }
        // The tournament reward is reported only for a win that ends the tournament.
        if (victory && leagueManager.TournamentEnd) {
            analytics.TournamentEndReward(_tournament, xp, sc, leagueManager.TournamentInvictus);
        }
        analytics.EndCombat(victory, invictus, quit);

        System.Action leave;
        // A quit or a tournament-ending win returns to the league menu first. Otherwise a level-up
        // leads to the stats menu, and any other result to enemy selection.
        if (quit || (victory && leagueManager.TournamentEnd)) {
            leave = EventOnGoToLeagueMenu;
        }
        else if (levelUp) {
            leave = EventOnGoToStatsMenu;
        }
        else {
            leave = EventOnGoToEnemySelection;
        }
        if (leave != null) {
            leave();
        }
    }
}
