/// <summary>
/// Finite state machine of an owner (the player, the enemy, the tutorial).
/// States are registered once; a change made with SetState happens at once,
/// one made with SetNextState happens at the start of the next Update.
/// </summary>
public class Fsm<T>
{
    public class StateBase
    {
        protected T _owner;
        protected Fsm<T> _fsm;

        public virtual void Init(T owner, Fsm<T> fsm)
        {
            _owner = owner;
            _fsm = fsm;
        }

        public virtual void OnEnterState()
        { }

        public virtual void OnExitState()
        { }

        public virtual void Update()
        { }
    }

    private StateBase _currentState;
    private StateBase _previousState;
    private StateBase _nextState;
    private bool _paused;

    public StateBase CurrentState
    {
        get { return _currentState; }
    }

    public StateBase PreviousState
    {
        get { return _previousState; }
    }

    public Fsm(T owner, StateBase[] states, StateBase initialState)
    {
        bool initialRegistered = false;
        for (int i = 0; i < states.Length; i++)
        {
            if (states[i] == null)
            {
                continue;
            }
            states[i].Init(owner, this);
            if (states[i] == initialState)
            {
                initialRegistered = true;
            }
        }

        if (initialState != null && !initialRegistered)
        {
            initialState.Init(owner, this);
        }

        SetState(initialState);
    }

    /// <summary>
    /// Leaves the current state and enters the given one now. A change asked
    /// for earlier with SetNextState is dropped: this one is newer.
    /// </summary>
    public void SetState(StateBase state)
    {
        _nextState = null;

        if (_currentState != null)
        {
            _currentState.OnExitState();
        }

        _previousState = _currentState;
        _currentState = state;

        if (_currentState != null)
        {
            _currentState.OnEnterState();
        }
    }

    /// <summary>
    /// The change happens at the start of the next Update, before that state's Update.
    /// </summary>
    public void SetNextState(StateBase state)
    {
        _nextState = state;
    }

    public void Update()
    {
        if (_paused)
        {
            return;
        }

        if (_nextState != null)
        {
            SetState(_nextState);
        }

        if (_currentState != null)
        {
            _currentState.Update();
        }
    }

    public void Pause()
    {
        _paused = true;
    }

    public void Resume()
    {
        _paused = false;
    }
}
