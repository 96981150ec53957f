/*
 * Handles incoming NMDC commands. Each handler takes the raw command text, including its leading
 * "$Name" token. Some handlers change the Connection directly: user lists, chat, private messages,
 * redirects and file transfers. GetPass, Hello and Lock instead return reply text for the caller
 * to send, giving null or an empty string when there is nothing to send. Fields are located by
 * index searches on spaces and "$" separators.
 */
#region

using System;
using Microsoft.VisualBasic;

#endregion

namespace QUARATRO.HubConnection {
    /// <summary>
    /// Class for handeling all NMDC recievestuff
    /// </summary>
    public class NMDC_recieveprotocol {
        /// <summary>
        /// Returns a string based on wether we have a pass or not. <p>
        /// if we have a pass it will return a mypass command with it.<p>
        ///  if we dont, it will return null and start a pass command.<p>
        /// used after recieving a $GetPass command.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        /// <returns>string a mypass or null</returns>
        public static string GetPass(Connection con, string command) {
            // With no password stored, the chat input is prefilled with "/pass " and null is
            // returned, so no reply goes out.
            if (con.user_password.Length == 0) {
                con.hubgui.MainChat.setSendText("/pass ");
                return null;
            }
            return "$MyPass " + con.user_password + "|";
        }

        /// <summary>
        /// Connecttome is what happens when somebody issues a download request from another user
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void ConnectToMe(Connection con, string command) {
            // The command must be exactly three space-separated parts, with the third being
            // host:port. Anything else is ignored.
            string[] commandSplit = command.Split(' ');
            if (commandSplit.Length != 3) {
                return;
            }
            string[] gettingip = commandSplit[2].Split(':');
            if (gettingip.Length != 2) {
                return;
            }

            // The transfer is built from the host and port strings and is registered only if it
            // reports itself Valid.
            FileTransfers.Transfer newconn = new FileTransfers.Transfer(con, gettingip[0], gettingip[1]);
            if (newconn.Valid) {
                FileTransfers.TransferManager.AddConnection(newconn);
            }
        }

        /// <summary>
        /// This is what happens when a hub forces us to move to another hub
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void ForceMove(Connection con, string command) {
            string[] splitComm = command.Split(' ');
            // The target address must be the single field after the command word.
            if (splitComm.Length != 2) {
                return;
            }
            string AutoFollow = Settings.Setting.get(Settings.Setting.SETTINGS.ADVANCED, "Auto Follow Redirects");
            con.FollowRedirectURL = splitComm[1];
            if (AutoFollow.Equals("True")) {
                con.FollowRedirect();
            } else {
                con.EnterInMain("*** Type /follow to connect to " + con.FollowRedirectURL);
            }
        }

        /// <summary>
        /// MainChat let us know we recieved a normal hub message
        /// </summary>
        /// <param name="command"></param>
        public static void MainChat(Connection con, string command) {
            // The whole command text goes to the main chat unchanged.
            con.EnterInMain(command);
        }

        /// <summary>
        /// Quit let us know a user left the hub
        /// </summary>
        /// <param name="command"></param>
        public static void Quit(Connection con, string command) {
            int FirstPos = 0;
            string User = "";
            // The nick is everything after the first space. Our own nick is never removed from the
            // list.
            if ((FirstPos = command.IndexOf(' ')) != -1) {
                User = command.Substring(FirstPos + 1);
                if (!User.Equals(con.user_name)) {
                    con.RemoveUser(User);
                }
            }
        }

        /// <summary>
        /// To is a recieved private message from a user
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void To(Connection con, string command) {
            int HavePos = 0;
            int EndPos = 0;
            if ((HavePos = command.IndexOf("From: ")) != -1) {
                if ((EndPos = command.IndexOf(" $", HavePos)) != -1) {
                    // Adding 6 skips "From: " and adding 2 skips " $". For example, "$To: me From:
                    // bob $<bob> hi" gives the user "bob" and the message "<bob> hi".
                    HavePos += 6;
                    string User = command.Substring(HavePos, EndPos - HavePos);
                    EndPos += 2;
                    string Message = command.Substring(EndPos);
                    con.AddPM(User, Message);
                }
            }
        }

        /// <summary>
        /// Gets list of users in the hub, which are normal users.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void NickList(Connection con, string command) {
            int HavePos = 0;
            if ((HavePos = command.IndexOf(" ")) != -1) {
                command = command.Substring(HavePos + 1);
                // Splitting on '$' leaves empty items between each "$$" pair. For example,
                // "a$$b$$" gives a, "", b, "", "", and only a and b are inserted.
                char[] split = new char[] { '$', '$' };
                string[] out_split = command.Split(split);
                for (int i = 0; i < out_split.Length; i++) {
                    string item = out_split[i];
                    if (item.Equals("")) {
                        continue;
                    }
                    con.insertNormalUser(item);
                }
            }
        }

