/*
 * Handles incoming ADC commands. Each handler receives the connection, the message-type letter and
 * the parameter text, and splits that text on single spaces. Fields are read as a two-letter
 * header followed by a body, and most bodies are unescaped with
 * ADC_General.FormatIncommingMessage. The results act on the Connection: they store the SID and
 * GPA, write lines to the main chat, add private messages, insert or remove users, disconnect, or
 * follow redirects. GPA and INF also answer through ADC_sendprotocol, and the BINF sent from INF
 * carries con.SID, so it relies on SID having been handled first.
 */
#region

using System;

#endregion

namespace QUARATRO.HubConnection {
    /// <summary>
    /// Class for handeling all ADC recieveprocol stuff
    /// </summary>
    public class ADC_recieveprotocol {

        /// <summary>
        /// CTM is enough like Connecttome in NMDC
        /// </summary>
        /// <param name="con"></param>
        /// <param name="type"></param>
        /// <param name="param"></param>
        public static void CTM(Connection con, ADC_General.MessageTypes type, string param) {
            string[] split = param.Split(' ');
            if (split.Length != 6) {
                return;
            }
        }

        /// <summary>
        /// GPA informs us about getting a GetPass
        /// GPA is a GetPass from hub, which is a number of "random" bytes, binary expressed.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void GPA(Connection con, ADC_General.MessageTypes type, string param) {
            // Only info-type (I) messages are accepted, so a GPA of any other type is ignored.
            if (!ADC_General.MessageTypes.I.Equals(type)) {
                return;
            }
            // The first character of param is always dropped, so at least one more character is
            // needed to form a GPA.
            if (param.Length <= 1) {
                return;
            }
            // The GPA is stored before PAS(con) is called because PAS reads con.GPA instead of
            // taking it as an argument.
            con.GPA = param.Substring(1);
            QUARATRO.HubConnection.ADC_sendprotocol.PAS(con);
        }

        /// <summary>
        /// STA lets us recieve status messages from the hub<p>
        /// Noteworthy that STA conains an error code in case error is to be displayed
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void STA(Connection con, ADC_General.MessageTypes type, string param) {
            string[] split = param.Split(' ');
            // split[1] must be exactly three characters. The first character is dropped and the
            // last two form the code, so "121" gives the code "21".
            if (split.Length < 2 || split[1].Length != 3) {
                return;
            }
            // ShowError is cleared only for codes 25, 44 and 45, whose own line replaces the
            // generic hub text.
            bool ShowError = true;
            string Code = split[1].Substring(1);
            string FC = "";
            string TL = "";
            string FL = "";
            // Flags start at index 3 because index 1 holds the code and index 2 holds the message
            // text. Each flag is a two-letter header plus a body, for example "TL600" gives TL
            // "600".
            for (int i = 3; i < split.Length; i++) {
                if (split[i].Length < 2) {
                    continue;
                }
                string Header = split[i].Substring(0, 2);
                string Body = split[i].Substring(2);
                switch (Header) {
                    case "FC":
                        FC = Body;
                        break;
                    case "TL":
                        TL = Body;
                        break;
                    case "FL":
                        FL = Body;
                        break;
                    default:
                        break;
                }
            }
            // Codes 00, 10, 11 and any unlisted code take no action of their own and still get the
            // generic message line below.
            switch (Code) {
                case "00": /* Generic*/
                case "10": /* Hub generic*/
                case "11": /* Hub Full*/
                    break;
                case "21": /* nick invalid */
                case "22": /* nick taken */
                case "23": /* wrong password: the hub ends the session, and reconnecting would only send it again */
                    con.Disconnect();
                    break;
                case "25": /* login error */
                    ShowError = false;
                    con.EnterInMain("*** Access denied to: " + FC);
                    break;
                case "32": /* Temporary banned */
                    con.EnterInMain("*** You are temporary banned for " + TL + " seconds.");
                    break;
                case "43": /* required INF field missing: the hub refuses this INF, which a reconnect would only send again */
                    con.EnterInMain("*** Required INF field missing/bad. This field:" + FL);
                    con.Disconnect();
                    break;
                case "44": /* inf state */
                    ShowError = false;
                    con.EnterInMain("*** Invalid state in command: " + FC);
                    break;
                case "45": /* missing features */
                    ShowError = false;
                    con.EnterInMain("*** Required feature missing: " + FC);
                    break;
                default:
                    break;
            }
            // This check comes after the switch. A status that carries only a code can therefore
            // still disconnect or print its own line, but it gets no generic text.
            if (split.Length < 3) return;
            if (ShowError) {
                con.EnterInMain("*** Error Message from hub: " + ADC_General.FormatIncommingMessage(split[2]));
            }
        }

