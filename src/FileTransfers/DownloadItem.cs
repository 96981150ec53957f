/*
 * An empty ListViewItem subclass whose constructor adds no behaviour.
 */
using System.Windows.Forms;

namespace QUARATRO.FileTransfers
{
    class DownloadItem : ListViewItem
    {
        public DownloadItem()
        {
        }
    }
}
