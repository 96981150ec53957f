/*
 * Runs one peer-to-peer file-transfer connection opened from a hub connection, speaking either ADC
 * (newline-ended, UTF-8) or NMDC (pipe-ended, system default encoding). Connect opens the TCP
 * socket and sends the first handshake; OnConnect then arms SetupRecieveCallback, and each
 * OnRecievedData re-arms it after passing complete commands to Parse. Parse gives each command to
 * the plugins first and sends the rest to ParseADC or ParseNMDC, which hands NMDC commands to the
 * handlers in filetransferprotocol_NMDC_Recieve. The valid flag is shared by every step: once any
 * step clears it, the other methods return early.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;
using QUARATRO.GUI;
using QUARATRO.HubConnection;
using QUARATRO.Settings;
using QUARATRO.Plugin;

namespace QUARATRO.FileTransfers
{
	public class Transfer
	{
		public enum SendTypes
		{
			NMDC_Send,
			NMDC_Sending
		}

		private Socket socket;

		/// <summary>
		/// Receive buffer reused by every BeginReceive; its bytes are decoded before the next
		/// receive is armed.
		/// </summary>
		private byte[] buffer = new byte[1024];
		/// <summary>
		/// Holds received text that does not yet end with a command delimiter, so a command split
		/// across reads is joined before parsing.
		/// </summary>
		private StringBuilder messagesToRecieve = new StringBuilder();

		private int randomnum;
		private int otherrandomnum;

		/// <summary>
		/// Our own identity in the handshake: the hub's SID when it has one, otherwise our nick.
		/// </summary>
		private string myid = "";

		private string address = "";
		private int port;

		private bool download;

		private User usr;

		private Connection con;
		private GUI_Hub hub;

		private bool adc;

		/// <summary>
		/// Starts empty rather than null, so readers can iterate it before the peer sends any
		/// $Supports.
		/// </summary>
		private string[] supports = new string[0];

		public File file;

		/// <summary>
		/// The lock sent to the peer, whose $Key must answer it.
		/// </summary>
		public const string LOCK = "EXTENDEDPROTOCOLABCABCABCABCABCABC";

		public int RandomNum
		{
			get
			{
				return randomnum;
			}
			set
			{
				this.randomnum = value;
			}
		}

		public int OthersRandomNum
		{
			get
			{
				return otherrandomnum;
			}
			set
			{
				this.otherrandomnum = value;
			}
		}

		public bool Connected
		{
			get
			{
				return this.socket.Connected;
			}
		}

		public bool Download
		{
			get
			{
				return download;
			}
		}

		public bool ADC
		{
			get
			{
				return this.adc;
			}
		}

		public string Address
		{
			get
			{
				return this.address;
			}
		}

		public int Port
		{
			get
			{
				return this.port;
			}
		}

		bool valid = true;

		public bool Valid
		{
			get
			{
				return this.valid;
			}
			set
			{
				this.valid = value;
			}
		}

		public GUI_Hub Hub
		{
			get
			{
				return hub;
			}
		}

		public User User
		{
			get
			{
				return usr;
			}
			set
			{
				usr = value;
			}
		}

		public string[] Supports
		{
			get
			{
				return this.supports;
			}
			set
			{
				this.supports = value;
			}
		}

		/// <summary>
		/// Takes the peer address and the port as text. A port that int.Parse rejects clears valid,
		/// which makes Connect and every later step return at once.
		/// </summary>
		public Transfer(Connection con, string address, string port)
		{
			this.con = con;
			hub = con.hubgui;

			adc = con.ADC;

			if (con.SID.Length != 0) 
			{
				myid = con.SID;
			}
			else 
			{
				myid = con.YourNick;
			}

			this.address = address;

			try 
			{
				this.port = int.Parse(port);
			}
			catch(Exception)
			{
				this.valid = false;
			}
		}

		/// <summary>
		/// Waits synchronously for the connection even though BeginConnect is asynchronous. The
		/// loop polls Connected up to 100 times at 100 ms, about ten seconds, and then gives up,
		/// closes the socket and reports to the hub window.
		/// </summary>
		public void Connect() 
		{
			if (!valid)
			{
				return;
			}

			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

			IPHostEntry IPHost;
			try
			{
				// A host name resolves through DNS here; a failed lookup falls through to parsing
				// the address as a literal IP.
				IPHost = Dns.GetHostEntry(this.address);
			}
			catch(Exception)
			{
				try 
				{
					// A literal needs no lookup; one without a reverse DNS name makes it fail.
					IPHost = new IPHostEntry();
					IPHost.AddressList = new IPAddress[] { IPAddress.Parse(this.address) };
				}
				catch(Exception)
				{
					this.valid = false;
					return;
				}
			}

			try 
			{
				// Only the first resolved IPv4 address is tried; the socket is IPv4 only.
				IPEndPoint EP = new IPEndPoint(Array.Find(IPHost.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), this.port);

				socket.Blocking = false;
                                
				AsyncCallback ConnectCallBack = new AsyncCallback(OnConnect);
				socket.BeginConnect(EP, ConnectCallBack, socket);

				int checks = 0;
				while (!socket.Connected) 
				{
					if (checks >= 100)
					{
						break;
					}

					checks++;
					System.Threading.Thread.Sleep(100);
				}

				if (!socket.Connected) 
				{
					Valid = false;
					socket.Close();
                    hub.EnterInMain("*** No connection could be established to user: " + this.Address + ":" + this.Port);
					return;
				}

				// On success ADC opens with a bare newline, while NMDC sends $MyNick followed by
				// $Lock carrying LOCK and a Pk tag built from the client's version string.
				if (ADC) 
				{
					Send("\n");
				}
				else 
				{
					Send("$MyNick "+myid+"|$Lock "+LOCK+" Pk=QUARATRO"+Settings.Setting.VERSIONSTRING+"ABCABCABC|");
				}
			}
			catch(Exception) 
			{
				valid = false;
			}
		}

		/// <summary>
		/// Shutdown is only tried on a connected socket, and its socket errors are ignored.
		/// </summary>
		public void Disconnect() 
		{
			if (socket != null && socket.Connected) 
			{
				try 
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch(SocketException)
				{
				}
				catch(ObjectDisposedException)
				{
				}
			}
			// Closed also when the peer already dropped it or its Shutdown failed.
			if (socket != null)
				socket.Close();

			// Removes this transfer from the manager's list even when there was no socket to
			// close.
			TransferManager.RemoveConnection(this);
		}

		/// <summary>
		/// Completion callback for BeginConnect; its state object is the socket passed there.
		/// Receiving starts only if the socket reports connected.
		/// </summary>
		public void OnConnect(IAsyncResult ar) 
		{
			if (!valid)
			{
				return;
			}

			Socket SenderSock = (Socket)ar.AsyncState;

			try 
			{
				if (SenderSock.Connected) 
				{
					this.SetupRecieveCallback(SenderSock);
				}
				else
				{
					this.valid = false;
				}
			}
			catch(Exception)
			{
				this.valid = false;
			}
		}

		/// <summary>
		/// Arms one asynchronous read into buffer; OnRecievedData arms the next, so reads never
		/// overlap. A disposed socket is ignored silently, but other errors clear valid and write
		/// the exception to the hub window.
		/// </summary>
		public void SetupRecieveCallback(Socket sock) 
		{
			if (!valid)
			{
				return;
			}

			try 
			{
				AsyncCallback recieveCallback = new AsyncCallback(OnRecievedData);
				sock.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, recieveCallback, sock);
			}
			catch(ObjectDisposedException)
			{
			}
			catch(Exception exception)
			{
				this.valid = false;

				hub.EnterInMain("*** " + exception.Message);
				hub.EnterInMain("*** " + exception.Source);
				hub.EnterInMain("*** " + exception.StackTrace);
			}
		}

		/// <summary>
		/// A read of zero bytes means the peer closed the connection, which leads to Disconnect.
		/// Otherwise the text is appended, and everything up to and including the last delimiter is
		/// parsed. For example, with "$Lock x|$Ke" buffered, the last '|' is at index 6, so "$Lock
		/// x|" goes to Parse and the partial "$Ke" waits for more data.
		/// </summary>
		public void OnRecievedData(IAsyncResult ar) 
		{
			if (!valid)
			{
				return;
			}

			Socket current = (Socket)ar.AsyncState;

			try 
			{
				int bytesRead = current.EndReceive(ar);

				if (bytesRead > 0) 
				{
					if (ADC) 
					{
						messagesToRecieve.Append(Encoding.UTF8.GetString(buffer, 0, bytesRead));
					}
					else 
					{
						messagesToRecieve.Append(Encoding.Default.GetString(buffer, 0, bytesRead));
					}

					int command_end = 0;

					if (ADC) 
					{
						command_end = messagesToRecieve.ToString().LastIndexOf('\n');
					}
					else 
					{
						command_end = messagesToRecieve.ToString().LastIndexOf('|');
					}

					if (command_end != -1) 
					{
						command_end ++;

						String data = messagesToRecieve.ToString().Substring(0,command_end);
						messagesToRecieve.Remove(0,command_end - 1);

						Parse(data);
					}
					
					// Reading continues only after Parse returns, so commands from one connection
					// are handled one batch at a time.
					SetupRecieveCallback(current);
				}
				else 
				{
					Console.WriteLine("Client {0}, disconnected", current.RemoteEndPoint);
					Disconnect();
				}
			}
			catch(ObjectDisposedException)
			{
			}
			catch(Exception exception)
			{
				this.valid = false;

				hub.EnterInMain("*** " + exception.Message);
			}
		}

		public void GetFile()
		{
		}

		/// <summary>
		/// Sends file's bytes from StartPoint onward in chunks of up to 8192 bytes. EndPoint, when
		/// set, is the number of bytes to send, and it is used only if StartPoint plus EndPoint
		/// stays inside the file. For example, with a 1000-byte file, StartPoint 100 and EndPoint
		/// 50, reading starts at 100 and stops once 50 bytes have gone. With EndPoint 0 the loop
		/// runs to the end of the file.
		/// </summary>
		public void SendFile(SendTypes type)
		{
			if (type.Equals(SendTypes.NMDC_Send) || type.Equals(SendTypes.NMDC_Sending))
			{
				if (file != null)
				{
					FileStream r = new FileStream(file.LocalPath, FileMode.Open, FileAccess.Read);

					Console.WriteLine(":: FileLength: "+r.Length);

					Console.WriteLine("::::::::::::::Calculating Start and End Point::::::::::::::");
					// A start point at or past the file length leaves the position at 0.
					if (file.StartPoint < r.Length)
					{
						r.Position = this.file.StartPoint;
					}

					long endpoint = r.Length;
					if (this.file.EndPoint > 0 && ( (this.file.EndPoint + r.Position) < r.Length))
					{
						endpoint = this.file.EndPoint;
					}

					Console.WriteLine(":: Position: "+r.Position);
					Console.WriteLine(":: EndPoint: "+endpoint);

					Console.WriteLine("::::::::::::::Calculating Buffer::::::::::::::");
					int buffersize = 8192;
					byte[] buffer;
					long readb = 0;
					while ((endpoint - readb) > 0 && r.Position < r.Length)
					{
						if (!this.Connected)
						{
							break;
						}

						// Shrinks the last chunk to what remains. With 10000 bytes to send, the
						// chunks are 8192 and then 1808.
						if ((endpoint - readb) < buffersize)
						{
							buffersize = (int)(endpoint - readb);
						}

						buffer = new byte[buffersize];
						Console.WriteLine(":: Buffer: "+buffer.Length);

						Console.WriteLine(":: Position: "+r.Position);

						Console.WriteLine("::::::::::::::Read File::::::::::::::");
						// The file's bytes go out as they are, not decoded as text, and only as many
						// as were read.
						int read = r.Read(buffer, 0, buffer.Length);
						readb += read;

						Console.WriteLine(":: EndPoint: "+r.Length);
						Console.WriteLine(":: Position: "+r.Position);
						Console.WriteLine(":: Bytes Read: "+readb);
						Console.WriteLine(":: Buffer Size: "+buffer.Length);

						Console.WriteLine(":: Data Size: "+read);

						// A peer that dropped ends the range; the next receive then sees it gone.
						try
						{
							socket.Send(buffer, read, SocketFlags.None);
						}
						catch (SocketException)
						{
							break;
						}

						// The sending loop runs on the calling thread, so the window's message
						// queue is pumped after each chunk.
						System.Windows.Forms.Application.DoEvents();
					}

					r.Close();

					Console.WriteLine("::::::::::::::DONE::::::::::::::");
				}
			}
		}

		/// <summary>
		/// Passes the nick as the id as well.
		/// </summary>
		public void AddPM(string username, string message) 
		{
			con.AddPM(username,username,message);
		}

		public void AddPM(string username, string id, string message) 
		{
			this.con.AddPM(username,id,message);
		}

        /// <summary>
        /// Encodes with the connection's protocol encoding and sends synchronously. Null messages,
        /// and messages a plugin claims by returning true, are never sent.
        /// </summary>
        public void Send(string message)
        {
            if (!this.Valid)
            {
                return;
            }

            try
            {
                if (message == null)
                {
                    return;
                }

                if (Plugins.runOutgoingProtocolforUserAll(message, this))
                {
                    return;
                }

                byte[] byData;
                if (ADC)
                {
                    byData = Encoding.UTF8.GetBytes(message.ToCharArray());
                }
                else
                {
                    byData = Encoding.Default.GetBytes(message.ToCharArray());
                }

                socket.Send(byData, byData.Length, SocketFlags.None);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException socketException)
            {
                switch (socketException.ErrorCode)
                {
                    // A connection aborted on this host ends the transfer and removes it from the
                    // manager.
                    case (int)SocketError.ConnectionAborted:
                        if (this.User != null)
                            hub.EnterInMain("Connection was disconnected by: " + this.User.UserName);
                        else
                            hub.EnterInMain("Connection was disconnected by: " + this.Address + ":" + this.Port);

                        this.Valid = false;
                        Disconnect();

		                break;

                    // A socket that is not connected is ignored without any message.
                    case (int)SocketError.NotConnected:

                        break;

                    default:

                        hub.EnterInMain("<" + myid + "> " + socketException.ErrorCode);
                        hub.EnterInMain("<" + myid + "> " + socketException.Message);
                        hub.EnterInMain("<" + myid + "> " + socketException.StackTrace);

			            break;
                }
            }
        }

		private void ParseADC(string command)
		{
			if (!valid)
			{
				return;
			}
		}

		/// <summary>
		/// Only commands that start with '$' are recognised. The name up to the first space is
		/// lowercased; args is the text from that space split on spaces, so args[0] is empty. For
		/// example, "$Key abc" gives sub "$key" and args ["", "abc"]. A command with no space is
		/// kept only when it is shorter than 10 characters.
		/// </summary>
		private void ParseNMDC(string command)
		{
			if (!valid)
			{
				return;
			}

			if (command.Length < 3)
			{
				return;
			}

			switch (command[0].ToString())
			{
				case "$":
					string sub = "";
					string[] args = new string[0];

					if (command.IndexOf(' ') != -1)
					{
						sub = command.Substring(0, command.IndexOf(' ')).ToLower();
						args = command.Substring(command.IndexOf(' ')).Split(' ');
					}
					else 
					{
						if (command.Length < 10)
						{
							sub = command.ToLower();
						}
						else
						{
							return;
						}
					}

					if (sub.Equals(""))
					{
						sub = command;
					}
					
					switch (sub)
					{
						case "$mynick":

							filetransferprotocol_NMDC_Recieve.MyNick(this, args);

							break;

						case "$lock":

							// $Lock receives the whole command rather than the split args.
							filetransferprotocol_NMDC_Recieve.Lock(this, command);

							break;

						case "$supports":

							filetransferprotocol_NMDC_Recieve.Supports(this, args);

							break;

						case "$send":

							filetransferprotocol_NMDC_Recieve.Send(this, args);

							break;

						case "$key":

							filetransferprotocol_NMDC_Recieve.Key(this, args);

							break;

						case "$direction":

							filetransferprotocol_NMDC_Recieve.Direction(this, args);

							break;

						case "$get":

							filetransferprotocol_NMDC_Recieve.Get(this, args);

							break;

						case "$ugetblock":

							filetransferprotocol_NMDC_Recieve.UGetBlock(this, args);

							break;

						default:

							hub.EnterInMain("*** User: Unrecognized command, " + command);

							break;
					}

					break;

				default:

					hub.EnterInMain("*** User: Unrecognized command, " + command);

					break;
			}
		}

		/// <summary>
		/// Splits a batch on the protocol delimiter and skips the empty piece left after the
		/// trailing delimiter. Each command is offered to the plugins before the built-in parser.
		/// </summary>
		private void Parse(String message)
		{
			if (!valid)
			{
				return;
			}

			string[] cmds;

			if (ADC)
			{
				cmds = message.Split('\n');
			}
			else
			{
				cmds = message.Split('|');
			}

			for (int i = 0; i < cmds.Length; i++)
			{
				string command = cmds[i];

				if (command.Equals(""))
				{
					continue;
				}

				if (Plugins.runIngoingProtocolforUserAll(command,this))
				{
					continue;
				}

				if (ADC)
				{
					ParseADC(command);
				}
				else
				{
					ParseNMDC(command);
				}
			}
		}

		public override string ToString() 
		{
			return (this.address+":"+this.port);
		}
	}
}
