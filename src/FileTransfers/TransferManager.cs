using System.Collections;
using System.Threading;

namespace QUARATRO.FileTransfers
{
    /// <summary>
    /// Keeps the open transfers.
    /// </summary>
    public class TransferManager
    {
        private static ArrayList transfers = new ArrayList();

        /// <summary>
        /// Keeps the transfer and connects it on a thread of its own, since Connect waits up to
        /// ten seconds for the peer.
        /// </summary>
        public static void AddConnection(Transfer transfer)
        {
            lock (transfers)
            {
                transfers.Add(transfer);
            }
            Thread connect = new Thread(new ThreadStart(transfer.Connect));
            connect.IsBackground = true;
            connect.Start();
        }

        public static void RemoveConnection(Transfer transfer)
        {
            lock (transfers)
            {
                transfers.Remove(transfer);
            }
        }
    }
}