        /// <summary>
        /// Support lets us know which commands the hub supports
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void SUP(Connection con, ADC_General.MessageTypes type, string param) {
            string[] split = param.Split(' ');
            con.EnterInMain("*** Hub Supports: ");
            for (int i = 0; i < split.Length; i++) {
                // Entries shorter than three characters are skipped, which includes the empty
                // strings left by consecutive spaces.
                if (split[i].Length < 3) continue;
                con.EnterInMain("\t\t\t" + split[i]);
            }
        }

        /// <summary>
        /// This works basically like the LogedIn command in NMDC<p>
        /// SID lets us recieve the unique session user number
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void SID(Connection con, ADC_General.MessageTypes type, string param) {
            // The first character is dropped and the rest becomes con.SID. INF, MSG and QUI later
            // send or compare against this value.
            if (param.Length < 2) return;
            con.SID = param.Substring(1);
        }

        /// <summary>
        /// MSG are messages, recieved. What type depends only on the Type. <p>
        /// Messages can be from a Hub, from a specific user, a private message eg.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="type"></param>
        /// <param name="param"></param>
        public static void MSG(Connection con, ADC_General.MessageTypes type, string param) {
            // Zero means "no PM flag". This is safe because the scan starts at MessageStart, which
            // is at least 2, so index 0 can never be a flag position.
            int PMPos = 0;
            bool ChatType = false;
            bool myself = false;
            string username = "Hub";
            string message = param;

            string[] split = param.Split(' ');
            // The text field sits at MessageStart - 1. That is split[1] for most types, split[2]
            // for B (after the sender SID) and split[3] for D. The guard below makes sure that
            // index exists.
            int MessageStart = 2;
            if (ADC_General.MessageTypes.B.Equals(type)) { MessageStart = 3; }
            if (ADC_General.MessageTypes.D.Equals(type)) { MessageStart = 4; }
            if (split.Length < MessageStart) {
                return;
            }
            for (int i = MessageStart; i < split.Length; i++) {
                // If several PM flags appear, the last one wins. ME1 marks an action message,
                // which is shown as "*nick text" instead of "<nick> text".
                if (split[i].StartsWith("PM")) { PMPos = i; continue; }
                if (split[i].Equals("ME1")) { ChatType = true; continue; }
            }
            message = split[MessageStart - 1];
            message = ADC_General.FormatIncommingMessage(message);

            User user;
            /* Hub messages (0) or Broadcast chat messages*/
            if (PMPos == 0) {
                // When getUser returns null, no name prefix is added and the unescaped text is
                // shown as it stands.
                user = con.hubgui.getUser(split[1]);
            } else {
                /* PM messages (!0)*/
                string UserSID = split[PMPos].Substring(2);
                if (con.SID.Equals(UserSID)) {
                    myself = true;
                    UserSID = split[2];
                }
                user = con.hubgui.getUser(UserSID);
            }
            if (user != null) {
                if (myself) {
                    username = con.YourNick;
                } else {
                    username = user.UserName;
                }
                if (ChatType) {
                    message = "*" + username + " " + message;
                } else {
                    message = "<" + username + "> " + message;
                }
            }
            // Non-direct messages always go to the main chat. Direct messages become PMs only when
            // the user is known, and are otherwise dropped.
            if (!ADC_General.MessageTypes.D.Equals(type)) {
                con.EnterInMain(message);
            } else if (user != null) {
                con.AddPM(user.UserName, user.ID, message);
            }
        }
        
