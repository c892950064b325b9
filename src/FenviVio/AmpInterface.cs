/*
 * Abstract base for an amplifier link that runs as a state machine over eCommState and declares
 * the set and get command calls each concrete link implements. Subclasses pass each received
 * message to RxMessageCallback, which raises a private event carrying the handler given to the
 * constructor. It also holds single-bit status masks and the '=' and '!' frame characters for
 * subclasses to use.
 */
using System.Windows.Forms;

using RWey.Utilities.StateMachine;
using MixerControls;

namespace FenviVio
{
  public enum eCommState { Idle, Connect, WaitForStx, WaitForEtx, Close }

  /// <summary>
  /// Loop test codes as the amplifier reports them in its "looptest" reply.
  /// </summary>
  internal enum eLoopTestResult { NO_AMP_CONNECTED = -1, RESET = 0, IN_PROGRESS = 1, PASS = 2, OPEN = 3 }

  public abstract class AmpInterface : StateMachine<eCommState>
  {
    #region Class Definitions
      internal delegate void dRxMessage( string message );
    #endregion

    #region Variables and Classes
      /// <summary>
      /// Each status constant is one bit, so a status word is tested with bitwise AND; for example
      /// 0x21000000 has statusAmp1Ready and statusAmp1Enabled set and every amplifier 2 bit clear.
      /// </summary>
      internal const int statusAmp2Ready    = 0x00100;  // Amplifier 2 ready to go
      internal const int statusAmp2Clipping = 0x00200;  // Amplifier 2 clipping
      internal const int statusAmp2Temp125  = 0x00400;  // Amplifier 2 Temperature 125 degrees
      internal const int statusAmp2Temp100  = 0x00800;  // Amplifier 2 Temperature 100 degrees
      internal const int statusAmp2Shutdown = 0x01000;  // Amplifier 2 Shutdown
      internal const int statusAmp2Enabled  = 0x02000;  // Amplifier 2 enabled
      internal const int statusFanOn        = 0x08000;  // Fan is on

      internal const int statusAmp1Ready    = 0x1000000;  // Amplifier 1 ready to go
      internal const int statusAmp1Clipping = 0x2000000;  // Amplifier 1 clipping
      internal const int statusAmp1Temp125  = 0x4000000;  // Amplifier 1 Temperature 125 degrees
      internal const int statusAmp1Temp100  = 0x8000000;  // Amplifier 1 Temperature 100 degrees
      internal const int statusAmp1Shutdown = 0x10000000; // Amplifier 1 Shutdown
      internal const int statusAmp1Enabled  = 0x20000000; // Amplifier 1 enabled

      /// <summary>
      /// Starting with an empty delegate lets RxMessageCallback raise the event with no handler
      /// subscribed and without a null check.
      /// </summary>
      private event dRxMessage RxMessage  = delegate{};

      protected const char COMM_STX_CHAR = '=';
      protected const char COMM_ETX_CHAR = '!';
    #endregion

    #region Public Properties
      internal abstract bool IsOpen { get; }
    #endregion

    #region Class Methods
      internal AmpInterface( MainForm parent, dRxMessage rxMessageHandler )
      {
        this.parent = parent;
        // A null handler is simply not subscribed; messages then reach only the empty delegate.
        if( rxMessageHandler != null ) this.RxMessage += rxMessageHandler;
      }

      /// <summary>
      /// Subclasses raise the event through this method because the event itself is private to this
      /// class.
      /// </summary>
      protected void RxMessageCallback( string message ) { RxMessage( message ); }
    #endregion

    #region Interface Methods
      internal         abstract void SetCommand( string channels, string item, int    value );
      internal         abstract void SetCommand( string channels, string item, string value );
      internal         abstract void GetCommand( string channels, string item );
      internal virtual        int MaximumConnectionDelay() { return 3000; }
    #endregion
    #region Forms and Controls
      protected MainForm            parent;
    #endregion
  }
}
