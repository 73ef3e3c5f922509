/// <summary>
/// A state machine over an owner. Every state is given the owner and the machine before the first
/// is entered; SetState leaves the current state and enters the next at once.
/// </summary>
public class Fsm<T> {

    public class StateBase {

        private T _owner;
        private Fsm<T> _fsm;

        protected T Owner {
            get { return _owner; }
        }

        protected Fsm<T> Machine {
            get { return _fsm; }
        }

        public virtual void Init(T owner, Fsm<T> fsm) {
            _owner = owner;
            _fsm = fsm;
        }

        public virtual void Enter() {
        }

        public virtual void Exit() {
        }

        public virtual void Update() {
        }
    }

    private StateBase _currentState;
    private bool _paused;

    public Fsm(T owner, StateBase[] states, StateBase initialState) {
        foreach (StateBase state in states) {
            state.Init(owner, this);
        }
        _currentState = initialState;
        _currentState.Enter();
    }

    public StateBase CurrentState {
        get { return _currentState; }
    }

    public void SetState(StateBase state) {
        _currentState.Exit();
        _currentState = state;
        _currentState.Enter();
    }

    public void Update() {
        if (!_paused) {
            _currentState.Update();
        }
    }

    public void Pause() {
        _paused = true;
    }

    public void Resume() {
        _paused = false;
    }
}