        /// <summary>
        /// INF informs about a lot of details, most important is hub topic and a user recieve.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="type"></param>
        /// <param name="param"></param>
        public static void INF(Connection con, ADC_General.MessageTypes type, string param) {
            string[] split = param.Split(' ');
            switch (type) {
                case ADC_General.MessageTypes.I:
                    // The hub's info line is answered by sending our full BINF before the hub
                    // fields are read.
                    ADC_sendprotocol.INF(con, ADC_General.INFTypes.ALL);
                    for (int i = 0; i < split.Length; i++) {
                        // Fields need at least three characters, so a DE with an empty body never
                        // clears the topic.
                        if (split[i].Length >= 3) {
                            string Header = split[i].Substring(0, 2);
                            string Body = split[i].Substring(2);
                            Body = ADC_General.FormatIncommingMessage(Body);
                            switch (Header) {
                                case "DE":
                                    con.hubgui.setTopic(Body);
                                    break;
                            }
                        }
                    }
                    break;
                case ADC_General.MessageTypes.B:
                    // A user BINF needs at least a SID at split[1] and one field at split[2].
                    if (split.Length < 3) {
                        return;
                    }

                    UserInfo info = new UserInfo();
                    info.taginfo = new TagInfo(true);
                    info.SID = split[1];

                    for (int i = 2; i < split.Length; i++) {
                        // Unlike the hub branch, fields of only two characters are accepted here,
                        // so an empty body sets that value to an empty string.
                        if (split[i].Length >= 2) {
                            string Header = split[i].Substring(0, 2);
                            string Body = split[i].Substring(2);
                            Body = ADC_General.FormatIncommingMessage(Body);
                            System.Console.WriteLine("Key: " + Header + ", Value: " + Body);
                            switch (Header) {
                                case "ID":
                                    info.CID = Body;
                                    break;
                                // I4 and I6 both write info.IP, so whichever appears later in the
                                // line wins.
                                case "I4":
                                    info.IP = Body;
                                    break;
                                case "I6":
                                    info.IP = Body;
                                    break;
                                case "SS":
                                    info.Share = Body;
                                    break;
                                case "SL":
                                    // Numeric fields fall back to 0 when parsing fails. For
                                    // example, "SLx" gives 0 slots.
                                    try {
                                        info.taginfo.Slots = Int32.Parse(Body);
                                    } catch (Exception) {
                                        info.taginfo.Slots = 0;
                                    }
                                    break;
                                case "EM":
                                    info.Email = Body;
                                    break;
                                case "HN":
                                    try {
                                        info.taginfo.Normal = Int32.Parse(Body);
                                    } catch (Exception) {
                                        info.taginfo.Normal = 0;
                                    }
                                    break;
                                case "HR":
                                    try {
                                        info.taginfo.Regged = Int32.Parse(Body);
                                    } catch (Exception) {
                                        info.taginfo.Regged = 0;
                                    }
                                    break;
                                case "HO":
                                    try {
                                        info.taginfo.OP = Int32.Parse(Body);
                                    } catch (Exception) {
                                        info.taginfo.OP = 0;
                                    }
                                    break;
                                case "OP":
                                    // Operator status is set only by a body of exactly "1".
                                    info.OP = Body == "1";
                                    break;
                                case "NI":
                                    info.UserName = Body;
                                    break;
                                case "VE":
                                    info.taginfo.Version = Body;
                                    break;
                                case "DE":
                                    info.Description = Body;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // One user is inserted per BINF, carrying only the fields that arrived; all
                    // others keep their defaults.
                    con.insertNormalUser(info);
                    break;
            }
        }

        /// <summary>
        /// Quit lets us recieve a notification if we get kicked or banned
        /// or even if somebody quit.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="command"></param>
        public static void QUI(Connection con, ADC_General.MessageTypes type, string param) {
            if (!ADC_General.MessageTypes.I.Equals(type)) {
                return;
            }
            string[] split = param.Split(' ');
            if (split.Length < 2) {
                return;
            }
            // A SID other than ours means another user left, so that user is removed by SID. Only
            // a QUI for our own SID is read for a reason.
            if (!con.SID.Equals(split[1])) {
                con.RemoveUser(split[1]);
                return;
            }
            for (int i = 2; i < split.Length; i++) {
                if (split[i].Length >= 3) {
                    string Header = split[i].Substring(0, 2);
                    string Body = split[i].Substring(2);
                    Body = ADC_General.FormatIncommingMessage(Body);
                    switch (Header) {
                        // The ID body is the SID of the kicking user. It is shown by name when
                        // known, and the raw SID is always appended in parentheses.
                        case "ID": {
                                string name = Body;
                                User user = con.hubgui.getUser(Body);
                                if (user != null) {
                                    name = user.UserName;
                                }
                                con.EnterInMain("*** Kicked by: " + name + " (" + Body + ")");
                                break;
                            }
                        case "TL":
                            int time = 0;
                            try {
                                // A TL of -1 means a permanent ban; any other number is shown as
                                // seconds. A body that does not parse prints nothing.
                                time = Int32.Parse(Body);
                                if (time == -1) {
                                    con.EnterInMain("*** You are permanently banned from hub");
                                } else {
                                    con.EnterInMain("*** You are temporarly banned for " + time.ToString() + " seconds.");
                                }
                            } catch (Exception) { }
                            break;
                        case "MS":
                            con.EnterInMain(Body);
                            break;
                        case "RD": {
                                // The URL is stored before either branch, so a later /follow can
                                // use it. Only the exact string "True" enables the automatic
                                // follow.
                                string AutoFollow = Settings.Setting.get(Settings.Setting.SETTINGS.ADVANCED, "Auto Follow Redirects");
                                con.FollowRedirectURL = Body;
                                if (AutoFollow.Equals("True")) {
                                    con.FollowRedirect();
                                } else {
                                    con.EnterInMain("*** Type /follow to connect to " + con.FollowRedirectURL);
                                }
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
        }
    }
}