        /// <summary>
        /// LogedIn tells us we are successfully logged in.
        /// </summary>
        /// <param name="con"></param>
        public static void LogedIn(Connection con) {
            MainChat(con, "*** You are now logged in");
            // Logging in switches the registration mode to 1, passing false as the second
            // argument.
            con.ChangeRegMode(1, false);
        }

        /// <summary>
        /// OpList is a list of users which have we recieved
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void OpList(Connection con, string command) {
            int HavePos = 0;
            if ((HavePos = command.IndexOf(" ")) != -1) {
                HavePos++;
                command = command.Substring(HavePos);
                char[] split = new char[] { '$', '$' };
                string[] out_split = command.Split(split);
                for (int i = 0; i < out_split.Length; i++) {
                    string item = out_split[i];
                    if (item.Equals("")) {
                        continue;
                    }
                    con.insertOPUser(item);
                    // Finding our own nick in the operator list raises the registration mode to 2.
                    if (item.Equals(con.user_name)) {
                        con.ChangeRegMode(2);
                    }
                }
            }
        }

        /// <summary>
        /// MyINFO is a message which gets sent to inform a user about who you are.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void MyINFO(Connection con, string command) {
            int HavePos = 0;
            if (command.IndexOf("$MyINFO $ALL ") != -1) {
                // 13 is the length of "$MyINFO $ALL ", so the nick runs from index 13 to the next
                // space.
                if ((HavePos = command.IndexOf(" ", 13)) != -1) {
                    string Name = command.Substring(13, HavePos - 13);
                    HavePos++;
                    command = command.Substring(HavePos);
                    // The rest is split on '$'. Output like NMDC_sendprotocol.MyINFO's splits into
                    // six parts: description and tag, a blank, connection, email, share and a
                    // trailing part. Any other count leaves the user with only a name.
                    string[] tags = command.Split(new char[] { '$' });

                    UserInfo info = new UserInfo();
                    info.UserName = Name;
                    if (tags.Length == 6) {
                        int TagPos = 0;
                        // The tag starts at the last '<'. Its second comma field gives the mode:
                        // for "<QUARATRO V:1,M:P,H:1/0/0,S:0>" the field is "M:P", so Mode is 1.
                        // An unknown mode leaves Mode unchanged.
                        if ((TagPos = tags[0].LastIndexOf('<')) != -1) {
                            info.Description = tags[0].Substring(0, TagPos);
                            info.Tag = tags[0].Substring(TagPos);
                            string[] innertags = info.Tag.Split(new char[] { ',' });
                            if (innertags.Length >= 4) {
                                switch (innertags[1]) {
                                    case "M:A":
                                        info.Mode = 0; //active
                                        break;
                                    case "M:P":
                                        info.Mode = 1; //passive
                                        break;
                                    case "M:5":
                                        info.Mode = 2; //socks
                                        break;
                                }
                            }
                        } else {
                            info.Description = tags[0];
                        }
                        info.Connection = tags[2];
                        info.Email = tags[3];
                        info.Share = tags[4];
                    }
                    con.insertNormalUser(info);
                }
            }
        }

        /// <summary>
        /// Supports is the initial NMDC connection setup command.<p>
        /// Informs us about which commands the hub supports
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void Supports(Connection con, string command) {
            // These are plain substring searches, so the names set the flags wherever they appear
            // in the command.
            if (command.IndexOf("NoHello") != -1) {
                con.support_nohello = true;
            }
            if (command.IndexOf("NoGetINFO") != -1) {
                con.support_nogetinfo = true;
            }
        }

        /// <summary>
        /// Hello is a recieved name from a user, basically, it means the user joined the hub.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        public static string Hello(Connection con, string command) {
            int HavePos = 0;
            string User = "";
            string Command = "";
            if ((HavePos = command.IndexOf(' ')) != -1) {
                User = command.Substring(HavePos + 1);
                // Only a Hello for our own nick gets a reply: $Version, $GetNickList and our
                // MyINFO, joined into one string. Any other Hello returns an empty string.
                if (User.Equals(con.user_name)) {
                    Command += "$Version 3.00|";
                    Command += "$GetNickList|";
                    Command += NMDC_sendprotocol.MyINFO(con);
                }
            }
            return Command;
        }

        /// <summary>
        /// HubName is the hubname we are connected to
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void HubName(Connection con, string command) {
            int HavePos = 0;
            if ((HavePos = command.IndexOf(' ')) != -1) {
                // Everything after the first space becomes both the stored hub name and the topic.
                string Name = command.Substring(HavePos + 1);
                con.hubname = Name;
                con.hubgui.setTopic(Name);
            }
        }

        /// <summary>
        /// Lock is a KeyChallenge, the response should be a key command<p>
        /// Code are ported from C++<p>
        /// Here is the code<p>
        /// string key;<p>
        /// string tmp;<p>
        /// int pos = aLock.find(_T(" "), 1);<p>
        /// if(pos != string::npos) <p>
        ///  aLock[pos] = _T('\0');<p>
        /// int v = (int)aLock[0];<p>
        /// v = v ^ (int)aLock[aLock.length() - 1] ^ (int)aLock[aLock.length() - 2] ^ 5;<p>
        /// v = ((v << 4) & 0xF0) | ((v >> 4) & 0x0F);<p>
        /// while(v > 255)<p>
        ///  v = v - 256;<p>
        /// switch(v) {<p>
        /// case 0:<p>
        /// case 5:<p>
        /// case 36:<p>
        /// case 96:<p>
        /// case 124:<p>
        /// case 126:<p>
        ///  tmp = "/%DCN" + Util::toString(v).substr(3-1) + "%/"; break;<p>
        /// default:<p>
        ///  tmp = (TCHAR)v;<p>
        /// }<p>
        /// for(size_t i = 1; i < aLock.length(); i++) {<p>
        /// 	v = (int)aLock[i] ^ (int)aLock[i-1];<p>
        ///  v = ((v << 4) & 0xF0) | ((v >> 4) & 0x0F);<p>
        ///  while(v > 255)<p>
        /// 	    v = v - 256;<p>
        ///  switch(v) {<p>
        /// 	case 0:<p>
        ///    case 5:<p>
        /// 	case 36:<p>
        /// 	case 96:<p>
        /// 	case 124:<p>
        /// 	case 126:<p>
        ///      tmp += "/%DCN" + Util::toString(v).substr(3-1) + "%/"; break;<p>
        ///     default:<p>
        ///      tmp += (TCHAR)v;<p>
        /// }<p>
        /// }<p>
        /// 
        /// return "$Key " + tmp + _T("|");
        /// </summary>
        /// <param name="Lck">Key string for building the Key response</param>
        /// <returns>Key Response</returns>
        public static string Lock(string Lck) {
            Lck = Lck.Replace("$Lock ", "");
            string Key;
            string tmp;
            int v;
            // The lock ends at the first space found from index 1 on, and whatever follows it is
            // dropped. Searching from index 1 needs at least two characters.
            int pos = Lck.Length > 1 ? Lck.IndexOf(" ", 1) : -1;
            if (pos != -1) {
                Lck = Lck.Substring(0, pos);
            }
            // The first key byte reads the last two characters, so a lock shorter than two
            // characters returns an empty string.
            if (Lck.Length < 2) {
                return "";
            }
            // The first key byte is the first, last and second-to-last characters XORed together
            // with 5.
            v = (Strings.Asc(Lck)) ^ (Strings.Asc(Lck.Substring(Lck.Length - 1))) ^ (Strings.Asc(Lck.Substring(Lck.Length - 2, 1))) ^ 5;
            // For values up to 255, v/16 is the high nibble moved down and v*16 is the low nibble
            // moved up. Their bits never overlap, so the XOR swaps the nibbles. For example, 18
            // gives 1 ^ 288 = 289, and the loop below brings that to 33.
            v = (v / 16) ^ (v * 16);
            while (v > 255) {
                v = v - 256;
            }
            // These six values are never written as raw characters. They become "/%DCN" plus the
            // value padded to three digits plus "%/".
            switch (v) {
                case 0:
                case 5:
                case 36:
                case 96:
                case 124:
                case 126: {
                    // "00" + v keeps only the last three digits: 5 gives "005", 36 gives "0036"
                    // and then "036", and 124 gives "00124" and then "124".
                    tmp = "00" + v;
                    byte result = Convert.ToByte(tmp.Length);
                    if (result > 3) {
                        result -= 3;
                    } else
                        result = 0;
                    Key = "/%DCN" + tmp.Substring(result) + "%/";
                    break;
                }
                default: {
                    char TCHAR = Strings.Chr(v);
                    Key = TCHAR.ToString();
                    break;
                }
            }
            // Each later key byte is the current lock character XORed with the previous one, then
            // goes through the same nibble swap and escaping.
            for (pos = 1; pos < Lck.Length; pos++) {
                v = (Strings.Asc(Lck.Substring(pos, 1))) ^ (Strings.Asc(Lck.Substring(pos - 1, 1)));
                v = (v / 16) ^ (v * 16);
                while (v > 255) {
                    v = v - 256;
                }
                switch (v) {
                    case 0:
                    case 5:
                    case 36:
                    case 96:
                    case 124:
                    case 126:
                        {
                            tmp = "00" + v;
                            byte result = Convert.ToByte(tmp.Length);
                            if (result > 3) {
                                result -= 3;
                            } else
                                result = 0;
                            Key += "/%DCN" + tmp.Substring(result) + "%/";
                            break;
                        }
                    default:
                        {
                            Key += Strings.Chr(v).ToString();
                            break;
                        }
                }
            }
            return "$Key " + Key + "|";
        }
    }
}
