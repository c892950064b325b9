using System;
using System.Collections.Generic;
using System.Threading;

namespace RWey.Utilities.StateMachine
{
  /// <summary>
  /// Runs StateProcessor over and over on a thread of its own, starting in the state given to Run.
  /// EnteringState is true on the first step after the state changed. A step that leaves the state
  /// as it was many times in a row is followed by a 1 ms sleep, so a polling state does not keep a
  /// core busy. Dispose runs AbortState once and ends the thread.
  /// </summary>
  public abstract class StateMachine<T> : IDisposable
  {
    private const int BUSY_STEPS_BEFORE_SLEEP = 100;

    private Thread thread;
    private readonly AutoResetEvent resumeEvent = new AutoResetEvent(false);
    private volatile bool abort;
    private T state;
    private volatile bool stateChanged;
    private readonly object requestLock = new object();
    private T requestedState;
    private bool stateRequested;
    private bool enteringState;
    private int timeout;
    private int timeoutStart;

    /// <summary>
    /// Set on the machine's own thread, the state changes at once; set from another thread, it is
    /// a request that takes effect before the next step, so the step running now cannot overwrite
    /// it.
    /// </summary>
    protected T State
    {
      get { return state; }
      set
      {
        if (Thread.CurrentThread == thread)
        {
          ChangeState(value);
          return;
        }
        lock (requestLock)
        {
          requestedState = value;
          stateRequested = true;
        }
      }
    }

    private void ChangeState(T value)
    {
      if (!EqualityComparer<T>.Default.Equals(state, value)) stateChanged = true;
      state = value;
    }

    /// <summary>
    /// The state run once when the machine is disposed.
    /// </summary>
    protected T AbortState { get; set; }

    /// <summary>
    /// True during the first step in a state.
    /// </summary>
    protected bool EnteringState { get { return enteringState; } }

    /// <summary>
    /// Milliseconds; setting it starts the count that TimeoutExpired reads.
    /// </summary>
    protected int Timeout
    {
      get { return timeout; }
      set { timeout = value; timeoutStart = Environment.TickCount; }
    }

    protected bool TimeoutExpired { get { return unchecked(Environment.TickCount - timeoutStart) >= timeout; } }

    protected abstract void StateProcessor();

    protected void Run(T initial)
    {
      state = initial;
      stateChanged = true;
      thread = new Thread(Loop);
      thread.IsBackground = true;
      thread.Name = GetType().Name + " state machine";
      thread.Start();
    }

    /// <summary>
    /// Blocks the state thread until Resume is called or the machine is disposed.
    /// </summary>
    protected void Suspend(object owner)
    {
      if (!abort) resumeEvent.WaitOne();
    }

    protected void Resume()
    {
      resumeEvent.Set();
    }

    private void Loop()
    {
      int stepsInState = 0;
      while (!abort)
      {
        lock (requestLock)
        {
          if (stateRequested) ChangeState(requestedState);
          stateRequested = false;
        }
        enteringState = stateChanged;
        stateChanged = false;
        stepsInState = enteringState ? 0 : stepsInState + 1;
        try
        {
          StateProcessor();
        }
        catch (Exception e)
        {
          Console.WriteLine("{0}: {1} - {2}", thread.Name, e.GetType(), e.Message);
          Thread.Sleep(100);
        }
        if (stepsInState > BUSY_STEPS_BEFORE_SLEEP && !stateChanged) Thread.Sleep(1);
      }
      ChangeState(AbortState);
      enteringState = true;
      try { StateProcessor(); }
      catch (Exception e) { Console.WriteLine("{0}: {1} - {2}", thread.Name, e.GetType(), e.Message); }
    }

    public void Dispose()
    {
      if (thread == null || abort) return;
      abort = true;
      resumeEvent.Set();
      if (thread != Thread.CurrentThread) thread.Join(2000);
    }
  }
}
