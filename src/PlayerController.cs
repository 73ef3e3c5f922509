/*
 * Runs the player side of a combat encounter, turning input and enemy hits into moves of a
 * nine-state machine and into stat changes that are reported out through public Action fields.
 * Input handlers check capability flags, direction filters and IsAble, switch the Fsm to the
 * matching state, and then forward the input to the current state through the nested State base
 * class. Update ticks the machine, stamina regeneration, potion timers and the violence setting
 * while CanUpdate is true. It then replays a queued attack and applies a deferred victory or stage
 * transition once the machine is idle. Attacked decides between dodge, block and damage, and
 * changes stamina, hit points and special attack points on _playerConfig.Stats, which Init takes
 * from the profile. Setup reads the profile and config, so Init must have run before Start.
 */
using System;
using UnityEngine;

public class PlayerController : MonoBehaviour, IPlayerController, IPlayerInput
{
    /// <summary>
    /// Accumulated special attack points. Writes go through SpecialAttackPoints, whose setter
    /// clamps the value to the last level's TotalPoints and pushes a bar update.
    /// </summary>
    private float _specialAttackPoints;
    /// <summary>
    /// Set by Pause and cleared by Resume. While it is set, IsAble returns false and the CanAnimate
    /// setter does not resume animation.
    /// </summary>
    private bool _isPaused;
    /// <summary>
    /// Set by EnemyDied and consumed in Update once the machine is idle. Until then, IsAble returns
    /// false, so all input and damage are ignored.
    /// </summary>
    private bool _isVictorious;
    /// <summary>
    /// Set when ReduceStamina drives stamina to zero. StaminaRegen clears it only after stamina
    /// climbs back to StaminaMinFactor of BaseStamina. While it is set, CanBlock is false and
    /// ReduceStamina keeps failing.
    /// </summary>
    private bool _staminaDepleted;
    /// <summary>
    /// One-slot attack queue filled by HandleGesture when an attack cannot start yet. A direction
    /// of None means the slot is empty.
    /// </summary>
    private Gesture.GestureData _nextAttack;
    /// <summary>
    /// Queued stage transition and its target index, set by StartedStageTransition and applied by
    /// Update when CanStageTransition allows it. ForceIdle drops the flag.
    /// </summary>
    private bool _queueStageTransition;
    private int _nextStageIndex;
    private IGeneralEffectsController _effectsController;
    private ICombatCamera _combatCamera;
    private CombatTime _combatTime;
    private PlayerSoundController _soundController;
    private PlayerProfile _playerProfile;
    private PlayerConfig _playerConfig;
    private CombatEnums.PlayerScreenPosition _playerScreenPosition;
    private ItemWeapon.WeaponTypes _weaponType;
    /// <summary>
    /// Combat tuning data that this class only reads: special attack level thresholds and point
    /// rewards, block stamina factors, blob shadow visuals and the XP system.
    /// </summary>
    public PlayerCombatData _playerCombatData;
    private PlayerPotionSystem _potionSystem;
    /// <summary>
    /// The weapon's vorpal flag and weapon type are read from the equipped item in Init and passed
    /// to the enemy when it dies.
    /// </summary>
    private bool _vorpalWeapon;
    private PlayerStatistics _statistics;
    /// <summary>
    /// When true, ReduceHp zeroes incoming damage before the reduce-hit-points handlers see it.
    /// </summary>
    private bool _playerImmortal;
    private float _additionalDamage;
    /// <summary>
    /// The capability flags all default to true, and Setup sets them back to true on every start
    /// and restart. Outside code turns them off to limit which inputs are honoured.
    /// </summary>
    private bool _canUpdate = true;
    private bool _canAnimate = true;
    private bool _canHandleBlock = true;
    private bool _canHandleDodge = true;
    private bool _canHandleGesture = true;
    private bool _canHandleSpecialAttack = true;
    private bool _canHandlePotion = true;
    private bool _canHandleHealthPotion = true;
    private bool _canHandleAttackPowerPotion = true;
    private bool _canHandleStaminaPotion = true;
    /// <summary>
    /// Clearing this through CanQueueAttack also empties any queued attack.
    /// </summary>
    private bool _canQueueAttack = true;
    /// <summary>
    /// A filter of None accepts every direction. Any other value lets only that exact attack or
    /// dodge direction through.
    /// </summary>
    private CombatEnums.Direction _attackDirectionFilter = CombatEnums.Direction.None;
    private CombatEnums.DodgeDirection _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;

    /// <summary>
    /// The amount is passed by ref so that subscribers can change the damage before ReduceHp
    /// subtracts it.
    /// </summary>
    public delegate void ReduceHitPointsHandler(ref float amount);

    #region state variables
    /// <summary>
    /// The state machine owns the current state. The controller compares CurrentState to the state
    /// fields below by reference to choose behaviour.
    /// </summary>
    private Fsm<PlayerController> _fsm;
	/// <summary>
	/// New state instances are built on every Setup, so a Restart throws away any per-state data.
	/// </summary>
	private PlayerStateIdle _stateIdle;
	private PlayerStateAttack _stateAttack;
	private PlayerStateBlock _stateBlock;
	private PlayerStateDodge _stateDodge;
	private PlayerStateSpecialAttack _stateSpecialAttack;
	private PlayerStateStageTransition _stateStageTransition;
	private PlayerStateDamage _stateDamage;
	private PlayerStateVictory _stateVictory;
	private PlayerStateDead _stateDead;
	#endregion

