/*
 * Escapes and unescapes free text for ADC commands, and names the INF field groups and
 * message-type letters that the ADC send and receive handlers switch on. Fields in an ADC command
 * are separated by single spaces, so FormatOutgoingMessage turns text into one field before it is
 * appended. FormatIncommingMessage reverses that when bodies are read back. The two must stay
 * exact inverses, or names and chat text change on a round trip.
 */
using System;

namespace QUARATRO.HubConnection {
    /// <summary>
    /// General Class for ADC information, which is not dependant on the connections or protocol commands
    /// </summary>
    public class ADC_General {
        /// <summary>
        /// INF Types, which can be send in outgoing commands.
        /// </summary>
        public enum INFTypes {
            /// <summary>
            /// ALL selects every field group in ADC_sendprotocol.INF. Each HUBCOUNT value selects
            /// the same three hub counts.
            /// </summary>
            ALL,
            SHARE,
            HUBCOUNT,
            HUBCOUNT_NORMAL,
            HUBCOUNT_REGGED,
            HUBCOUNT_OP
        }
        /// <summary>
        /// Message types recieved from the hub
        /// </summary>
        public enum MessageTypes {
            B, /* Broadcast */
            C, /* Client to Client */
            D, /* Direct */
            F, /* Feature Cast */
            H, /* Hub message */
            I, /* Info */
            U
        }

        /// <summary>
        /// Formats text for outgoing messages so that whitespace are removed.
        /// </summary>
        /// <param name="message">Message to be formatted</param>
        /// <returns>Formatted message without whitespaces</returns>
        public static string FormatOutgoingMessage(string message) {
            // Backslashes must be doubled first. Otherwise the escapes added below would be
            // doubled too: "a b" would become "a\\sb", which decodes back to "a\sb".
            message = message.Replace("\\", "\\\\");
            message = message.Replace(" ", "\\s");
            message = message.Replace("\n", "\\n");
            return message;
        }

        /// <summary>
        /// Formats text for incomming messages so that whitespaces are translated back to normal readable format
        /// </summary>
        /// <param name="message">Message to be readable</param>
        /// <returns>Formatted message which is readable</returns>
        public static string FormatIncommingMessage(string message) {
            // One pass, so the backslash of an escaped "\\" never starts another escape.
            return System.Text.RegularExpressions.Regex.Replace(message, "\\\\[\\\\sn]", m => m.Value == "\\s" ? " " : m.Value == "\\n" ? "\n" : "\\");
        }
    }
}
