/*
 * Builds outgoing NMDC command strings, each ending in "|", for the caller to send; none of these
 * methods sends anything itself. MyINFO takes the version and hub counts from settings and the
 * nick, description and connection from the Connection.
 */
#region


#endregion

namespace QUARATRO.HubConnection {
    /// <summary>
    /// Class handeling all NMDC sendprotocol stuff
    /// </summary>
    public class NMDC_sendprotocol {
        /// <summary>
        /// Returns The advanced supports, which this client supports for now.
        /// </summary>
        /// <returns>$Supports string</returns>
        public static string Supports() {
            return "$Supports NoHello GetINFO |";
        }

        /// <summary>
        /// Returns Validatenick for connection, username is the nicket wish to recieve
        /// </summary>
        /// <param name="username">Nick</param>
        /// <returns>$ValidateNick string</returns>
        public static string ValidateNick(string username) {
            return "$ValidateNick " + username + "|";
        }

        /// <summary>
        /// Returns Myinfo for connection, using con as a reference
        /// </summary>
        /// <param name="con"></param>
        /// <returns>$Myinfo string</returns>
        public static string MyINFO(Connection con) {
            string version = "<QUARATRO V:";
            version += Settings.Setting.VERSIONSTRING;
            version += ",M:P,H:";
            version += Settings.Setting.HUBCOUNT_NORMAL.ToString() + "/";
            version += Settings.Setting.HUBCOUNT_REGGED.ToString() + "/";
            version += Settings.Setting.HUBCOUNT_OP.ToString();
            version += ",S:0>";
            // With nick "n", description "hi", version "1.0", counts 1/0/0 and connection "DSL",
            // the result is "$MyINFO $ALL n hi<QUARATRO V:1.0,M:P,H:1/0/0,S:0>$ $DSL\x01$$0$|".
            // That is the six-part layout NMDC_recieveprotocol.MyINFO splits. The tag always
            // advertises M:P with zero slots.
            string Myinfo = "$MyINFO $ALL " + con.user_name + " " + con.user_description + version + "$ $" + con.user_connection + "\x01$$0$|";
            return Myinfo;
        }
    }
}