	#region public variables
    /// <summary>
    /// Flag to enable or disable player update tick
    /// </summary>
    public bool CanUpdate { get { return _canUpdate; } set { _canUpdate = value; } }
    /// <summary>
    /// Flag to enable or disable player animation
    /// </summary>
    public bool CanAnimate
    {
        get { return _canAnimate; }
        // Resuming animation is skipped while the game is paused, though the flag is still stored
        // as true; Resume later resumes animation when the flag is true. Pausing takes effect at
        // once.
        set
        {
            if (value)
            {
                if (!_isPaused)
                {
                    AnimationUtil.Resume();
                }
            }
            else
            {
                AnimationUtil.Pause();
            }
            _canAnimate = value;
        }
    }
    /// <summary>
    /// Flag to enable or disable handling of user received block gestures
    /// </summary>
    public bool CanHandleBlock { get { return _canHandleBlock; } set { _canHandleBlock = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received dodge gestures
    /// </summary>
    public bool CanHandleDodge { get { return _canHandleDodge; } set { _canHandleDodge = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received potion gestures
    /// </summary>
    public bool CanHandlePotion { get { return _canHandlePotion; } set { _canHandlePotion = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received health potion gestures
    /// </summary>
    public bool CanHandleHealthPotion { get { return _canHandleHealthPotion; } set { _canHandleHealthPotion = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received attack power potion gestures
    /// </summary>
    public bool CanHandleAttackPowerPotion { get { return _canHandleAttackPowerPotion; } set { _canHandleAttackPowerPotion = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received stamina potion gestures
    /// </summary>
    public bool CanHandleStaminaPotion { get { return _canHandleStaminaPotion; } set { _canHandleStaminaPotion = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received gestures
    /// </summary>
    public bool CanHandleGesture { get { return _canHandleGesture; } set { _canHandleGesture = value; } }
    /// <summary>
    /// Flag to enable or disable handling of user received special attack gestures
    /// </summary>
    public bool CanHandleSpecialAttack { get { return _canHandleSpecialAttack; } set { _canHandleSpecialAttack = value; } }
    /// <summary>
    /// Flag to enable or disable if the player can queue attack input
    /// </summary>
    public bool CanQueueAttack { get { return _canQueueAttack; } set { _canQueueAttack = value; if (!value) { ResetAttackQueue(); } } }
    /// <summary>
    /// Filter for handling attacks
    /// </summary>
    public CombatEnums.Direction AttackDirectionFilter { get { return _attackDirectionFilter; } set { _attackDirectionFilter = value; } }
    /// <summary>
    /// Filter for handling dodges
    /// </summary>
    public CombatEnums.DodgeDirection DodgeDirectionFilter { get { return _dodgeDirectionFilter; } set { _dodgeDirectionFilter = value; } }
    /// <summary>
    /// Checked only in ReduceHp.
    /// </summary>
    public bool PlayerImmortal { get { return _playerImmortal; } set { _playerImmortal = value; } }
    public float AdditionalDamage { get { return _additionalDamage; } set { _additionalDamage = value; } }

    /// <summary>
    /// These accessors feed the state array in Setup and the identity checks against
    /// _fsm.CurrentState throughout the class.
    /// </summary>
    public PlayerStateIdle StateIdle { get { return _stateIdle; } }
	public PlayerStateAttack StateAttack { get { return _stateAttack; } }
	public PlayerStateBlock StateBlock { get { return _stateBlock; } }
	public PlayerStateDodge StateDodge { get { return _stateDodge; } }
	public PlayerStateSpecialAttack StateSpecialAttack { get { return _stateSpecialAttack; } }
	public PlayerStateStageTransition StateStageTransition { get { return _stateStageTransition; } }
	public PlayerStateDamage StateDamage { get { return _stateDamage; } }
	public PlayerStateVictory StateVictory { get { return _stateVictory; } }
	public PlayerStateDead StateDead { get { return _stateDead; } }
	#endregion

	#region events

	#region Setters
	/// <summary>
	/// Raised from ReduceHp after hit points fall below 1, just before the enemy is told that the
	/// player died.
	/// </summary>
	public Action EventPlayerDied;
    /// <summary>
    /// Most of these events are raised only after a null check. EventHandlePotionMenu,
    /// SetMenuPotionHandled, the potion HUD events and the potion particle and active events are
    /// called directly, so they need a subscriber before those paths run.
    /// </summary>
    public Action<bool> EventEnableButtons;
    public Action<bool> EventEnableBlock;
    public Action<bool> EventEnableSpecialAttack;
    public Action<CombatEnums.DodgeDirection, bool> EventEnableDodge;
    public Action<bool> EventEnableMenuPotion;
    public Action<bool, PlayerPotionSystem.PotionTypes> EventEnablePotion;
    public Action<bool> EventSetBlockVisible;
    public Action<bool> EventSetSpecialAttackVisible;
    public Action<CombatEnums.DodgeDirection, bool> EventSetDodgeVisible;
    public Action<bool> EventSetPotionMenuVisible;
    public Action<bool, PlayerPotionSystem.PotionTypes> EventSetPotionVisible;
    #endregion

    #region Base Actions
    /// <summary>
    /// Dodge event to handle player dodge pressed state
    /// </summary>
    public Action<CombatEnums.DodgeDirection, bool> EventDodgePressed;
    /// <summary>
    /// Block event to handle player block pressed state
    /// </summary>
    public Action<bool> EventBlockPressed;
    /// <summary>
    /// Block damage event to handle player receiving block damage penalty
    /// </summary>
	public Action EventBlockDamage;
    /// <summary>
    /// PotionMenu event to trigger player handle potion menu
    /// </summary>
    public Action EventHandlePotionMenu;
    /// <summary>
    /// Event to set if the menu potion can be handled
    /// </summary>
    public Action<bool> SetMenuPotionHandled;
    /// <summary>
    /// PotionHealth event to trigger player health potion use
    /// </summary>
    public Action<float, float, int, bool> EventHandleHealthPotion;
    /// <summary>
    /// PotionAttackPower event to trigger player attack power potion use
    /// </summary>
    public Action<float, float, int, bool> EventHandleAttackPowerPotion;
    /// <summary>
    /// PotionStamina event to trigger player stamina power potion use
    /// </summary>
    public Action<float, float, int, bool> EventHandleStaminaPotion;
    /// <summary>
    /// DisableBuffIcon event to disable all active buff (feedback)
    /// </summary>
    public Action EventDisableBuffIcons;

    /// <summary>
    /// CancelPotionMenuDown event to cancel the potion menu
    /// </summary>
    public Action EventCancelPotionMenuDown;
    /// <summary>
    /// ActiveHealthPotion event to active health potion
    /// </summary>
    public Action<bool> EventActiveHealthPotion;
    /// <summary>
    /// ActiveAttackPowerPotion event to active attack power potion
    /// </summary>
    public Action<bool> EventActiveAttackPowerPotion;
    /// <summary>
    /// ActiveStaminaPotion event to active stamina potion
    /// </summary>
    public Action<bool> EventActiveStaminaPotion;
    /// <summary>
    /// BuffStaminaBar event to buff stamina bar
    /// </summary>
    public Action<bool> EventBuffStaminaBar;
 
    /// <summary>
    /// Arguments are current hit points, base hit points and the attack type that caused the
    /// change. Restart sends Weak, and potion healing sends Strong.
    /// </summary>
    public Action<float, float, CombatEnums.AttackType> EventHitPointsChanged;
    /// <summary>
    /// Arguments are current stamina and base stamina. It is raised after every drain and after
    /// every regeneration step that changes stamina.
    /// </summary>
    public Action<float, float> EventStaminaChangedHandler;
    /// <summary>
    /// Arguments are the points inside the current level, the span of that level, and the level
    /// index worked out by UpdateSpecialAttackBar.
    /// </summary>
    public Action<float, float, int> EventSpecialAttackPointsChangedHandler;

    /// <summary>
    /// Called through RaiseEventReduceHitPoints before damage is subtracted. The value that
    /// handlers leave behind is what gets removed.
    /// </summary>
    public ReduceHitPointsHandler EventReduceHitPoints;
    #endregion

    #region Extra Actions
    /// <summary>
    /// SpecialAttack event to trigger player special attack based on its type
    /// </summary>
    public Action<int> EventSpecialAttack;
    /// <summary>
    /// SpecialAttackResult event to deliver special attack result
    /// </summary>
    public Action<int, bool> EventSpecialAttackResult;
    /// <summary>
    /// UpdateOutOfStamina event to update player out of stamina state (internal use only)
    /// </summary>
    public Action EventUpdateOutOfStamina;
    /// <summary>
    /// OutOfStamina event to set player out of stamina state
    /// </summary>
    public Action<bool> EventOutOfStamina;
    #endregion

    #region Extra In and Out (feedback and sound)
    /// <summary>
    /// RegularBlockSuccessful event to trigger sounds and camera shakes when player blocks a regular enemy attack pattern
    /// </summary>
    public Action EventRegularBlockSuccessful;
    /// <summary>
    /// RegularBlockFailed event to trigger sounds and camera shakes when player fails to block a regular enemy attack pattern
    /// </summary>
    public Action EventRegularBlockFailed;
    /// <summary>
    /// LastAttackBlockSuccessful event to trigger sounds and camera shakes when player blocks a last enemy attack pattern
    /// </summary>
    public Action EventLastAttackBlockSuccessful;
    /// <summary>
    /// LastAttackBlockFailed event to trigger sounds and camera shakes when player fails to block a last enemy attack pattern
    /// </summary>
    public Action EventLastAttackBlockFailed;
    /// <summary>
    /// RegularBlockSuccessful event to trigger sounds and camera shakes when player dodges a regular enemy attack pattern
    /// </summary>
    public Action EventRegularDodgeSuccessful;
    /// <summary>
    /// RegularDodgeFailed event to trigger sounds and camera shakes when player fails to dodge a regular enemy attack pattern
    /// </summary>
    public Action EventRegularDodgeFailed;
    /// <summary>
    /// LastAttackDodgeSuccessful event to trigger sounds and camera shakes when player dodges a regular enemy attack pattern
    /// </summary>
    public Action EventLastAttackDodgeSuccessful;
    /// <summary>
    /// LastAttackDodgeFailed event to trigger sounds and camera shakes when player fails to dodge a last enemy attack pattern
    /// </summary>
    public Action EventLastAttackDodgeFailed;
    /// <summary>
    /// RegularParrySuccessful event to trigger sounds and camera shakes when player parries a regular enemy attack
    /// </summary>
    public Action EventRegularParrySuccessful;
    /// <summary>
    /// RegularParryFailed event to trigger sounds and camera shakes when player attemps to parry a regular enemy attack, thus missing the attack
    /// </summary>
    public Action EventRegularParryFailed;
    /// <summary>
    /// LastAttackParrySuccessful event to trigger sounds and camera shakes when player parries a last enemy attack
    /// </summary>
    public Action EventLastAttackParrySuccessful;
    /// <summary>
    /// LastAttackParryFailed to trigger sounds and camera shakes when player attemps to parry a last enemy attack, thus missing the attack
    /// </summary>
    public Action EventLastAttackParryFailed;

    public Action EventScratch;
    #endregion

    #region Attack results
    /// <summary>
    /// These attack result events are declared here, but no method in this class raises them.
    /// </summary>
    public Action<float, bool> EventRegularAttack;
    public Action<int, int> EventLastAttack;
    public Action EventAttackMissed;
    public Action EventAttackBlocked;
    #endregion

    public Action<float> EventPrepareStageEnd;
    public Action<PlayerVictoryStageData> EventVictory;
    public Action<PlayerLostStageData> EventLost;

    public Action EventHealthPotion;
    public Action EventAttackPowerPotion;
    public Action EventStaminaPotion;
    public Action EventFullHealthWarning;

    /// <summary>
    /// Raised just before the matching input is forwarded to the current state. They fire only
    /// after the handler's flag, filter, IsAble and Can checks all pass.
    /// </summary>
    public Action<bool> EventHandleBlock;
    public Action<CombatEnums.Direction> EventHandleGesture;
    public Action<CombatEnums.DodgeDirection, bool> EventHandleDodge;
    public Action<bool> EventHandleSpecialAttack;

	/// <summary>
	/// Attack phase notifications. Each one is fired through its public RaiseEvent method below.
	/// </summary>
	public Action EventStartAttackPreparation;
    public Action EventStartAttackExecution;
    public Action EventStartAttackOvershoot;
    public Action EventStartAttackBlend;
	#endregion

	/// <summary>
	/// With no subscriber the amount is left as it is. Each subscriber receives the value left by
	/// the one before it.
	/// </summary>
	public void RaiseEventReduceHitPoints(ref float amount)
    {
        if (EventReduceHitPoints != null) EventReduceHitPoints(ref amount);
    }

    /// <summary>
    /// Visibility is sent before the enabled state. Each half is skipped if nobody listens.
    /// </summary>
    public void SetBlockButtonState(bool visible, bool enabled)
    {
        if (EventSetBlockVisible != null) EventSetBlockVisible(visible);
        if (EventEnableBlock != null) EventEnableBlock(enabled);
    }

    public void SetSpecialAttackButtonState(bool visible, bool enabled)
    {
        if (EventSetSpecialAttackVisible != null) EventSetSpecialAttackVisible(visible);
        if (EventEnableSpecialAttack != null) EventEnableSpecialAttack(enabled);
    }

    /// <summary>
    /// The four RaiseEventStartAttack methods only forward to their Action when it has a
    /// subscriber.
    /// </summary>
    public void RaiseEventStartAttackPreparation()
    {
        if (EventStartAttackPreparation != null) EventStartAttackPreparation();
    }

    public void RaiseEventStartAttackExecution()
    {
        if (EventStartAttackExecution != null) EventStartAttackExecution();
    }

    public void RaiseEventStartAttackOvershoot()
    {
        if (EventStartAttackOvershoot != null) EventStartAttackOvershoot();
    }

    public void RaiseEventStartAttackBlend()
    {
        if (EventStartAttackBlend != null) EventStartAttackBlend();
    }
    #region properties
    /// <summary>
    /// Filled in by Init. It is null until Init runs.
    /// </summary>
    public IGeneralEffectsController EffectsController { get { return _effectsController; } }
    public ICombatCamera CombatCamera { get { return _combatCamera; } }
    /// <summary>
    /// Set by Init. Attacked does not use it, but ReduceHp, EnemyDied and the statistics setup do.
    /// </summary>
    public IEnemyController EnemyController { get; set; }
    public CombatTime CombatTimeWrapper { get { return _combatTime; } }
    public PlayerSoundController SoundController { get { return _soundController; } }
    /// <summary>
    /// Taken from the spawned model in Init. Pause, Resume, Restart and the CanAnimate setter all
    /// call it, so they need Init to have run.
    /// </summary>
    public AnimationUtil AnimationUtil { get; private set; }
	public ModelSpawner ModelSpawner { get; private set; }
	/// <summary>
	/// Set to this component's own GameObject in Init.
	/// </summary>
	public GameObject Node { get; private set; }
    public GameObject Model { get; private set; }
    public Transform ModelBody { get; private set; }
    public Transform ModelHead { get; private set; }
    public Transform ModelLeftHandObject { get; private set; }
    public Transform ModelRightHandObject { get; private set; }
    public GameObject ModelLeftHandNode { get; private set; }
    public GameObject ModelRightHandNode { get; private set; }
    public Transform ModelSword { get; private set; }
    public Transform ModelShield { get; private set; }

    /// <summary>
    /// Init replaces this with the profile's PlayerConfig. Hit points, stamina, attack power and
    /// stamina buffs are all read and written on its Stats.
    /// </summary>
    public PlayerConfig PlayerConfig { get { return _playerConfig; } set { _playerConfig = value; } }
    public CombatEnums.PlayerScreenPosition PlayerScreenPosition { get { return _playerScreenPosition; } set { _playerScreenPosition = value; } }

    public PlayerCombatData PlayerCombatData { get { return _playerCombatData; } }
    public PlayerPotionSystem PotionSystemWrapper { get { return _potionSystem; } }

    public PlayerStatistics Statistics { get { return _statistics; } }

    /// <summary>
    /// Every assignment re-clamps the points and recomputes the special attack bar, including `+=`
    /// reward updates and the resets to 0.
    /// </summary>
    public float SpecialAttackPoints
    {
        get { return _specialAttackPoints; }
        set { _specialAttackPoints = value; UpdateSpecialAttackLevel(); }
    }
    #endregion
    /// <summary>
    /// Dodge buttons are addressed per direction. Visibility goes first, then the enabled state.
    /// </summary>
    public void SetDodgeButtonState(CombatEnums.DodgeDirection direction, bool visible, bool enabled)
    {
        if (EventSetDodgeVisible != null) EventSetDodgeVisible(direction, visible);
        if (EventEnableDodge != null) EventEnableDodge(direction, enabled);
    }

	/// <summary>
	/// Same visible-then-enabled pattern as the other button setters.
	/// </summary>
	public void SetPotionMenuButtonState(bool visible, bool enabled)
	{
		if (EventSetPotionMenuVisible != null) EventSetPotionMenuVisible(visible);
		if (EventEnableMenuPotion != null) EventEnableMenuPotion(enabled);
	}

    /// <summary>
    /// Only the three potion types listed here are handled. Any other PotionTypes value sends
    /// nothing.
    /// </summary>
    public void SetPotionButtonState(bool visible, bool enabled, PlayerPotionSystem.PotionTypes type)
	{
        switch (type)
        {
            case PlayerPotionSystem.PotionTypes.Health:
                if (EventSetPotionVisible != null) EventSetPotionVisible(visible, PlayerPotionSystem.PotionTypes.Health);
                if (EventEnablePotion != null) EventEnablePotion(enabled, PlayerPotionSystem.PotionTypes.Health);
                break;

            case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
                if (EventSetPotionVisible != null) EventSetPotionVisible(visible, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
                if (EventEnablePotion != null) EventEnablePotion(enabled, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
                break;

            case PlayerPotionSystem.PotionTypes.StaminaBuff:
                if (EventSetPotionVisible != null) EventSetPotionVisible(visible, PlayerPotionSystem.PotionTypes.StaminaBuff);
                if (EventEnablePotion != null) EventEnablePotion(enabled, PlayerPotionSystem.PotionTypes.StaminaBuff);
                break;
        }
	}


    /// <summary>
    /// Unity calls Start once, before the first Update. Setup has to complete there because Update
    /// calls into _fsm and Statistics.
    /// </summary>
    private void Start()
    {
        Setup();
    }

    /// <summary>
    /// Builds the state machine with Idle as its starting state, makes a fresh potion system, and
    /// resets all runtime flags and queues. Restart calls it again.
    /// </summary>
    private void Setup()
    {
        _stateIdle = new PlayerStateIdle();
        _stateAttack = new PlayerStateAttack();
        _stateBlock = new PlayerStateBlock();
        _stateDodge = new PlayerStateDodge();
        _stateSpecialAttack = new PlayerStateSpecialAttack();
        _stateStageTransition = new PlayerStateStageTransition();
        _stateDamage = new PlayerStateDamage();
        _stateVictory = new PlayerStateVictory();
        _stateDead = new PlayerStateDead();

        // The array lists every state the machine knows about. A new state must be added both here
        // and as a field.
        Fsm<PlayerController>.StateBase[] states = new Fsm<PlayerController>.StateBase[]{ StateIdle, StateAttack, StateBlock, StateDodge, StateSpecialAttack, StateStageTransition, StateDamage, StateVictory, StateDead };
        _fsm = new Fsm<PlayerController>(this, states, StateIdle);

        // The potion system is rebuilt from the profile, so any potion cooldowns in progress are
        // lost on every Setup.
        _potionSystem = new PlayerPotionSystem();
        _potionSystem.SetUpPotionSystem(_playerProfile);
        // Gives the stage transition state the potion system's pause callback, so that state can
        // pause the potion timers.
        _stateStageTransition.SetPausePotionsEvent(_potionSystem.SetPausePotions);

        // These base buffs are what UseStaminaPotion copies into the active buffs.
        // CancelStaminaPotion sets the active buffs back to 1.
        _playerConfig.Stats.BaseStaminaDrainBuff = _potionSystem.StaminaPotionBenefit;
        _playerConfig.Stats.BaseStaminaRegenerationBuff = _potionSystem.StaminaPotionBenefit;

        // Resets the global time scale to 1 on start and restart.
        Time.timeScale = 1f;

        // Empties the attack queue; a direction of None marks it empty.
        _nextAttack.direction = CombatEnums.Direction.None;
        _nextAttack.angle = 0f;
        _isVictorious = false;
        _isPaused = false;
        _staminaDepleted = false;
        _queueStageTransition = false;
        // Assigning through the property sends the first bar update, at level 0 with 0 points.
        // This needs _playerCombatData to have at least one special level.
        SpecialAttackPoints = 0f;

        _canUpdate = true;
        _canAnimate = true;
        _canHandleBlock = true;
        _canHandleDodge = true;
        _canHandlePotion = true;
        _canHandleHealthPotion = true;
        _canHandleAttackPowerPotion = true;
        _canHandleStaminaPotion = true;
        _canHandleGesture = true;
        _canHandleSpecialAttack = true;
        _canQueueAttack = true;
        _attackDirectionFilter = CombatEnums.Direction.None;
        _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;
        _playerImmortal = false;
        _additionalDamage = 0f;

        // violence config update
        _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
        // Recomputes the damage texture state for the current setting and hit points.
        StateDamage.ReEvalDamageTexture();
    }

    /// <summary>
    /// Initializes the instance.
    /// </summary>
    /// <param name="enemyController">Enemy controller reference</param>
    /// <param name="combatCamera">Combat camera reference</param>
    /// <param name="playerProfile">Player profile</param>
    /// <param name="combatTime">Normal Time and Real Time wrapper</param>
    public void Init(IEnemyController enemyController, ICombatCamera combatCamera, PlayerProfile playerProfile, CombatTime combatTime)
    {
        // Wires in outside references and spawns the model. It must run before Start, because
        // Setup reads _playerProfile and _playerConfig.
        EnemyController = enemyController;
        _combatTime = combatTime;
        _combatCamera = combatCamera;
        _playerProfile = playerProfile;
        // From here on, hit points and stamina live in the profile's PlayerConfig.Stats and not in
        // fields of this class.
        _playerConfig = _playerProfile.PlayerConfig;
        
		// Adds a new ModelSpawner component on each call, so calling Init more than once stacks
		// spawners.
		ModelSpawner = gameObject.AddComponent<ModelSpawner>();
        // The blob shadows are copied into the visual config before InitPlayer reads that config.
        _playerConfig.Visual.ModelLeftBlobShadow = _playerCombatData.Visual.LeftBlobShadow;
        _playerConfig.Visual.ModelRightBlobShadow = _playerCombatData.Visual.RightBlobShadow;

        ModelSpawner.InitPlayer(_playerConfig.Visual);

        Model = ModelSpawner.ModelInstance;
        // Transform.Find returns null if the model has no direct child named body.
        ModelBody = Model.transform.Find("body");
        ModelHead = ModelSpawner.ModelHeadInstance.transform;
        ModelSword = ModelSpawner.ModelRightHandInstance.transform;
        ModelShield = ModelSpawner.ModelLeftHandInstance.transform;
        ModelLeftHandNode = ModelSpawner.GetLeftHandNode();
        ModelRightHandNode = ModelSpawner.GetRightHandNode();
        // The AnimationUtil component must sit on the spawned model root, since Pause and Resume
        // call it without checks.
        AnimationUtil = Model.GetComponent<AnimationUtil>();
        Node = gameObject;
        _soundController = GetComponent<PlayerSoundController>();
        // Needs a scene object with this exact name that carries a GeneralEffectsController.
        // Otherwise Find returns null and the GetComponent call throws.
        _effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();
        // Points the shared effects controller at the hand and body nodes of this model, so
        // sparks, parry, blood and potion effects spawn on the player.
        _effectsController.PlayerSparkSpawner = ModelSpawner.GetLeftHandNode("SparkSpawner").transform;
        _effectsController.PlayerParrySpawner = ModelSpawner.GetRightHandNode("ParrySpawner").transform;
        _effectsController.PlayerBloodSpawner = ModelSpawner.GetNode("BloodSpawner").transform;        
        Transform helmet = ModelSpawner.GetNode("pos_helmet").transform;
        Transform footSpawn = ModelSpawner.GetNode("L_Foot").transform;
        _effectsController.PotionSpawnUp = helmet;
        _effectsController.PotionSpawnDown = footSpawn;

        // Zeroes the local position and rotation so the player sits exactly at its parent's
        // origin.
        transform.localPosition = new Vector3(0f, 0f, 0f);
        transform.localEulerAngles = new Vector3(0f, 0f, 0f);

		_statistics = new PlayerStatistics();
        // Statistics start from the player's current hit points and the enemy's total hit points,
        // using the shared combat time.
        _statistics.Init(PlayerCombatData.XpSystem, CombatTimeWrapper, _playerConfig.Stats.Hp, EnemyController.GetTotalHitPoints());

        // The `as` cast gives null if the equipped item is not an ItemWeapon, and the next line
        // then throws.
        ItemWeapon weaponEquipped = _playerProfile.GetItemEquipped(ItemEquippable.EquipType.Weapon) as ItemWeapon;
        _weaponType = weaponEquipped.WeaponType;
        _vorpalWeapon = weaponEquipped.Vorpal;
    }

	/// <summary>
	/// Hit points and stamina are restored before Setup rebuilds the machine. The HUD events
	/// afterwards report the restored values, since Setup itself only updates the special attack
	/// bar.
	/// </summary>
	public void Restart()
	{
        _playerConfig.Stats.Hp = _playerConfig.Stats.StartingHp;
        _playerConfig.Stats.Stamina = _playerConfig.Stats.BaseStamina;

        // Setup runs before the potion reset, because Setup creates the new potion system that
        // Reset then acts on.
        Setup();
        _potionSystem.Reset();
        AnimationUtil.Stop();
        Statistics.Reset();

        if (EventHitPointsChanged != null) EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, CombatEnums.AttackType.Weak);
        if (EventStaminaChangedHandler != null) EventStaminaChangedHandler(_playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);
	}

    /// <summary>
    /// Runs every frame. The state tick, stamina, potions and violence setting are gated by
    /// CanUpdate, while statistics and the deferred actions always run.
    /// </summary>
    private void Update()
    {
        if (_canUpdate)
        {
            // States advance before regeneration and potion timers, so a state change made in this
            // tick is already visible to StaminaRegen's state checks.
            _fsm.Update();

            StaminaRegen();
            UpdatePotions();
            UpdateViolenceCfg();
        }

        // Statistics keep updating even when CanUpdate is false.
        Statistics.Update();

        // Replays one queued attack as soon as CanAttack allows it. CanAttack also interrupts an
        // overridable dodge as a side effect, so a queued attack can cut a dodge short.
        if (_nextAttack.direction != CombatEnums.Direction.None && CanAttack())
        {
            HandleGesture(_nextAttack);
            // The slot is emptied even if HandleGesture rejects the gesture, for example because
            // of a filter, so the attack is not retried.
            _nextAttack.direction = CombatEnums.Direction.None;
        }

        // Victory waits until the machine is idle, so an attack or damage reaction finishes first.
        if (_isVictorious && CanVictory())
        {
            _isVictorious = false;
            _fsm.SetState(StateVictory);
        }
        // SetStageIndex is called on the new current state after the switch, so the transition
        // state gets the stored index. The stored index is then reset to 0.
        if (_queueStageTransition && CanStageTransition())
        {
            _queueStageTransition = false;
            _fsm.SetState(StateStageTransition);
            (_fsm.CurrentState as State).SetStageIndex(_nextStageIndex);
            _nextStageIndex = 0;
        }
    }

	/// <summary>
	/// Works out how an enemy hit lands. A successful dodge or a stamina-backed block changes the
	/// result. Anything else leaves Damage, which subtracts hit points. Last attacks also record a
	/// break in the statistics.
	/// </summary>
	public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
	{
		// Defaults to Damage. Only a successful dodge or block below changes it.
		CombatEnums.AttackedResult attackedResult = CombatEnums.AttackedResult.Damage;

        // A dodge counts only when the dodge state reports it active for this attack direction and
        // the attack itself allows dodging. Every other dodge case only plays failure feedback and
        // leaves the result at Damage.
        if (_fsm.CurrentState == StateDodge)
        {
			if ((_fsm.CurrentState as State).IsDodgeActive(enemyAttack.AttackDir))
            {
				if (enemyAttack.PlayerCanDodge)
                {
                    attackedResult = CombatEnums.AttackedResult.Dodge;

                    if (!enemyAttack.EnemyLastAttack)
                    {
                        if (EventRegularDodgeSuccessful != null) EventRegularDodgeSuccessful();
                    }
                    else
                    {
                        if (EventLastAttackDodgeSuccessful != null) EventLastAttackDodgeSuccessful();
                    }

                    // A successful dodge earns special attack points through the clamping setter.
                    SpecialAttackPoints += PlayerCombatData.SpecialAttack.Points.PlayerSuccessfulDodge;
                }
                // Enemy attacked player when dodge is active and facing different direction
                else
                {
                    if (!enemyAttack.EnemyLastAttack)
                    {
                        if (EventRegularDodgeFailed != null) EventRegularDodgeFailed();
                    }
                    else
                    {
                        if (EventLastAttackDodgeFailed != null) EventLastAttackDodgeFailed();
                    }
                }
            }
            // Enemy attacked player when dodge is NOT active, but IS facing that direction
            else
            {
                if (!enemyAttack.EnemyLastAttack)
                {
                    if (EventRegularDodgeFailed != null) EventRegularDodgeFailed();
                }
                else
                {
                    if (EventLastAttackDodgeFailed != null) EventLastAttackDodgeFailed();
                }
            }
        }
        // Block is currently active
        if ((_fsm.CurrentState as State).IsBlockActive())
        {
            // Direction of attack is same facing direction for block
            if (enemyAttack.PlayerCanBlock)
            {
                // If player has stamina to sustain block
                if (ReduceStamina(enemyAttack.StaminaDrain))
                {
                    // The block succeeds only when ReduceStamina returns true. With 10 stamina, a
                    // drain of 15 and a drain buff of 1, stamina goes to -5 and is clamped to 0;
                    // the player is marked depleted, false is returned, and the full hit goes
                    // through as Damage.
                    attackedResult = CombatEnums.AttackedResult.Block;
                    (_fsm.CurrentState as State).Damage(enemyAttack);

                    if (!enemyAttack.EnemyLastAttack)
                    {
                        if (EventRegularBlockSuccessful != null) EventRegularBlockSuccessful();
                    }
                    else
                    {
                        if (EventLastAttackBlockSuccessful != null) EventLastAttackBlockSuccessful();
                    }

                    SpecialAttackPoints += PlayerCombatData.SpecialAttack.Points.PlayerSuccessfulBlock;
                }
                //player out of stamina
                else
                {
                    // An out-of-stamina block leaves the result at Damage, so the hit is applied
                    // further down. EventOutOfStamina(false) is raised later, from StaminaRegen.
                    SoundController.OnStaminaOut();
                    if (EventOutOfStamina != null) EventOutOfStamina(true);
                }
            }
            // Direction of attack is different facing direction for block
            else
            {
                // Attacks that cannot be blocked play block-failed feedback and still count as
                // damage.
                if (!enemyAttack.EnemyLastAttack)
                {
                    if (EventRegularBlockFailed != null) EventRegularBlockFailed();
                }
                else
                {
                    if (EventLastAttackBlockFailed != null) EventLastAttackBlockFailed();
                }
            }

			// Sparks and the block sound play whenever block is active, whatever the block
			// outcome.
			EffectsController.SparkOnPlayer (0, enemyAttack.AttackDir);
            _soundController.OnBlock();
        }
        // Attack was neither blocked nor dodged - player is damaged
        if (attackedResult == CombatEnums.AttackedResult.Damage)
        {
          // Damage applies its own IsAble check, so hits that arrive while dead, paused or
          // transitioning remove no hit points.
          Damage(enemyAttack);

          if (enemyAttack.EnemyLastAttack)
          {
              // A last attack that lands counts as a failed break.
              Statistics.BreakPerformed(false);
           }
        }
        else if (enemyAttack.EnemyLastAttack)
        {
            // A last attack that was blocked or dodged counts as a successful break.
            if (attackedResult == CombatEnums.AttackedResult.Block || attackedResult == CombatEnums.AttackedResult.Dodge)
            {
                Statistics.BreakPerformed(true);
            }
            else
            {
                Statistics.BreakPerformed(false);
            }
        }

		return attackedResult;
	}

    /// <summary>
    /// Runs only once, because the victory state check and the flag stop a repeat. The actual move
    /// to StateVictory waits for Update and an idle machine.
    /// </summary>
    public void EnemyDied()
    {
        if (_fsm.CurrentState != StateVictory)
        {
            _isVictorious = true;
			StateVictory.StartCameraTransition();

            // Tells the dead enemy which weapon type killed it and whether that weapon is vorpal.
            EnemyController.SetVorpalWeapon(_vorpalWeapon, _weaponType);
        }
    }

    /// <summary>
    /// Parry starts only while the player is able and already attacking. Otherwise the call is
    /// ignored.
    /// </summary>
    public void StartParry()
    {
        if (IsAble() && _fsm.CurrentState == StateAttack)
        {
            (_fsm.CurrentState as State).StartParry();
        }
    }

    /// <summary>
    /// Ignored while a stage transition is already running. Until Update applies it, the queued
    /// flag makes IsAble false.
    /// </summary>
    public void StartedStageTransition(int nextStageIndex)
    {
        if (_fsm.CurrentState != StateStageTransition)
        {
            _queueStageTransition = true;
            _nextStageIndex = nextStageIndex;
        }
    }

    /// <summary>
    /// Gives current hit points as a fraction of base; for example 50 of 200 gives 0.25. This is
    /// float division, so a BaseHp of 0 gives infinity or NaN and does not throw.
    /// </summary>
    public float GetHitPointsFactor()
    {
        return _playerConfig.Stats.Hp / _playerConfig.Stats.BaseHp;
    }

    /// <summary>
    /// Clamps the points and picks the one bar level they fall into. With thresholds 100, 250 and
    /// 450, 300 points matches level 2 (250 ≤ 300 &lt; 450). 500 points is first clamped to 450 and
    /// matches the extra full level 3. 40 points matches level 0.
    /// </summary>
    private void UpdateSpecialAttackLevel()
    {
        // Get number of levels
        int levelsNumber = _playerCombatData.SpecialAttack.SpecialLevel.Length;
        // Check for max special attack point
        if (_specialAttackPoints > _playerCombatData.SpecialAttack.SpecialLevel[levelsNumber - 1].TotalPoints)
        {
            _specialAttackPoints = _playerCombatData.SpecialAttack.SpecialLevel[levelsNumber - 1].TotalPoints;
        }
        // Update special attack bar
        for (int i = 0; i <= levelsNumber; i++)
        {
            // First level
            if (i == 0)
            {
                if (_specialAttackPoints < _playerCombatData.SpecialAttack.SpecialLevel[i].TotalPoints)
                {
                    UpdateSpecialAttackBar(i);
                }
            }
            // Last level
            else if (i == levelsNumber)
            {
                if (_specialAttackPoints == _playerCombatData.SpecialAttack.SpecialLevel[i - 1].TotalPoints)
                {
                    UpdateSpecialAttackBar(i);
                }
            }
            // In between levels
            else
            {
                if ((_specialAttackPoints >= _playerCombatData.SpecialAttack.SpecialLevel[i - 1].TotalPoints) && (_specialAttackPoints < _playerCombatData.SpecialAttack.SpecialLevel[i].TotalPoints))
                {
                    UpdateSpecialAttackBar(i);
                }
            }
        }
    }

    /// <summary>
    /// Turns the points into a progress pair for the bar. With thresholds 100, 250 and 450, level 2
    /// at 300 points gives 50 of 200. Level 0 gives the raw points against the first threshold. The
    /// top level reports the last span as both values, so it shows full.
    /// </summary>
    private void UpdateSpecialAttackBar(int level)
    {
        float curPoints;
        float totalPoints;
        
        // First level
        if (level == 0)
        {
            curPoints = SpecialAttackPoints;
            totalPoints = _playerCombatData.SpecialAttack.SpecialLevel[level].TotalPoints;
        }
        // Last level
        else if (level == _playerCombatData.SpecialAttack.SpecialLevel.Length)
        {
            curPoints = _playerCombatData.SpecialAttack.SpecialLevel[level - 1].TotalPoints - _playerCombatData.SpecialAttack.SpecialLevel[level - 2].TotalPoints;
            totalPoints = _playerCombatData.SpecialAttack.SpecialLevel[level - 1].TotalPoints - _playerCombatData.SpecialAttack.SpecialLevel[level - 2].TotalPoints;
        }
        // In between levels
        else
        {
            curPoints = SpecialAttackPoints - _playerCombatData.SpecialAttack.SpecialLevel[level - 1].TotalPoints;
            totalPoints = _playerCombatData.SpecialAttack.SpecialLevel[level].TotalPoints - _playerCombatData.SpecialAttack.SpecialLevel[level - 1].TotalPoints;
        }
        if (EventSpecialAttackPointsChangedHandler != null) EventSpecialAttackPointsChangedHandler(curPoints, totalPoints, level);
    }


    /// <summary>
    /// Starts player's special attack
    /// </summary>
    public void HandleSpecialAttack()
    {
        // Special attacks are refused when disabled or when IsAble fails. Points are spent only
        // after a level has been found.
        if (_canHandleSpecialAttack)
        {
            if (IsAble())
            {

                // A level of 0 means there were not enough points for the first threshold, and
                // nothing happens.
                int specialAttackLevel = 0;

                // Verify special attack conditions
                for (int j = 0; j < _playerCombatData.SpecialAttack.SpecialLevel.Length; j++)
                {
                    if (j != _playerCombatData.SpecialAttack.SpecialLevel.Length - 1)
                    {
                        if ((SpecialAttackPoints >= _playerCombatData.SpecialAttack.SpecialLevel[j].TotalPoints) && (SpecialAttackPoints < _playerCombatData.SpecialAttack.SpecialLevel[j + 1].TotalPoints))
                        {
                            SpecialAttackPoints = 0;
                            specialAttackLevel = j + 1;
                            break;
                        }
                    }
                    else
                    {
                        if (SpecialAttackPoints >= _playerCombatData.SpecialAttack.SpecialLevel[j].TotalPoints)
                        {
                            SpecialAttackPoints = 0;
                            specialAttackLevel = j + 1;
                        }
                    }
                }

                if (specialAttackLevel > 0)
                {
                    // The level is announced before the state switch. The level is then handed to
                    // whichever state is current, which is normally the special attack state that
                    // was just entered.
                    if (EventSpecialAttack != null) EventSpecialAttack(specialAttackLevel);

                    if (_fsm.CurrentState != StateSpecialAttack)
                    {
                        _fsm.SetState(StateSpecialAttack);
                    }

                    (_fsm.CurrentState as State).SpecialAttackLevel(specialAttackLevel);
                }
            }
        }
    }

    public void HandlePotionMenu()
	{
        if (_canHandlePotion)
		{
            if (IsAble())
            {
                // Invoked without a null check, so a subscriber must already be attached.
                EventHandlePotionMenu();
            }
        }
    }

    public void MenuPotionHandled(bool isHandled)
    {
        // Forwards directly to the SetMenuPotionHandled delegate, which must have a subscriber.
        SetMenuPotionHandled(isHandled);
    }

    public void HandleBlock(bool pressed)
    {
        if (_canHandleBlock)
        {
            if (IsAble())
            {
                // A fresh block press empties the attack queue even if CanBlock then refuses the
                // block.
                if (_fsm.CurrentState != StateBlock && pressed)
                {
                    // clear queued attack when starting to block
                    _nextAttack.direction = CombatEnums.Direction.None;
                }

                // Blocking needs an idle or blocking state and stamina that is not depleted.
                if (CanBlock())
                {
                    // player block
                    if (_fsm.CurrentState != StateBlock && pressed)
                    {
                        // Only a press enters StateBlock. A release while idle changes nothing.
                        _fsm.SetState(StateBlock);
                    }
                    // player block release
                    if (_fsm.CurrentState == StateBlock)
                    {
                        // Presses and releases both reach the block state once it is current. A
                        // release is how the state learns that blocking has ended.
                        if (EventHandleBlock != null) EventHandleBlock(pressed);
                        (_fsm.CurrentState as State).Block(pressed);
                    }
                }
            }
        }
    }

    public void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
    {
        if (_canHandleDodge)
        {
            // A filtered-out direction is dropped before any state check, so it does not clear the
            // attack queue either.
            if (_dodgeDirectionFilter == CombatEnums.DodgeDirection.None || _dodgeDirectionFilter == dodgeDirection)
            {
                if (IsAble())
                {
                    // A fresh dodge press empties the attack queue, even if CanDodge then refuses
                    // the dodge.
                    if (_fsm.CurrentState != StateDodge && pressed)
                    {
                        // clear queued attack when starting to dodge
                        _nextAttack.direction = CombatEnums.Direction.None;
                    }

                    if (CanDodge())
                    {
                        // player dodge
                        if (_fsm.CurrentState != StateDodge && pressed)
                        {
                            // Only a press enters StateDodge. After that, presses and releases for
                            // any allowed direction are forwarded to the state.
                            _fsm.SetState(StateDodge);
                        }
                        // player dodge - interrupt
                        if (_fsm.CurrentState == StateDodge)
                        {
                            if (EventHandleDodge != null) EventHandleDodge(dodgeDirection, pressed);
                            (_fsm.CurrentState as State).Dodge(dodgeDirection, pressed);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Attacks start from idle, block or an overridable attack. When they cannot start, the gesture
    /// is stored in the one-slot queue for Update to replay later.
    /// </summary>
    public void HandleGesture(Gesture.GestureData data)
    {
        if (_canHandleGesture)
        {
            if (_attackDirectionFilter == CombatEnums.Direction.None || _attackDirectionFilter == data.direction)
            {
                if (IsAble())
                {
                    if (CanAttack())
                    {
                        if (_fsm.CurrentState != StateAttack)
                        {
                            // Entering StateAttack happens before the gesture event and the state
                            // call, so the attack state receives the very first gesture.
                            _fsm.SetState(StateAttack);
                        }

                        if (EventHandleGesture != null) EventHandleGesture(data.direction);
                        (_fsm.CurrentState as State).Attack(ref data);
                    }
                    else if (_canQueueAttack && (_fsm.CurrentState as State).CanQueueAttack())
                    {
                        // A newer gesture overwrites any earlier queued one. Queueing needs both
                        // the flag and the current state's CanQueueAttack, which defaults to true.
                        _nextAttack = data;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties the queue by setting direction back to None and zeroing the angle. The
    /// CanQueueAttack setter calls it when queueing is switched off.
    /// </summary>
    public void ResetAttackQueue()
    {
        _nextAttack.direction = CombatEnums.Direction.None;
        _nextAttack.angle = 0f;
    }

    /// <summary>
    /// Damage with no attack type counts as Weak for the hit points event.
    /// </summary>
    private bool ReduceHp(float damage)
    {
        return ReduceHp(damage, CombatEnums.AttackType.Weak);
    }

    private bool ReduceHp(float damage, CombatEnums.AttackType attackType)
    {
        // Immortality zeroes damage before the handlers run, so a handler could still add damage
        // back.
        if (_playerImmortal)
        {
            damage = 0;
        }
        RaiseEventReduceHitPoints(ref damage);
        // Damage applies only while hit points are not negative. Once death has clamped them to 0,
        // a later call still passes this check but does not trigger death again.
        if (_playerConfig.Stats.Hp >= 0)
        {
            // remove damage
            _playerConfig.Stats.Hp -= damage;
            // Statistics record the damage after handler changes, so zero is recorded when the
            // player is immortal.
            Statistics.DamageTaken(damage);

            if (EventHitPointsChanged != null) EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, attackType);
            
            // player died -> game over
            if (_playerConfig.Stats.Hp < 1f)
            {
                // The death threshold is below 1 and not 0. For example, 0.6 hit points left
                // counts as dead and is clamped to 0.
                _playerConfig.Stats.Hp = 0;
                StateDamage.SetDamageTexture();
                // Death changes state, raises EventPlayerDied and tells the enemy, in that order.
                // Returning false makes Damage skip the damage state and the special point reward.
                _fsm.SetState(StateDead);
                if (EventPlayerDied != null) EventPlayerDied();
                EnemyController.PlayerDied();
                return false;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Divides the drain by the drain buff; for example a drain of 20 with a buff of 2 costs 10. It
    /// returns false whenever the player is depleted, including later calls that land before
    /// StaminaRegen has cleared the flag, even if stamina is above zero by then.
    /// </summary>
    private bool ReduceStamina(float staminaDrain)
    {
        if (_playerConfig.Stats.Stamina >= 0)
        {
            _playerConfig.Stats.Stamina -= staminaDrain / _playerConfig.Stats.StaminaDrainBuff;

            // if player depleted stamina (needs to recharge)
            if (_playerConfig.Stats.Stamina <= 0)
            {
                // Stamina is clamped at 0 and marked depleted. Blocking stays unavailable until
                // regeneration reaches the minimum factor.
                _playerConfig.Stats.Stamina = 0;
                _staminaDepleted = true;
            }

            if (EventStaminaChangedHandler != null) EventStaminaChangedHandler(_playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);

            if (_staminaDepleted)
            {
                return false;
            }
            return true;
        }
        return false;
    }

	/// <summary>
	/// Applies a landed hit: hit points first, then the damage state, special point reward and
	/// sound, and then the state's own reaction. The damage effect still plays on a killing blow,
	/// because the IsAble check ran before death.
	/// </summary>
	private void Damage(EnemyAttack enemyAttack)
	{
        if (IsAble())
        {
            // remove damage
            if (ReduceHp(enemyAttack.AttackPower, enemyAttack.AttackType))
            {
                // The state switch happens only if needed, so a repeated hit during the damage
                // state is passed to the running state instead of restarting it.
                if (_fsm.CurrentState != StateDamage)
                {
                    _fsm.SetState(StateDamage);
                }
                if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
                {
                    // Taking damage also charges the special attack meter, with separate rewards
                    // for weak and strong hits.
                    SpecialAttackPoints += PlayerCombatData.SpecialAttack.Points.EnemyWeakAttack;
                    _soundController.OnDamageWeak();
                }
                else
                {
                    SpecialAttackPoints += PlayerCombatData.SpecialAttack.Points.EnemyStrongAttack;
                    _soundController.OnDamageStrong();
                }
                (_fsm.CurrentState as State).Damage(enemyAttack);
            }
            EffectsController.Damage(enemyAttack.AttackDir);
        }
	}

    /// <summary>
    /// Refills stamina each frame when the player is able and not blocking or in a stage
    /// transition, and clears the depleted flag once stamina is high enough again.
    /// </summary>
    private void StaminaRegen()
    {
        // player stamina
        if (IsAble())
        {
            if (_fsm.CurrentState != StateBlock && _fsm.CurrentState != StateStageTransition)
            {
                if (_playerConfig.Stats.Stamina < _playerConfig.Stats.BaseStamina)
                {
                    // The gain is base × regen factor × regen buff × real delta time. With base
                    // 100, factor 0.2, buff 1 and a 0.016 s frame, that adds 0.32. The result is
                    // clamped to BaseStamina.
                    _playerConfig.Stats.Stamina += _playerConfig.Stats.BaseStamina * _playerCombatData.Block.StaminaRegenFactor * _playerConfig.Stats.StaminaRegenerationBuff * CombatTimeWrapper.RealDeltaTime;
                    if (_playerConfig.Stats.Stamina > _playerConfig.Stats.BaseStamina)
                    {
                        _playerConfig.Stats.Stamina = _playerConfig.Stats.BaseStamina;
                    }
                    if (EventStaminaChangedHandler != null) EventStaminaChangedHandler(_playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);
                }
            }

            // check if we can use stamina to block
            // this is a special situation of block since Stamina is a non renewable resource (it recharges over time)
            if (_staminaDepleted)
            {
                // With base 100 and a minimum factor of 0.3, blocking comes back once stamina
                // reaches 30. EventOutOfStamina(false) is raised then.
                if (_playerConfig.Stats.Stamina >= _playerConfig.Stats.BaseStamina * _playerCombatData.Block.StaminaMinFactor)
                {
                    _staminaDepleted = false;
                    if (EventOutOfStamina != null) EventOutOfStamina(false);
                }
            }
        }
    }

	/// <summary>
	/// A health potion works only when its cooldown timer has reached its max, there is stock or
	/// the tutorial is on, the flag allows it and hit points are below base. A nonzero result from
	/// UsePotion then heals to full.
	/// </summary>
	public void UseHealthPotion()
	{
        if (_potionSystem.HealthPotionCurrentTimmer >= _potionSystem.HealthMaxTimmer)
        {
            if (_potionSystem.HealthPotionQuantity > 0 || _potionSystem.TutorialOn)
            {
                if (_canHandleHealthPotion)
                {

                    // At full health the potion is not used, and only the warning event fires.
                    if (_playerConfig.Stats.Hp < _playerConfig.Stats.BaseHp)
                    {
                        float newHealthPotion = _potionSystem.UsePotion(PlayerPotionSystem.PotionTypes.Health, false);

                        if (newHealthPotion > 0)
                        {
                            // Healing always goes to BaseHp, whatever amount UsePotion returned.
                            _playerConfig.Stats.Hp = _playerConfig.Stats.BaseHp;
                            EventHandleHealthPotion(_potionSystem.HealthPotionCurrentTimmer, _potionSystem.HealthMaxTimmer, _potionSystem.HealthPotionQuantity, true);
                            if (EventHitPointsChanged != null) EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, CombatEnums.AttackType.Strong);

                            EventHealthPotion(); // particle
                            EventActiveHealthPotion(false);
                            _effectsController.SpawnPotionEffect(PlayerPotionSystem.PotionTypes.Health);
                            SoundController.OnPotion();
                            EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, CombatEnums.AttackType.Strong);
                            // Recomputes the damage texture state after healing.
                            StateDamage.ReEvalDamageTexture();
                        }
                    }
                    else
                    {
                        EventFullHealthWarning();
                    }
                }
            }
            else
            {
                // Having no stock or an unfinished cooldown closes the potion menu. A disabled
                // flag does nothing at all.
                EventCancelPotionMenuDown();
            }
        }
        else
        {
            EventCancelPotionMenuDown();
        }
    }

	/// <summary>
	/// A start-used call skips the stock check, so UpdatePotions can apply a potion automatically
	/// at the start. The returned value is used as the attack multiplier.
	/// </summary>
	public void UseAttackPowerPotion(bool startUsed)
	{
        if (_potionSystem.AttackPowerPotionCurrentTimmer >= _potionSystem.AttackPowerMaxTimmer)
        {
            if (_potionSystem.AttackPowerPotionQuantity > 0 || startUsed || _potionSystem.TutorialOn)
            {
                if (_canHandleAttackPowerPotion)
                {
                    float newAttackPowerPotion = _potionSystem.UsePotion(PlayerPotionSystem.PotionTypes.AttackPowerBuff, startUsed);

                    if (newAttackPowerPotion > 0)
                    {
                        // The multiplier is applied to base attack power and not stacked. For
                        // example, base 10 with 1.5 gives 15. CancelAttackPowerPotion restores the
                        // base value.
                        _playerConfig.Stats.AttackPower = _playerConfig.Stats.BaseAttackPower * newAttackPowerPotion;

                        EventHandleAttackPowerPotion(_potionSystem.AttackPowerPotionCurrentTimmer, _potionSystem.AttackPowerMaxTimmer, _potionSystem.AttackPowerPotionQuantity, true);
                        EventAttackPowerPotion(); // particle
                        EventActiveAttackPowerPotion(false);
                        SoundController.OnPotion();
                        _effectsController.SpawnPotionEffect(PlayerPotionSystem.PotionTypes.AttackPowerBuff);
                    }
                }
            }
            else
            {
                EventCancelPotionMenuDown();
            }
        }
        else
        {
            EventCancelPotionMenuDown();
        }
    }

	/// <summary>
	/// Same gate as the attack power potion. On success, the base stamina buffs that Setup took
	/// from the potion system become the active buffs.
	/// </summary>
	public void UseStaminaPotion(bool startUsed)
	{
        if (_potionSystem.StaminaPotionCurrentTimmer >= _potionSystem.StaminaMaxTimmer)
        {
            if (_potionSystem.StaminaPotionQuantity > 0 || startUsed || _potionSystem.TutorialOn)
            {
                if (_canHandleStaminaPotion)
                {
                    float newStaminaPotion = _potionSystem.UsePotion(PlayerPotionSystem.PotionTypes.StaminaBuff, startUsed);

                    if (newStaminaPotion > 0)
                    {
                        // The drain buff divides the stamina cost in ReduceStamina, and the
                        // regeneration buff multiplies the refill in StaminaRegen.
                        _playerConfig.Stats.StaminaDrainBuff = _playerConfig.Stats.BaseStaminaDrainBuff;
                        _playerConfig.Stats.StaminaRegenerationBuff = _playerConfig.Stats.BaseStaminaRegenerationBuff;

                        EventHandleStaminaPotion(_potionSystem.StaminaPotionCurrentTimmer, _potionSystem.StaminaMaxTimmer, _potionSystem.StaminaPotionQuantity, true);
                        EventStaminaPotion(); // particle
                        EventActiveStaminaPotion(false);
                        EventBuffStaminaBar(true);
                        SoundController.OnPotion();
                        _effectsController.SpawnPotionEffect(PlayerPotionSystem.PotionTypes.StaminaBuff);
                    }
                }
            }
            else
            {
                EventCancelPotionMenuDown();
            }
        }
        else
        {
            EventCancelPotionMenuDown();
        }
    }

	/// <summary>
	/// Only returns the health button to its normal look while stock remains. Hit points are not
	/// changed.
	/// </summary>
	public void CancelHealthPotion()
	{
        // return to normal color on potion button if player still has potions
        if (_potionSystem.HealthPotionQuantity > 0)
        {
            EventActiveHealthPotion(true);
        }
	}

	public void CancelAttackPowerPotion()
	{
        // Ends the buff by putting attack power back to base.
        _playerConfig.Stats.AttackPower = _playerConfig.Stats.BaseAttackPower;

        // return to normal color on potion button if player still has potions
        if (_potionSystem.AttackPowerPotionQuantity > 0)
        {
            EventActiveAttackPowerPotion(true);
        }
	}

	public void CancelStaminaPotion()
	{
        // A value of 1 is neutral in both the drain division and the regeneration multiplication.
        _playerConfig.Stats.StaminaDrainBuff = 1f;
        _playerConfig.Stats.StaminaRegenerationBuff = 1f;

        // return to normal color on potion button if player still has potions
        if (_potionSystem.StaminaPotionQuantity > 0)
        {
            EventActiveStaminaPotion(true);
        }
        EventBuffStaminaBar(false);
	}

    /// <summary>
    /// Re-reads the amount of the changed potion type from the profile by item name. Other types
    /// are ignored.
    /// </summary>
    public void UpdateInventory(ItemPotion itemType)
    {
        switch (itemType.Type)
        {
            case PlayerPotionSystem.PotionTypes.Health:
                _potionSystem.HealthPotionQuantity = _playerProfile.GetItemPotion("HealthPotion").Amount;
                break;

            case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
                _potionSystem.AttackPowerPotionQuantity = _playerProfile.GetItemPotion("AttackPotion").Amount;
                break;

            case PlayerPotionSystem.PotionTypes.StaminaBuff:
                _potionSystem.StaminaPotionQuantity = _playerProfile.GetItemPotion("StaminaPotion").Amount;
                break;
        }
    }

    #region violence config updates
    /// <summary>
    /// The violence setting as last seen, so textures are only touched when the setting changes.
    /// </summary>
    private bool _oldViolenceCfg;
    private void UpdateViolenceCfg()
    {
        // Turning violence off clears the damage textures. Turning it on recomputes them. No
        // change does nothing.
        if (!SettingsManager.Instance.ViolenceEnabled)
        {
            if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
                StateAttack.ClearDamageTexture();
                StateDamage.ClearDamageTexture();
            }
        }
        else if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
        {
            _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
            StateAttack.ReEvalDamageTexture();
            StateDamage.ReEvalDamageTexture();
        }
    }
    #endregion

    /// <summary>
    /// Advances the potion timers, fires any pending start-of-fight potions, pushes HUD state every
    /// frame and ends buffs whose timers are done.
    /// </summary>
    private void UpdatePotions()
	{
        _potionSystem.UpdatePotionTimmers();

        // auto one time potion use
        if (_potionSystem.AttackPowerPotionStartUsed)
        {
            // Setting the timer to its max first lets the use call pass its cooldown check. The
            // start flag is then cleared, so the auto-use happens once.
            _potionSystem.AttackPowerPotionCurrentTimmer = _potionSystem.AttackPowerMaxTimmer;
            UseAttackPowerPotion(true);
            _potionSystem.AttackPowerPotionStartUsed = false;
        }
        if (_potionSystem.StaminaPotionStartUsed)
        {
            _potionSystem.StaminaPotionCurrentTimmer = _potionSystem.StaminaMaxTimmer;
            UseStaminaPotion(true);
            _potionSystem.StaminaPotionStartUsed = false;
        }
            
        // handle hud potion
        if (!_potionSystem.TutorialOn)
        {
            // The last argument false marks these as routine updates. The use methods send true.
            EventHandleHealthPotion(_potionSystem.HealthPotionCurrentTimmer, _potionSystem.HealthMaxTimmer, _potionSystem.HealthPotionQuantity, false);
            EventHandleAttackPowerPotion(_potionSystem.AttackPowerPotionCurrentTimmer, _potionSystem.AttackPowerMaxTimmer, _potionSystem.AttackPowerPotionQuantity, false);
            EventHandleStaminaPotion(_potionSystem.StaminaPotionCurrentTimmer, _potionSystem.StaminaMaxTimmer, _potionSystem.StaminaPotionQuantity, false);
        }
        // on tutorial
        else
        {
            // In the tutorial, the HUD is given 100 as the quantity, whatever the actual stock.
            EventHandleHealthPotion(_potionSystem.HealthPotionCurrentTimmer, _potionSystem.HealthMaxTimmer, 100, false);
            EventHandleAttackPowerPotion(_potionSystem.AttackPowerPotionCurrentTimmer, _potionSystem.AttackPowerMaxTimmer, 100, false);
            EventHandleStaminaPotion(_potionSystem.StaminaPotionCurrentTimmer, _potionSystem.StaminaMaxTimmer, 100, false);
        }

        // internal change
        if (_potionSystem.HealthPotionCurrentTimmer >= _potionSystem.HealthMaxTimmer && !_potionSystem.HealthPotionReseted)
        {
            // The reset flag limits the cancel to once for each time the timer reaches its max
            // while the flag is false.
            _potionSystem.HealthPotionReseted = true;
            CancelHealthPotion();
        }

        // internal change
        if (_potionSystem.AttackPowerPotionCurrentTimmer >= _potionSystem.AttackPowerMaxTimmer && !_potionSystem.AttackPowerPotionReseted)
        {
            _potionSystem.AttackPowerPotionReseted = true;
            CancelAttackPowerPotion();
        }

        // internal change
        if (_potionSystem.StaminaPotionCurrentTimmer >= _potionSystem.StaminaMaxTimmer && !_potionSystem.StaminaPotionReseted)
        {
            _potionSystem.StaminaPotionReseted = true;
            CancelStaminaPotion();
        }
	}

	/// <summary>
	/// Drops any queued stage transition as well, so a forced idle is not followed by a deferred
	/// transition.
	/// </summary>
	public void ForceIdle()
	{
        if (_fsm.CurrentState != StateIdle)
        {
            _queueStageTransition = false;
            _fsm.SetState(StateIdle);
            (_fsm.CurrentState as State).ForceIdleAnim();
        }
	}

    #region Action Checkers
	private bool CanStageTransition()
	{
        // Deferred transitions and victory both wait for the idle state, so attacks, blocks and
        // damage reactions are never cut off by them.
        if (_fsm.CurrentState == StateIdle)
        {
            return true;
        }
        return false;
	}

    private bool CanVictory()
    {
        if (_fsm.CurrentState == StateIdle)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Can player start/continue blocking
    /// </summary>
    private bool CanBlock()
    {
        // A depleted player can neither start nor hold a block.
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateBlock)
        {
            return !_staminaDepleted;
        }
        return false;
    }

    /// <summary>
    /// Can player start/continue dodging
    /// </summary>
    private bool CanDodge()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateDodge)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Can player attack
    /// </summary>
    private bool CanAttack()
    {
        // Attacking is allowed from idle or block, and from attack only when the state says it can
        // be overridden. From an overridable dodge this returns false, but it interrupts the
        // dodge, so a later call from idle can succeed.
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateAttack || _fsm.CurrentState == StateBlock)
        {
            // attack while attacking
            if (_fsm.CurrentState == StateAttack)
            {
                return (_fsm.CurrentState as State).CanOverride();
            }
            return true;
        }

        // attack while dodging - cancel dodge attack
        if (_fsm.CurrentState == StateDodge)
        {
            if ((_fsm.CurrentState as State).CanOverride())
            {
                (_fsm.CurrentState as State).InterruptDodge();
            }
        }
        return false;
    }

    /// <summary>
    /// Can player perform any action
    /// </summary>
    private bool IsAble()
    {
        // Every input handler and the damage and stamina paths are gated here. Queued victory,
        // pause and a queued stage transition block actions just like the terminal states.
        if (_fsm.CurrentState == StateDead || _fsm.CurrentState == StateSpecialAttack || _fsm.CurrentState == StateStageTransition || _fsm.CurrentState == StateVictory || _isVictorious || _isPaused || _queueStageTransition)
        {
            return false;
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Stops the potion timers, animation and state machine together.
    /// </summary>
    public void Pause()
    {
        _isPaused = true;
        _potionSystem.SetPausePotions(true);
        AnimationUtil.Pause();
        _fsm.Pause();
    }

    public void Resume()
    {
        // Pause is cleared first so that the block release below passes IsAble. A block held at
        // pause time is released on resume.
        _isPaused = false;
        _potionSystem.SetPausePotions(false);
        // Animation resumes only if CanAnimate is true.
        if (_canAnimate)
        {
            AnimationUtil.Resume();
        }
        if (_fsm.CurrentState == StateBlock)
        {
            HandleBlock(false);
        }
        _fsm.Resume();
    }

	/// <summary>
	/// Reparents the sword or shield by command string. Unknown strings do nothing.
	/// </summary>
	public void ChangeNode(string nodeToChange) 
	{
		switch (nodeToChange)
        {
	        case "ReleaseRightHand":
        		// A null parent moves the object to the scene root.
        		ModelSword.parent = null;
        		break;

	        case "ReleaseLeftHand":
        		ModelShield.parent = null;
                break;

	        case "AttachRightHand":
	        	// Attaching snaps the item to the hand node's origin and resets its rotation.
	        	ModelSword.parent = ModelRightHandNode.transform;
	        	ModelSword.localPosition = Vector3.zero;
	        	ModelSword.localRotation = Quaternion.identity;
                break;
            
	        case "AttachLeftHand":
	        	ModelShield.parent = ModelLeftHandNode.transform;
                ModelShield.localPosition = Vector3.zero;
                ModelShield.localRotation = Quaternion.identity;
                break;
        }
	}

	#region classes
	/// <summary>
	/// Base for every registered state. The controller casts CurrentState to this type, so a state
	/// not derived from it would give null at those calls. Each hook defaults to a no-op or a fixed
	/// answer: block and dodge inactive, attacks not overridable, queueing allowed.
	/// </summary>
	public class State : Fsm<PlayerController>.StateBase
	{
        public override void Init(PlayerController owner, Fsm<PlayerController> fsm)
        {
            base.Init(owner, fsm);
        }
        // Special Attack
        public virtual void SpecialAttackLevel(int specialLevel) { }
        // Stage Transition
        public virtual void SetStageIndex(int stageIndex) { }
        // Block
        public virtual bool IsBlockActive() { return false; }
        /// <summary>
        /// Called with true on a press and false on a release while StateBlock is current.
        /// </summary>
        public virtual void Block(bool pressed) { }
        // Dodge
        public virtual bool IsDodgeActive(CombatEnums.Direction attackDirection) { return false; }
        /// <summary>
        /// Gets every allowed dodge press and release while StateDodge is current.
        /// </summary>
        public virtual void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed) { }
        /// <summary>
        /// Called by CanAttack when an attack gesture arrives during an overridable dodge.
        /// </summary>
        public virtual void InterruptDodge() { }
        // Attack
        public virtual bool CanOverride() { return false; }
        /// <summary>
        /// States that do not override this allow HandleGesture to queue an attack.
        /// </summary>
        public virtual bool CanQueueAttack() { return true; }
        /// <summary>
        /// Passed by ref so the state can change the gesture data it was handed.
        /// </summary>
        public virtual void Attack(ref Gesture.GestureData data) { }
        // Parry
        public virtual void StartParry() { }
        // Damage
        public virtual void Attacked() { }
        /// <summary>
        /// Called for a successful block and after a landed hit. The state tells the two apart by
        /// which state is current.
        /// </summary>
        public virtual void Damage(EnemyAttack enemyAttack) { }
        // Forced Idle
        public virtual void ForceIdleAnim() { }
    }
    #endregion
}
