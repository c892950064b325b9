/*
 * Runs a serial link. Outgoing set and get requests are framed between COMM_STX_CHAR and
 * COMM_ETX_CHAR and written straight to the port. Incoming bytes are parsed by a state machine in
 * StateProcessor, which the base class calls on each loop of its thread. Changing PortName moves
 * the machine to Connect and resumes the thread. Connect opens the port and hands over to
 * WaitForStx and WaitForEtx, which then alternate and pass each complete payload to
 * RxMessageCallback. Idle suspends the thread until the next port change, and Close shuts and
 * disposes the port.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using RWey.Utilities.Extensions;

namespace FenviVio
    {
    public class CommPort : AmpInterface
        {
        /// <summary>
        /// Assigning a different name restarts the connection: State becomes Connect and the
        /// suspended thread is resumed, so the port is reopened on its next loop. Assigning the
        /// name already held does nothing.
        /// </summary>
        internal string PortName
            {
            get { return portName; }
            set
                {
                if (portName != value)
                    {
                    portName = value;
                    State = eCommState.Connect;
                    Resume();
                    }
                }
            }

        private string portName = "";

        internal override bool IsOpen
            {
            get { return serialPort.IsOpen; }
            }

        internal SerialPort serialPort = new SerialPort();

        /// <summary>
        /// Holds the payload characters of the frame being received, without the STX and ETX
        /// markers. WaitForEtx resets it when it is entered.
        /// </summary>
        private string rxQueue;

        internal CommPort(MainForm parent,
                          dRxMessage  rxMessageHandler,
                          int baud)
            : base(parent, rxMessageHandler)
            {
            serialPort.BaudRate = baud;
            // Each Write gives up after 250 ms, and the command senders report that timeout in the
            // status bar.
            serialPort.WriteTimeout = 250;
            
            // Close is registered as the abort state, so an abort closes and disposes the port.
            // The thread starts in Idle and waits there until PortName is first set.
            AbortState = eCommState.Close;
            Run(eCommState.Idle);
            }

        // ---------------------------------------------------------------------
        internal override void SetCommand(string channels, string item, int value)
            { SetCommand(channels, item, value.ToString()); }

        // ---------------------------------------------------------------------
        internal override void SetCommand(string channels, string item, string value)
            {
            // Frame layout is STX, 's', the channel list, '@' only when channels is non-empty,
            // item, ':', value, ETX. For example, channels "12", item "vol" and value "5" give STX
            // s12@vol:5 ETX, while empty channels give STX svol:5 ETX.
            string cmd = COMM_STX_CHAR + "s" + channels;
            if (channels != "") cmd += "@";
            cmd += item + ":" + value + COMM_ETX_CHAR;

            if (serialPort.IsOpen)
                {
                // Waits in 10 ms steps until the output buffer has room for the whole frame before
                // writing it.
                while (serialPort.WriteBufferSize - serialPort.BytesToWrite < cmd.Length)
                    { Thread.Sleep(10); }
                try { serialPort.Write(cmd); }
                catch(TimeoutException)
                    {
                    // On a timeout the red status is shown and the method returns, so stsTxMessage
                    // is not set to this frame.
                    parent.SetStatusLabel("stsTxMessage",
                                          "Timeout",
                                          Color.FromArgb(255, 0, 0));
                    return;
				    }
                }

            // The frame is echoed to the status bar even when the port is closed and nothing was
            // written.
            parent.stsTxMessage.Text = cmd;
            }

        internal override void GetCommand(string channels, string item)
            {
            // Same framing as SetCommand but with 'g' and no ':value' part. For example, channels
            // "3" and item "gain" give STX g3@gain ETX.
            string cmd = COMM_STX_CHAR + "g" + channels;
            if (channels != "") cmd += "@";
            cmd += item + COMM_ETX_CHAR;

            if (serialPort.IsOpen)
                {
                while (serialPort.WriteBufferSize - serialPort.BytesToWrite < cmd.Length)
                    { Thread.Sleep(10); }
                try { serialPort.Write(cmd); }
                catch (TimeoutException)
                    {
                    parent.SetStatusLabel("stsTxMessage",
                                          "Timeout",
                                          Color.FromArgb(255, 0, 0));
                    return;
                    }
                }

            parent.stsTxMessage.Text = cmd;
            }

        // ---------------------------------------------------------------------
        // StateProcessor - called with each thread loop
        // ---------------------------------------------------------------------
        protected override void StateProcessor()
            {
            int numRead;
            char charRead;

            switch(State)
                {
                case eCommState.Idle:
                    // The thread stays suspended here until the PortName setter resumes it.
                    Suspend(this);
                break;

                case eCommState.Connect:
                    // An already open port is closed and given 500 ms before the new name is
                    // applied and the port is reopened.
                    if (serialPort.IsOpen)
                        {
                        serialPort.Close();
                        Thread.Sleep(500);
                        }

                    // An empty name means disconnect: the port stays closed, and the status shows
                    // the name the SerialPort last held as Closed.
                    if (portName == "")
                        {
                        State = eCommState.Idle;
                        parent.SetStatusLabel("stsCommStatus",
                                              serialPort.PortName + "  Closed",
                                              Color.Gainsboro);
                        break;
                        }

                    serialPort.PortName = portName;
                    serialPort.Handshake = Handshake.None;
                    serialPort.DtrEnable = true;
                    serialPort.RtsEnable = true;
                    try { serialPort.Open(); }
                    catch (Exception e)
                        {
                        // A busy, absent or refused port leaves the link closed and idle; the name is
                        // cleared so that connecting to the same port again tries it again.
                        Console.WriteLine("Comm Port Open Error - {0} : {1}", e.GetType().ToString(), e.Message);
                        parent.SetStatusLabel("stsCommStatus", portName + "  Error", parent.LIGHT_RED);
                        portName = "";
                        State = eCommState.Idle;
                        break;
                        }
                    // Drops bytes received before this point so framing starts clean; done before
                    // the status label, which waits for the UI thread while the replies come in.
                    serialPort.DiscardInBuffer();

                    parent.SetStatusLabel("stsCommStatus",
                                          portName + "  " + (serialPort.IsOpen ? "Open" : "Closed"),
                                          serialPort.IsOpen ? parent.LIGHT_GREEN : parent.LIGHT_RED);

                    State = eCommState.WaitForStx;
                break;

                case eCommState.WaitForStx:
                    // look for STX don't allow STX to appear within payload
                    numRead = serialPort.BytesToRead;
                    if (numRead > 0)
                        {
                        charRead = (char)serialPort.ReadChar();
                        if (charRead == COMM_STX_CHAR)
                            { State = eCommState.WaitForEtx; }
                        }
                break;
                
                case eCommState.WaitForEtx:
                    // The timer and the buffer are reset only on entry, so a frame must finish
                    // within Timeout of its STX.
                    if (EnteringState)
                        {
                        Timeout = 100;
                        rxQueue = "";
                        }

                    numRead = serialPort.BytesToRead;
                    if (numRead > 0)
                        {
                        charRead = (char)serialPort.ReadChar();
                        if(charRead == COMM_ETX_CHAR)
                            {
                            // Hands over the payload without markers, then the machine goes back
                            // to hunting for the next STX.
                            RxMessageCallback(rxQueue);
                            State = eCommState.WaitForStx;
                            }
                        else
                            {
                            rxQueue += charRead;
                            }
                        }

                    // A frame whose ETX does not arrive in time is dropped together with its
                    // partial payload.
                    if (TimeoutExpired)
                        {
                        State = eCommState.WaitForStx;
                        break;
                        }
                break;

                case eCommState.Close:
                    // After closing and disposing the port, the machine returns to Idle.
                    if(serialPort.IsOpen) serialPort.Close();
                    serialPort.Dispose();
                    State = eCommState.Idle;
                break;
                
                default:
                break;
                }
            }
        }
    }
