using System;
using System.IO;
using QUARATRO.HubConnection;
using QUARATRO.Settings;

namespace QUARATRO.FileTransfers
{
    /// <summary>
    /// Handles the NMDC commands a peer sends on an upload. args are the parameters split on
    /// spaces, args[0] being empty.
    /// </summary>
    public class filetransferprotocol_NMDC_Recieve
    {
        public static void MyNick(Transfer transfer, string[] args)
        {
            if (args.Length < 2)
                return;
            transfer.User = transfer.Hub.getUser(args[1]);
        }

        /// <summary>
        /// Answers the peer's lock with our supports, our direction and the key, in one send.
        /// </summary>
        public static void Lock(Transfer transfer, string command)
        {
            transfer.RandomNum = new Random().Next(32767);
            transfer.Send(NMDC_sendprotocol.Supports() + "$Direction Upload " + transfer.RandomNum + "|" + NMDC_recieveprotocol.Lock(command));
        }

        public static void Supports(Transfer transfer, string[] args)
        {
            string[] supports = new string[Math.Max(args.Length - 1, 0)];
            Array.Copy(args, 1, supports, 0, supports.Length);
            transfer.Supports = supports;
        }

        public static void Direction(Transfer transfer, string[] args)
        {
            int number;
            if (args.Length >= 3 && Int32.TryParse(args[2], out number))
                transfer.OthersRandomNum = number;
        }

        /// <summary>
        /// The peer's key must be the one for the lock Transfer.Connect sent; another ends the
        /// transfer.
        /// </summary>
        public static void Key(Transfer transfer, string[] args)
        {
            string key = "$Key " + String.Join(" ", args, 1, args.Length - 1) + "|";
            if (!key.Equals(NMDC_recieveprotocol.Lock("$Lock " + Transfer.LOCK)))
            {
                transfer.Valid = false;
                transfer.Disconnect();
            }
        }

        /// <summary>
        /// $Get path$offset, the offset counted from 1.
        /// </summary>
        public static void Get(Transfer transfer, string[] args)
        {
            string request = String.Join(" ", args, 1, args.Length - 1);
            int dollar = request.LastIndexOf('$');
            long offset;
            string path = dollar == -1 ? null : SharedPath(request.Substring(0, dollar));
            if (path == null || !Int64.TryParse(request.Substring(dollar + 1), out offset))
            {
                transfer.Send("$Error File Not Available|");
                return;
            }
            File file = new File();
            file.LocalPath = path;
            file.StartPoint = Math.Max(offset - 1, 0);
            transfer.file = file;
            transfer.Send("$FileLength " + new FileInfo(path).Length + "|");
        }

        public static void Send(Transfer transfer, string[] args)
        {
            transfer.SendFile(Transfer.SendTypes.NMDC_Send);
        }

        /// <summary>
        /// $UGetBlock start bytes path; bytes -1 means to the end.
        /// </summary>
        public static void UGetBlock(Transfer transfer, string[] args)
        {
            long start, bytes;
            string path = args.Length < 4 ? null : SharedPath(String.Join(" ", args, 3, args.Length - 3));
            if (path == null || !Int64.TryParse(args[1], out start) || !Int64.TryParse(args[2], out bytes))
            {
                transfer.Send("$Failed File Not Available|");
                return;
            }
            long left = Math.Max(new FileInfo(path).Length - start, 0);
            File file = new File();
            file.LocalPath = path;
            file.StartPoint = start;
            file.EndPoint = (bytes < 0 || bytes > left) ? 0 : bytes;
            transfer.file = file;
            transfer.Send("$Sending " + (file.EndPoint == 0 ? left : bytes) + "|");
            transfer.SendFile(Transfer.SendTypes.NMDC_Sending);
        }

        /// <summary>
        /// The full path of a requested file under the General "Shared Folder", or null when nothing
        /// is shared, the file does not exist or the path leads out of the folder.
        /// </summary>
        private static string SharedPath(string name)
        {
            string folder = Setting.get(Setting.SETTINGS.GENERAL, "Shared Folder");
            if (folder.Length == 0)
                return null;
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(root, name.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar)));
            if (!path.StartsWith(root) || !System.IO.File.Exists(path))
                return null;
            return path;
        }
    }
}
