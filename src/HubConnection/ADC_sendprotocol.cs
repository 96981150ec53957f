/*
 * Builds and sends outgoing ADC commands over a Connection: the HSUP handshake, the HPAS password
 * answer and our BINF info line. PAS(con) is the path taken after the receive side stores a GPA.
 * It hashes the stored password together with the decoded GPA bytes and sends the Base32 result.
 * The three-argument PAS can instead return that line when it is given a null connection. Every
 * command ends with "\n".
 */
#region

using System;
using System.Text;

#endregion

namespace QUARATRO.HubConnection {
    /// <summary>
    /// Class for handeling all ADC sendprotocol stuff
    /// </summary>
    public class ADC_sendprotocol {
        /// <summary>
        /// Sends HSUP for connection, which is the connection setup command
        /// </summary>
        /// <param name="con"></param>
        public static void HSUP(Connection con) {
            con.Send("HSUP ADBAS0\n");
        }

        /// <summary>
        /// Pass, GPA call, calculates the hash and sends password to hub.
        /// </summary>
        /// <param name="con"></param>
        public static void PAS(Connection con) {
            // This overload uses con.YourPass and the con.GPA that the GPA handler stored just
            // before calling it.
            PAS(con, con.YourPass, con.GPA);
        }
        /// <summary>
        /// Returns Pass
        /// </summary>
        /// <param name="con"></param>
        /// <returns>HPAS string</returns>
        public static string PAS(Connection con, string password, string GPA) {
            /* Check if we have a password*/
            if (password.Length != 0) {
                // The Tiger digest covers the UTF-8 password bytes followed by the Base32-decoded
                // GPA bytes. Swapping the two Update calls would give a different hash.
                TTH.Tiger tstep = new TTH.Tiger();
                tstep.Initialize();
                byte[] Password = System.Text.UTF8Encoding.UTF8.GetBytes(password);

                /* GetPass from hub is a number of "random" bytes, binary expressed. */
                byte[] GPABytes = Util.Base32.Decode(GPA);

                tstep.Update(Password, 0, Password.Length);
                tstep.Update(GPABytes, 0, GPABytes.Length);
                byte[] HashResult = tstep.Final();

                /* Encode it in Base32 as well.. */
                string hash = Util.Base32.Encode(HashResult);
                // With a connection, the line is sent, ChangeRegMode(1) is called and null is
                // returned. Without one, the line is returned and nothing is sent.
                if (!Equals(con, null)) {
                    con.Send("HPAS " + hash + "\n");
                    con.ChangeRegMode(1);
                } else {
                    return "HPAS " + hash + "\n";
                }
            } else {
                //gui related pass message (bring up a dialog asking for the password!)
                if (!Equals(con, null)) {
                    // With no password stored, nothing is sent. The main chat input is prefilled
                    // with "/pass " for the user to complete, and null is returned.
                    con.hubgui.MainChat.setSendText("/pass ");
                }
            }
            return null;
        }

        /// <summary>
        /// Gets called by the INF command. It sends out an info with the requested information in output <p>
        /// INF enum indication the information to appear in the sent info <p>
        /// SHARE is share from share file <p>
        /// HUBCOUNT_<type> is information about the hubcount, normal are number of normal users<p>
        /// ALL is all of them
        /// </summary>
        /// <param name="con">Connect</param>
        /// <param name="output">Enum indicating information</param>
        public static void INF(Connection con, ADC_General.INFTypes output) {
            StringBuilder str = new StringBuilder();
            // Every BINF starts with our SID, so con.SID must already be set.
            str.Append("BINF " + con.SID);
            if (ADC_General.INFTypes.ALL.Equals(output)) {
                str.Append(" ID" + Settings.Setting.CID);
                str.Append(" PD" + Settings.Setting.PID);
                str.Append(" DE" + HubConnection.ADC_General.FormatOutgoingMessage( con.YourDesc));
            }
            // Any HUBCOUNT value appends all three counts, HN, HO and HR, not only the one it
            // names.
            if (ADC_General.INFTypes.ALL.Equals(output) ||
                ADC_General.INFTypes.HUBCOUNT.Equals(output) ||
                ADC_General.INFTypes.HUBCOUNT_NORMAL.Equals(output) ||
                ADC_General.INFTypes.HUBCOUNT_REGGED.Equals(output) ||
                ADC_General.INFTypes.HUBCOUNT_OP.Equals(output)) {
                str.Append(" HN" + Settings.Setting.HUBCOUNT_NORMAL.ToString());
                str.Append(" HO" + Settings.Setting.HUBCOUNT_OP.ToString());
                str.Append(" HR" + Settings.Setting.HUBCOUNT_REGGED.ToString());
            }
            if (ADC_General.INFTypes.ALL.Equals(output)) {
                // ALL adds a fixed I4 address and zero slots, files and share. The nick is escaped
                // so that a space cannot split the field. The version joins the client name and
                // version with the escaped "\s" so that VE stays one field.
                str.Append(" I40.0.0.0");
                str.Append(" NI" + HubConnection.ADC_General.FormatOutgoingMessage(con.YourNick));
                str.Append(" SL0");
                str.Append(" SF0");
                str.Append(" SS0");
                str.Append(" VE" + Settings.Setting.CLIENTNAME + "\\s" + Settings.Setting.VERSIONSTRING);
            }
            con.Send(str.ToString() + "\n");
        }
    }
}
