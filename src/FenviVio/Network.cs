/*
 * Sends set and get commands to an amplifier over TCP, each framed between COMM_STX_CHAR and
 * COMM_ETX_CHAR, and reads framed replies in the StateProcessor state machine that the
 * AmpInterface base drives through Run, Resume and Suspend. Assigning EndPoint moves the machine
 * to Connect, which replaces the client and connects. WaitForStx and WaitForEtx then read one byte
 * per step and pass each frame's text to RxMessageCallback. The send methods write to whatever
 * client is current in the shared tcpClient field, and both they and the Connect step may replace
 * it.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FenviVio
{
	public class Network : AmpInterface
	{
		private const int NETWORK_SEND_TIMEOUT = 250;

		internal	TcpClient tcpClient = new TcpClient();
		private		IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("0.0.0.0"), 0);
		private		string rxQueue;

		internal IPEndPoint EndPoint
		{
			get { return endPoint; }
			// Null resets to that marker and still runs Connect, which closes any open client and
			// goes Idle. An endpoint with the same address and port is ignored, so reassigning the
			// current one does not reconnect.
			set
			{
				if (value == null)
				{
					endPoint = new IPEndPoint(IPAddress.Parse("0.0.0.0"), 0);
					State = eCommState.Connect;
					Resume();
				}
				else if (endPoint.Address.ToString() != value.Address.ToString() || endPoint.Port != value.Port)
				{
					endPoint = value;
					State = eCommState.Connect;
					Resume();
				}
			}
		}

		internal override Boolean IsOpen
		{
			get { return tcpClient.Connected; }
		}

		internal Network(MainForm parent, dRxMessage rxMessageHandler) : base(parent, rxMessageHandler)
		{
			tcpClient.SendTimeout = NETWORK_SEND_TIMEOUT;
			AbortState = eCommState.Close;
			// Starting in Idle suspends the machine until an endpoint is assigned.
			Run(eCommState.Idle);
		}

		internal override void SetCommand(string channels, string item, int value)
		{
			SetCommand(channels, item, value.ToString());
		}

		/// <summary>
		/// Builds STX, 's', the channels, then '@' only if channels is non-empty, then item:value
		/// and ETX. For channels "1", item "gain" and value "5" that is STX s1@gain:5 ETX. Nothing
		/// is sent while disconnected, but the frame text still goes to the status bar.
		/// </summary>
		internal override void SetCommand(string channels, string item, string value)
		{
			string data = COMM_STX_CHAR + "s" + channels;

			if (channels != "") { data += '@'; }

			data += item + ':' + value + COMM_ETX_CHAR;

			try
			{
				if (tcpClient.Connected == true)
				{
					if (tcpClient.SendBufferSize < data.Length) tcpClient.SendBufferSize = data.Length;
					byte[] txBuffer = System.Text.Encoding.ASCII.GetBytes(data);
					tcpClient.GetStream().Write(txBuffer, 0, txBuffer.Length);
				}
			}
			catch (Exception e)
			{
				if (e is SocketException)
				{
					SocketException se = (SocketException)e;
					parent.SetStatusLabel("stsTxMessage", string.Format("Network Error: {0}", se.ErrorCode), Color.FromArgb(255, 0, 0));
				}
				else
				{
					Console.WriteLine("TCP Client Error - {0} : {1}", e.GetType().ToString(), e.Message);
					// Non-socket errors close and discard the client and are rethrown to the caller.
					// Socket errors are only reported in the status bar.
					tcpClient.Close();
					tcpClient = new TcpClient();
					throw e;
				}
			}
			parent.stsTxMessage.Text = data;
		}

		/// <summary>
		/// Uses the same framing and error handling as SetCommand, with 'g' and no value: channels
		/// "" and item "x" give STX gx ETX.
		/// </summary>
		internal override void GetCommand(string channels, string item)
		{
			string data = COMM_STX_CHAR + "g" + channels;

			if (channels != "")	{ data += '@'; }

			data += item + COMM_ETX_CHAR;

			try
			{
				if (tcpClient.Connected == true)
				{
					if (tcpClient.SendBufferSize < data.Length) tcpClient.SendBufferSize = data.Length;
					byte[] txBuffer = Encoding.ASCII.GetBytes(data);
					tcpClient.GetStream().Write(txBuffer, 0, txBuffer.Length);
				}
			}
			catch (Exception e)
			{
				if (e is SocketException)
				{
					SocketException se = (SocketException)e;
					parent.SetStatusLabel("stsTxMessage", string.Format("Network Error: {0}", se.ErrorCode), Color.FromArgb(255, 0, 0));
				}
				else
				{
					Console.WriteLine("TCP Client Error - {0} : {1}", e.GetType().ToString(), e.Message);
					tcpClient.Close();
					tcpClient = new TcpClient();
					throw e;
				}
			}
			parent.stsTxMessage.Text = data;
		}

		/// <summary>
		/// Each call performs one step of the current state, and the receive states consume at most
		/// one byte per call.
		/// </summary>
		protected override void StateProcessor()
		{
			switch (State)
			{
				case eCommState.Idle:
					{
						this.Suspend(this);
					}
					break;

				case eCommState.Connect:
					{
						// A still-open client is closed, with a 500 ms pause, before reconnecting.
						if (tcpClient.Connected == true)
						{
							Close();
							Thread.Sleep(500);
						}
						// A client that was closed or dropped cannot connect again, so each connect
						// starts from a new one.
						tcpClient.Close();
						tcpClient = new TcpClient();

						if (endPoint.Address == null || endPoint.Address.ToString() == "0.0.0.0")
						{
							State = eCommState.Idle;
							parent.SetStatusLabel("stsCommStatus", endPoint.Address.ToString() + ":" + endPoint.Port.ToString() + "  Closed", Color.Gainsboro);
							break;
						}

						// Connect failures are only logged. Because a failed attempt resets the
						// endpoint to the marker, assigning the same address again counts as a
						// change and retries.
						try
						{
							tcpClient.Connect(endPoint);
							// The new client made at the start of this step lacks the
							// constructor's send timeout, so it is set again, and NoDelay sends
							// small frames without batching.
							tcpClient.SendTimeout = NETWORK_SEND_TIMEOUT;
							tcpClient.NoDelay = true;
						}
						catch (Exception e)
						{
							Console.WriteLine("TCP Client Connect Error - {0} : {1}", e.GetType().ToString(), e.Message);
						}
						finally
						{
							parent.SetStatusLabel("stsCommStatus", endPoint.Address.ToString() + ":" + endPoint.Port.ToString() + "  " + (tcpClient.Connected ? "Open" : "Error"), tcpClient.Connected ? parent.LIGHT_GREEN : parent.LIGHT_RED);
							if (tcpClient.Connected == false) endPoint = new IPEndPoint(IPAddress.Parse("0.0.0.0"), 0);	// don't allow recurring errors
						}
						State = eCommState.WaitForStx;
					}
					break;

				case eCommState.WaitForStx:
					try
					{
						if (tcpClient.Available > 0)
						{
							char c = (char)tcpClient.GetStream().ReadByte();
							if (c == COMM_STX_CHAR) { State = eCommState.WaitForEtx; }
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("TCP Client Error - {0} : {1}", e.GetType().ToString(), e.Message);
					}
					break;

				case eCommState.WaitForEtx:
					// On entering, the frame buffer is cleared and a 100 ms limit starts. If ETX
					// has not arrived when it expires, the partial frame is abandoned and the next
					// frame must begin with a new STX. STX, "abc", ETX yields the callback text
					// "abc".
					if (EnteringState == true)
					{
						Timeout = 100;	// receive packet timeout in msec
						rxQueue = "";
					}

					try
					{
						if (tcpClient.Available > 0)
						{
							char c = (char)tcpClient.GetStream().ReadByte();
							if (c == COMM_ETX_CHAR)
							{
								RxMessageCallback(rxQueue);
								State = eCommState.WaitForStx;
							}
							else
							{
								rxQueue += c;
							}
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("TCP Client Error - {0} : {1}", e.GetType().ToString(), e.Message);
					}
					if (TimeoutExpired == true)
					{
						State = eCommState.WaitForStx;
					}
					break;

				case eCommState.Close:
					{
						Close();
						State = eCommState.Idle;
					}
					break;
			}
		}

		/// <summary>
		/// Closes the stream and the client only when connected, and any error is logged rather
		/// than thrown.
		/// </summary>
		private void Close()
		{
			try
			{
				if (tcpClient.Connected == true)
				{
					if (tcpClient.GetStream() != null) { tcpClient.GetStream().Close(); }
					tcpClient.Close();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("TCP Client Error - {0} : {1}", e.GetType().ToString(), e.Message);
			}
		}

		internal override Int32 MaximumConnectionDelay()
		{
			return 23000;
		}
	}
}
