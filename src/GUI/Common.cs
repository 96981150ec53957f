/*
 * Declares delegate types: one returns a TabPage from two strings, the other handles a command
 * with its parameter and Message.
 */
using System.Windows.Forms;
using QUARATRO.Settings;


namespace QUARATRO.GUI {
    public delegate TabPage DelegateAdd(string username, string str);
    public delegate void DelegateProcessCommand(bool isMainChat, string command, string param, Message message);
}
