/*
 * Runs one TCP session with a chat hub that speaks NMDC or ADC, from address lookup through login
 * negotiation to receiving and dispatching commands. Connect starts a non-blocking connect.
 * OnConnect and OnRecievedData move themselves onto the hub window's thread, decode each received
 * chunk and append it to a shared StringBuilder. Only text up to the last complete command
 * terminator goes to Parse, which offers each command to plugins and then to ParseADC or
 * ParseNMDC; those hand it, with this connection, to the protocol helper classes. While the
 * protocol is unknown, the hub's first reply decides it, the choice is saved to the favourite, and
 * the session restarts. Outgoing text, chat and user-list changes go through the event delegates,
 * and ChangeRegMode keeps the global per-mode hub counters in Setting in step with this hub.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using QUARATRO.Containers;
using QUARATRO.GUI;
using QUARATRO.Plugin;
using QUARATRO.Settings;
using System.Windows.Forms;
using System.Text;
using System.Collections;

namespace QUARATRO.HubConnection
{

    /// <summary>
    /// One instance serves one hub window; it owns the socket and the receive buffers, and both
    /// socket callbacks re-enter it on that window's thread before touching any state.
    /// </summary>
    public class Connection
    {
        public string SID = "";
        public string GPA = "";

        /// <summary>
        /// Reused by every BeginReceive, so at most 1024 bytes arrive per callback; each chunk is
        /// decoded and copied into messagesToRecieve before the next receive is posted, so one
        /// buffer is enough.
        /// </summary>
        private byte[] buffer = new byte[1024];

        /// <summary>
        /// -1 is the starting value and the value Disconnect sets, and it places this hub in none
        /// of the Setting counters; 0, 1 and 2 place it in the normal, registered or operator
        /// counter. While it is -1 and the protocol is unknown, the first reply decides the
        /// protocol.
        /// </summary>
        public int hub_regmode = -1;
        public bool support_nogetinfo;
        public bool support_nohello;
        /// <summary>
        /// Set by insertNormalUser; once true, insertOPUser looks a name up in the window's list
        /// instead of always queueing it.
        /// </summary>
        private bool hasrecieved_MyINFO; //used to detect when all nicklists has been handled

        private Socket socket;
        /// <summary>
        /// Holds received text that does not yet end in a terminator ('\n' for ADC, '|' otherwise);
        /// complete commands are cut from its front in OnRecievedData, and Connect empties it for
        /// each new socket.
        /// </summary>
        private StringBuilder messagesToRecieve;

#region Events

        /// <summary>
        /// Each event keeps its own backing delegate. The add and remove accessors are synchronized
        /// on the instance, so subscriptions from several threads do not lose handlers, and raising
        /// goes through the backing field directly.
        /// </summary>
        public delegate void DelegateAddMainMessage(string message);
        private DelegateAddMainMessage delegate_AddMainMessage;
        public event DelegateAddMainMessage event_AddMainMessage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                delegate_AddMainMessage = (DelegateAddMainMessage)Delegate.Combine(delegate_AddMainMessage, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                delegate_AddMainMessage = (DelegateAddMainMessage)Delegate.Remove(delegate_AddMainMessage, value);
            }
        }

        public delegate void DelegateAddPrivateMessage(string username, string id, string message);
        private DelegateAddPrivateMessage delegate_AddPrivateMessage;
        public event DelegateAddPrivateMessage event_AddPrivateMessage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                delegate_AddPrivateMessage = (DelegateAddPrivateMessage)Delegate.Combine(delegate_AddPrivateMessage, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                delegate_AddPrivateMessage = (DelegateAddPrivateMessage)Delegate.Remove(delegate_AddPrivateMessage, value);
            }
        }

        public delegate void DelegateAddUsers(ArrayList array);
        private DelegateAddUsers delegate_AddUsers;
        public event DelegateAddUsers event_AddUsers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                delegate_AddUsers = (DelegateAddUsers)Delegate.Combine(delegate_AddUsers, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                delegate_AddUsers = (DelegateAddUsers)Delegate.Remove(delegate_AddUsers, value);
            }
        }

        public delegate void DelegateAddUser(User user);
        private DelegateAddUser delegate_AddUser;
        public event DelegateAddUser event_AddUser
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                delegate_AddUser = (DelegateAddUser)Delegate.Combine(delegate_AddUser, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                delegate_AddUser = (DelegateAddUser)Delegate.Remove(delegate_AddUser, value);
            }
        }

        public delegate void DelegateRemoveUser(string username);
        private DelegateRemoveUser delegate_RemoveUser;
        public event DelegateRemoveUser event_RemoveUser
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                delegate_RemoveUser = (DelegateRemoveUser)Delegate.Combine(delegate_RemoveUser, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                delegate_RemoveUser = (DelegateRemoveUser)Delegate.Remove(delegate_RemoveUser, value);
            }
        }

        /// <summary>
        /// Raised by Send for every outgoing message before plugins see it, whether or not a plugin
        /// then consumes the message.
        /// </summary>
        public delegate void DelegateSend(string message);
        private DelegateSend delegate_Send;
        public event DelegateSend event_Send
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                delegate_Send = (DelegateSend)Delegate.Combine(delegate_Send, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                delegate_Send = (DelegateSend)Delegate.Remove(delegate_Send, value);
            }
        }
#endregion

        //GUI
        public GUI_Hub hubgui;


        //Hub info
        private string address;
        private int port;
        public string hubname;
        /// <summary>
        /// Names from operator lists whose User did not exist yet; OnAddUser applies and removes a
        /// name when that user arrives, and Disconnect clears the list.
        /// </summary>
        public ArrayList userlist_op;
        private int protocol;
        /// <summary>
        /// The setter stores the value in the favourite and saves it, so a protocol found by
        /// negotiation is kept for later connections; setFavHub assigns the field directly and
        /// saves nothing.
        /// </summary>
        public int Protocol
        {
            set
            {
                setting.Protocol = value;
                setting.Save();
                protocol = value;
            }
            get { return protocol; }
        }
        public bool ADC
        {
            get
            {
                // True only for the ADC code. UNKNOWN and NMDC both read as false, so before
                // negotiation received data is decoded with Encoding.Default and split on '|'.
                return (protocol == (int)Protocol_Code.ADC);
            }
        }
        public int RegMode { get { return hub_regmode; } }
        public string Address { get { return address; } }
        public int Port { get { return port; } }

        /// <summary>
        /// Read by FollowRedirect as "host" or "host:port"; it must be set before that call.
        /// </summary>
        private string followredirectURL;
        public string FollowRedirectURL
        {
            set
            {
                followredirectURL = value;
            }
            get
            {
                return followredirectURL;
            }
        }

        /// <summary>
        /// The favourite this connection was built from; the Protocol setter writes the negotiated
        /// protocol back into it.
        /// </summary>
        private QUARATRO.Containers.HubFavorite setting;

        //Login
        public string user_name;
        public string YourNick { get { return user_name; } }
        public string user_password;
        public string YourPass { get { return user_password; } }
        public string user_description;
        public string YourDesc { get { return user_description; } }
        public string user_connection;

        /// <summary>
        /// Every event's backing delegate starts with an empty handler of this class, so the raise
        /// helpers can call it without a null check. "QUARATRO" remains the nickname only when fav is
        /// null.
        /// </summary>
        public Connection(GUI_Hub f, HubFavorite fav)
        {
            user_name = "QUARATRO";
            delegate_AddMainMessage = new DelegateAddMainMessage(OnEnterInMain);
            delegate_AddPrivateMessage = new DelegateAddPrivateMessage(OnAddPM);
            delegate_AddUsers = new DelegateAddUsers(OnAddUsers);
            delegate_AddUser = new DelegateAddUser(OnAddUser);
            delegate_RemoveUser = new DelegateRemoveUser(OnRemoveUser);
            delegate_Send = new DelegateSend(OnSend);

            user_password = "";

            // Read once here, so later changes to this setting do not reach an existing
            // connection.
            user_connection = Setting.get(Setting.SETTINGS.GENERAL, "Connection");
            hubgui = f;
            messagesToRecieve = new StringBuilder();
            userlist_op = new ArrayList();
            address = "";
            port = 0;
            hubname = "";
            // Runs last so favourite values replace the defaults above; with a null favourite the
            // address stays empty and the port 0.
            setFavHub(fav);
        }
#region Messages
        void OnEnterInMain(string message)
        {

        }
        public void OnAddPM( string username, string id, string message )
        {

        }
#endregion
#region Userlist handling
        private void OnAddUsers(ArrayList array)
        {

        }
        /// <summary>
        /// Default handler for new users: if an operator list named this user before the user
        /// existed, the operator flag is applied now and the name leaves the queue.
        /// </summary>
        private void OnAddUser(User user)
        {
            if (userlist_op.Contains(user.UserName))
            {
                user.OP = true;
                user.updateView();
                userlist_op.Remove(user.UserName);
            }
        }
        public void OnRemoveUser(string username)
        {

        }
#endregion
#region Outgoing
        public void OnSend(string message)
        {
        }
#endregion

        /// <summary>
        /// Uses the user name as the id as well; AddPM("bob", "hi") raises the event with username
        /// and id both "bob".
        /// </summary>
        public void AddPM( string username, string message )
        {
            AddPM( username, username, message );
        }
        public void AddPM( string username,string id, string message )
        {
            // A caller on another thread has private messages marshalled to the hub window's
            // thread. The other raise helpers call their handlers on the current thread.
            if ( hubgui.InvokeRequired )
            {
                hubgui.Invoke( delegate_AddPrivateMessage, new object[] { username, id, message } );
            }
            else
            {
                delegate_AddPrivateMessage( username, id, message );
            }
        }
        private void AddUsers( ArrayList array )
        {
            delegate_AddUsers( array );
        }
        private void AddUser( User user )
        {
            delegate_AddUser(user);
        }

        /// <summary>
        /// Raises the event on the calling thread; socket callbacks already reach here on the
        /// window's thread through OnHubThread.
        /// </summary>
        public void EnterInMain( string message )
        {
            delegate_AddMainMessage( message );
        }
        public void RemoveUser( string username )
        {
            delegate_RemoveUser( username );
        }

        /// <summary>
        /// Same as the overload below, with a refresh of the window's hub count afterwards.
        /// </summary>
        public void ChangeRegMode( int newmode )
        {
            ChangeRegMode( newmode, true );
        }
        /// <summary>
        /// Moves this hub from its old counter to the new one. Example: going from -1 to 0
        /// decrements nothing and raises HUBCOUNT_NORMAL by one; a later 0 to 2 moves one count
        /// from normal to operator. A counter already at zero is not decremented. Modes outside 0
        /// to 2 are stored but counted nowhere.
        /// </summary>
        public void ChangeRegMode( int newmode, bool sendOutMyINFO )
        {
            switch (hub_regmode)
            {
                case 0:
                    if(Setting.HUBCOUNT_NORMAL!=0)
                    {
                        Setting.HUBCOUNT_NORMAL--;
                    }
                    break;
                case 1:
                    if(Setting.HUBCOUNT_REGGED!=0)
                    {
                        Setting.HUBCOUNT_REGGED--;
                    }
                    break;
                case 2:
                    if(Setting.HUBCOUNT_OP!=0)
                    {
                        Setting.HUBCOUNT_OP--;
                    }
                    break;
            }
            switch (newmode)
            {
                case 0:
                    Setting.HUBCOUNT_NORMAL++;
                    break;
                case 1:
                    Setting.HUBCOUNT_REGGED++;
                    break;
                case 2:
                    Setting.HUBCOUNT_OP++;
                    break;
            }
            hub_regmode = newmode;
            // This flag only decides whether the window refreshes its hub count; the counters and
            // hub_regmode change either way.
            if ( sendOutMyINFO )
            {
                this.hubgui.updateHubCount(false);
            }
        }

        /// <summary>
        /// Copies address, port, protocol, name and login fields from the favourite; a null
        /// favourite changes nothing. user_connection is not taken from it.
        /// </summary>
        public void setFavHub(HubFavorite fav)
        {
            if(fav==null)
            {
                return;
            }
            setting = fav;
            address = fav.Address;
            port = fav.Port;
            protocol = fav.Protocol;

            hubname = fav.Name;
            user_name = fav.NickName;
            user_password = fav.Password;
            user_description = fav.UserDescription;
        }

        /// <summary>
        /// Returns false only when the address can neither be resolved nor parsed as an IP. A
        /// failure to start connecting is reported in main chat but still returns true, and the
        /// real outcome arrives later in OnConnect. The old cursor is restored on every path.
        /// </summary>
        public bool Connect()
        {
            hubgui.setTopic(Address + ":" + Port);
            Cursor old = hubgui.Cursor;
            hubgui.Cursor = Cursors.WaitCursor;
            // A new socket on every call; OnConnect and OnRecievedData compare their socket with
            // this field, so callbacks of an older socket are ignored.
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A partial command of an earlier connection is not part of this one.
            messagesToRecieve.Length = 0;
            IPHostEntry IPHost;
            try
            {
                // When resolution fails, the address is next tried as a literal IP; only if that
                // parse also fails does Connect give up.
                IPHost = Dns.GetHostEntry(address);
            }
            catch (Exception )
            {
                try
                {
                    // An IP literal needs no lookup, and one without a reverse DNS name makes the
                    // lookup fail.
                    IPHost = new IPHostEntry();
                    IPHost.AddressList = new IPAddress[] { IPAddress.Parse(address) };
                }
                catch (Exception e)
                {
                    this.EnterInMain(Language.get("FaildToConnectTo") + address + ":" + port + Language.get("WithReason") + e.Message);
                    this.hubgui.Cursor = old;
                    return false;
                }
            }
            try
            {
                // Uses the first resolved IPv4 address; the socket is IPv4 only.
                IPEndPoint EP = new IPEndPoint(Array.Find(IPHost.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), port);
                socket.Blocking = false;
                AsyncCallback ProcessConnect = new AsyncCallback(OnConnect);
                // The socket itself is passed as the state, so the callback can tell whether it
                // still belongs to the current session.
                socket.BeginConnect(EP, ProcessConnect, socket);
                EnterInMain(Language.get("ConnectingTo")+address+":"+port);
            }
            catch (Exception e)
            {
                EnterInMain(Language.get("FaildToConnectTo") + address + ":" + port +Language.get("WithReason") + e.Message);
            }
            this.hubgui.Cursor = old;
            return true;
        }
        /// <summary>
        /// Socket callbacks come on pool threads, but their handlers change the hub window, so
        /// they are handed to the window's thread. Returns false when the callback was handed on.
        /// </summary>
        private bool OnHubThread(AsyncCallback callback, IAsyncResult ar)
        {
            if (!hubgui.InvokeRequired)
                return true;
            try
            {
                // BeginInvoke queues the same callback with the same result, so it runs again on
                // the window's thread and then passes the InvokeRequired check.
                hubgui.BeginInvoke(callback, ar);
            }
            catch (Exception)
            {
                //The window is gone
            }
            return false;
        }
        /// <summary>
        /// On the window's thread, starts receiving once connected; when the connect failed it only
        /// reports in main chat and does not retry.
        /// </summary>
        public void OnConnect(IAsyncResult ar)
        {
            if (!OnHubThread(new AsyncCallback(OnConnect), ar))
                return;
            Socket sock = (Socket)ar.AsyncState;
            // A socket that Reconnect or a redirect replaced is done with this hub.
            if (sock != socket)
                return;
            try
            {
                if (sock.Connected)
                    SetupRecieveCallback(sock);
                else
                    EnterInMain("*** Unable to connect to remote machine");
            }
            catch (Exception)
            {
                EnterInMain("*** Unusual error during Connect!");
            }
        }
        /// <summary>
        /// Posts the next receive. It is called after connecting and again after each handled
        /// chunk, so only one receive is outstanding at a time; any failure other than disposal
        /// restarts the session.
        /// </summary>
        public void SetupRecieveCallback(Socket sock)
        {
            try
            {
                // With an unknown or ADC protocol, HSUP is sent only while the mode is -1, nothing
                // is waiting to be read and the socket is connected, which holds on the first call
                // after connecting. For NMDC nothing is sent here, and login starts from the hub's
                // $Lock handled in ParseNMDC.
                if (Protocol == (int)Protocol_Code.UNKNOWN || ADC )
                {
                    if ( hub_regmode == -1 && sock.Available == 0 && sock.Connected )
                    {
                        ADC_sendprotocol.HSUP( this );
                    }
                }
                AsyncCallback recieveData = new AsyncCallback(OnRecievedData);
                sock.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, recieveData, sock);
            }
            catch (ObjectDisposedException)
            {
                //Dont respond
            }
            catch (Exception)
            {
                Reconnect();
            }
        }
        public void OnRecievedData(IAsyncResult ar)
        {
            if (!OnHubThread(new AsyncCallback(OnRecievedData), ar))
                return;
            Socket sock = (Socket)ar.AsyncState;
            // A socket that Reconnect or a redirect replaced is done with this hub.
            if (sock != socket)
                return;
            try
            {
                // Zero bytes means the hub closed the connection; that case reconnects below.
                int nBytesRec = sock.EndReceive(ar);
                if (nBytesRec > 0)
                {
                    if ( ADC )
                    {
                        messagesToRecieve.Append( UTF8Encoding.UTF8.GetString( buffer, 0, nBytesRec ) );
                    }
                    else
                    {
                        messagesToRecieve.Append(Encoding.Default.GetString(buffer, 0, nBytesRec));
                    }

                    //Extra check for negotiation
                    if(Protocol==(int)Protocol_Code.UNKNOWN)
                    {
                        // The first connection only tells the protocol: its data is dropped and
                        // the new connection logs in.
                        if(hub_regmode==-1 && messagesToRecieve.Length > 5 && messagesToRecieve[0]=='$')
                        {    
                            Protocol=(int)Protocol_Code.NMDC;
                            messagesToRecieve.Length = 0;
                            Reconnect();
                            return;
                        }
                        if(hub_regmode==-1 && messagesToRecieve.Length > 4 && messagesToRecieve[0]=='I' && messagesToRecieve[1]=='S' && messagesToRecieve[2]=='U' && messagesToRecieve[3]=='P')
                        {    
                            Protocol=(int)Protocol_Code.ADC;
                            messagesToRecieve.Length = 0;
                            Reconnect();
                            return;
                        }
                    }

                    // Only text up to and including the last terminator is parsed; the rest stays
                    // buffered. Example (NMDC): a buffer "$Hello a|$Hel" gives l = 8, l++ makes it
                    // 9, "$Hello a|" goes to Parse and "$Hel" waits for the next chunk.
                    int l = 0;
                    if ( ( ADC && ( l = messagesToRecieve.ToString().LastIndexOf( '\n' ) ) != -1 ) || ( !ADC && ( l = messagesToRecieve.ToString().LastIndexOf( '|' ) ) != -1 ) )
                    {
                        l++;
                        string foundmessage = messagesToRecieve.ToString().Substring( 0, l );
                        messagesToRecieve.Remove( 0, l );
                        Parse( foundmessage );
                        // A handler that disconnected, reconnected or followed a redirect is done
                        // with this socket.
                        if ( sock != socket || !sock.Connected )
                        {
                            return;
                        }
                    }
                    // Each chunk received while the mode is below 1 sets it to 0 without
                    // refreshing the window: -1 becomes 0 with one count added, and at 0 the
                    // decrement and increment cancel out.
                    if (hub_regmode < 1)
                    {
                        this.ChangeRegMode(0,false);
                    }

                    // Re-arms the receive only while this socket is still current and connected.
                    SetupRecieveCallback(sock);
                }
                else
                {
                    Console.WriteLine("Client {0}, disconnected", sock.RemoteEndPoint);
                    Reconnect();
                }
            }
            catch (ObjectDisposedException)
            {
                //Dont respond
            }
            catch (Exception)
            {

                Reconnect();
            }
        }
        /// <summary>
        /// Disconnect releases the counter, the user list and the socket; Connect then builds a new
        /// socket, so pending callbacks of the old one stop at their socket check.
        /// </summary>
        public void Reconnect()
        {
            Disconnect();
            Connect();
        }
        /// <summary>
        /// Reads the target before disconnecting and splits it on ':'. "host:1412" gives address
        /// "host" and port 1412; a missing or unparsable port, or more than one ':', falls back to
        /// 411. The stored password is cleared before connecting, and the new address is not
        /// written to the favourite.
        /// </summary>
        public void FollowRedirect()
        {
            string url = FollowRedirectURL;
            Disconnect();
            EnterInMain("*** Following Redirect to: "+url);
            string[] ip = url.Split(':');
            address = ip[0];
            if(ip.Length==2)
            {
                try
                {
                    port = Int32.Parse(ip[1]);
                }
                catch(Exception)
                {
                    port = 411;
                }
            }
            else
            {
                port = 411;
            }
            user_password = "";
            Connect();
        }
        /// <summary>
        /// Dropping to mode -1 releases this hub's counter and refreshes the hub count. Queued
        /// operator names are discarded. Shutdown errors are ignored, and the disconnect message
        /// appears only when the socket was connected. The socket is closed and the user list is
        /// emptied in every case.
        /// </summary>
        public void Disconnect()
        {
            ChangeRegMode(-1);
            userlist_op.Clear();
            if (socket != null && socket.Connected)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                    //Dont respond
                }
                catch (ObjectDisposedException)
                {
                    //Dont respond
                }
                EnterInMain(Language.get("DisconnectedFrom") + this.address + ":" + this.Port);
            }
            // Closed whether connected, failed, still pending or its Shutdown failed.
            if (socket != null)
                socket.Close();
            hubgui.EmptyUserlist();
        }

        /// <summary>
        /// Builds a UserInfo with only the name set and adds or refreshes the user through the
        /// overload below.
        /// </summary>
        public void insertNormalUser(string username)
        {
            UserInfo info = new UserInfo();
            info.UserName=username;
            
            insertNormalUser( info );
        }
        /// <summary>
        /// Marks that user info has arrived, which switches insertOPUser from queueing to direct
        /// lookup. The user is looked up by info.ID. A new User goes through AddUser, so the event
        /// handlers, including the queued operator check in OnAddUser, see it; an existing one only
        /// gets the new info.
        /// </summary>
        public void insertNormalUser( UserInfo info )
        {
            hasrecieved_MyINFO = true;
            User user = this.hubgui.getUser(info.ID);
            if(user==null)
            {
                user = new User( info.UserName );
                user.UserInfo = info;
                this.AddUser( user );
            }
            else
            {
                user.UserInfo = info;
            }
        }
        /// <summary>
        /// A name already queued is ignored. Before any user info has arrived every name is queued;
        /// afterwards a known user is marked at once and an unknown one is queued until
        /// insertNormalUser creates it.
        /// </summary>
        public void insertOPUser(string username)
        {
            if ( !userlist_op.Contains( username ) )
            {
                if ( hasrecieved_MyINFO )
                {
                    User user = this.hubgui.getUser( username );
                    if ( user != null )
                    {
                        user.OP = true;
                        user.updateView();
                    }
                    else
                    {
                        userlist_op.Add( username );
                    }
                }
                else
                {
                    userlist_op.Add( username );
                }
            }
        }
        /// <summary>
        /// Does nothing when the socket is not connected or the message is null. event_Send
        /// handlers see the message first, then a plugin may consume it; otherwise it is encoded
        /// like incoming data (UTF-8 for ADC, Encoding.Default otherwise) and written on the
        /// calling thread.
        /// </summary>
        public void Send(string message)
        {
            if ( socket.Connected )
            {
                try
                {
                    if ( message == null )
                    {
                        return;
                    }
                    delegate_Send( message );
                    if(Plugins.runOutgoingProtocolforHubAll(message,this))
                    {
                        return;
                    }
                    byte[] sendData;
                    if ( ADC )
                    {
                        sendData = UTF8Encoding.UTF8.GetBytes( message.ToCharArray() );
                    }
                    else
                    {
                        sendData = Encoding.Default.GetBytes(message.ToCharArray());
                    }
                    socket.Send(sendData, sendData.Length, SocketFlags.None);
                }
                catch (ObjectDisposedException )
                {
                    //Dont respond
                }
                catch (SocketException e)
                {
                    // A socket that is not connected is ignored. Other socket errors are shown
                    // in main chat and trigger a reconnect.
                    if ( e.ErrorCode != (int)SocketError.NotConnected )
                    {
                        EnterInMain( "<" + user_name + "> " + e.ErrorCode );
                        EnterInMain( "<" + user_name + "> " + e.Message );
                        EnterInMain( "<" + user_name + "> " + e.StackTrace );
                        this.Reconnect();
                    }
                }
            }
        }

        /// <summary>
        /// An ADC command is a one-letter type, a three-letter name and a space before the
        /// parameters. Example: "IMSG hello" gives header "I", command "MSG" and parameters
        /// "hello". Commands shorter than 4 characters are dropped, C-type commands and unknown
        /// names are ignored, and each handler gets the connection, the type and the rest of the
        /// line.
        /// </summary>
        private void ParseADC(string command)
        {
            if ( command.Length < 4 )
            {
                return;
            }
            string header = command.Substring(0,1);
            string parameters = command.Substring( 4 );
            command = command.Substring( 1, 3 );
            switch (header)
            {
                case "B":
                    switch (command)
                    {
                        case "INF":
                            ADC_recieveprotocol.INF(this, ADC_General.MessageTypes.B, parameters);
                            break;
                        case "MSG":
                            ADC_recieveprotocol.MSG(this, ADC_General.MessageTypes.B, parameters);
                            break;
                    }
                    break;
                case "C":
                    break;
                case "D":
                    switch (command)
                    {
                        case "MSG":
                            ADC_recieveprotocol.MSG(this, ADC_General.MessageTypes.D, parameters);
                            break;
                        case "CTM":
                            ADC_recieveprotocol.CTM(this, ADC_General.MessageTypes.D, parameters);
                            break;
                    }
                    break;
                case "H":
                    switch (command)
                    {
                        case "MSG":
                            ADC_recieveprotocol.MSG(this, ADC_General.MessageTypes.H, parameters);
                            break;
                    }
                    break;
                case "I":
                    switch (command)
                    {
                        case "SUP":
                            ADC_recieveprotocol.SUP(this, ADC_General.MessageTypes.I, parameters);
                            break;
                        case "SID":
                            ADC_recieveprotocol.SID(this, ADC_General.MessageTypes.I, parameters);
                            break;
                        case "INF":
                            ADC_recieveprotocol.INF(this, ADC_General.MessageTypes.I, parameters);
                            break;
                        case "MSG":
                            ADC_recieveprotocol.MSG(this, ADC_General.MessageTypes.I, parameters);
                            break;
                        case "QUI":
                            ADC_recieveprotocol.QUI(this, ADC_General.MessageTypes.I, parameters);
                            break;
                        case "STA":
                            ADC_recieveprotocol.STA(this, ADC_General.MessageTypes.I, parameters);
                            break;
                        case "GPA":
                            ADC_recieveprotocol.GPA(this, ADC_General.MessageTypes.I, parameters);
                            break;
                    }
                    break;
                case "U":
                    switch (command)
                    {
                        case "INF":
                            ADC_recieveprotocol.INF(this, ADC_General.MessageTypes.U, parameters);
                            break;
                        case "MSG":
                            ADC_recieveprotocol.MSG(this, ADC_General.MessageTypes.U, parameters);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Commands starting with '$' are matched case-insensitively by their name up to the first
        /// space, so "$Hello bob" yields "$hello". Text without '$', and any unmatched name, goes
        /// to main chat. A '$' command with no space is matched whole when shorter than 10
        /// characters and dropped otherwise.
        /// </summary>
        private void ParseNMDC(string command)
        {
            if ( command[0] == '$' )
            {
                string protocol_command = "";

                // We only want to check command names, not all the parameters (they're often case sensitive too)
                if ( command.IndexOf( ' ' ) != -1 )
                {
                    protocol_command = command.Substring( 0, command.IndexOf( ' ' ) ).ToLower();
                }
                else
                {
                    if ( command.Length >= 10 )
                        return;

                    protocol_command = command.ToLower();
                }

                // We didn't break the message into protocol_command and data
                if ( protocol_command.Equals( "" ) )
                    protocol_command = command;

                switch ( protocol_command )
                {
                    // Answers the lock in one combined send: the supports line, the reply that
                    // Lock computes from the command, then ValidateNick with the current nickname.
                    case "$lock":
                        StringBuilder mems = new StringBuilder();
                        mems.Append( NMDC_sendprotocol.Supports() );
                        mems.Append( NMDC_recieveprotocol.Lock( command ) );
                        mems.Append( NMDC_sendprotocol.ValidateNick( this.user_name ) );
                        Send( mems.ToString() );
                        break;
                    case "$supports":
                        NMDC_recieveprotocol.Supports( this, command );
                        break;
                    case "$hubname":
                        NMDC_recieveprotocol.HubName( this, command );
                        break;
                    case "$hello":
                        // The reply that Hello returns is sent as is; Send drops a null result.
                        Send( NMDC_recieveprotocol.Hello( this, command ) );
                        break;
                    case "$myinfo":
                        NMDC_recieveprotocol.MyINFO( this, command );
                        break;
                    case "$nicklist":
                        NMDC_recieveprotocol.NickList( this, command );
                        break;
                    case "$oplist":
                        NMDC_recieveprotocol.OpList( this, command );
                        break;
                    case "$to:":
                        NMDC_recieveprotocol.To( this, command );
                        break;
                    case "$quit":
                        NMDC_recieveprotocol.Quit( this, command );
                        break;
                    case "$getpass":
                        // The reply that GetPass returns is sent the same way, so a null result
                        // sends nothing.
                        Send( NMDC_recieveprotocol.GetPass( this, command ) );
                        break;
                    // The hub closes the session after a wrong password or a nick it refuses;
                    // reconnecting would only send them again.
                    case "$badpass":
                    case "$validatedenide":
                        NMDC_recieveprotocol.MainChat( this, command );
                        Disconnect();
                        break;
                    case "$logedin":
                        NMDC_recieveprotocol.LogedIn( this );
                        break;
                    case "$forcemove":
                        NMDC_recieveprotocol.ForceMove( this, command );
                        break;
                    case "$connecttome":
                        NMDC_recieveprotocol.ConnectToMe( this, command );
                        break;
                    // $search and $usercommand are dropped here without reaching main chat.
                    case "$search":
                        return;
                    case "$usercommand":
                        return;
                    default:
                        NMDC_recieveprotocol.MainChat( this, command );
                        break;
                }
            }
            else
            {
                NMDC_recieveprotocol.MainChat( this, command );
            }
        }

        /// <summary>
        /// Receives text that ends in a terminator, so splitting yields complete commands plus an
        /// empty last element, which is skipped like any other empty command. Each command is
        /// offered to the plugins first, and one that a plugin handles is not parsed here.
        /// </summary>
        private void Parse( string message )
        {
            //Break it up into individual commands
            string[] splitcommand;
            if(ADC)
            {
                splitcommand = message.Split(new char[]{'\n'});
            }
            else
            {
                splitcommand =  message.Split(new char[]{'|'});
            }
            for (int i = 0; i < splitcommand.Length;i++ )
            {
                string command = splitcommand[i];
                if (command.Equals(""))
                {
                    continue;
                }
                else
                {
                    if (Plugins.runIngoingProtocolforHubAll(command, this))
                    {
                        continue;
                    }
                    if (ADC)
                    {
                        ParseADC( command );
                    }
                    else
                    {
                        ParseNMDC( command );
                    }

                }
            }
		}


    }
}
