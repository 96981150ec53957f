using System.Drawing;
using System.Windows.Forms;

namespace QUARATRO.GUI
{
    /// <summary>
    /// The program's image lists. There is no art: every image is a blank placeholder made here.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Index of a user's image in UserImageList; OPPos is an operator's.
        /// </summary>
        public static int UserPos = 0;
        public static int OPPos = 1;
        /// <summary>
        /// Index of a message entry's image; +1 is unread main chat and +2 an unread private
        /// message.
        /// </summary>
        public static int MessagePos = 2;

        private static ImageList userimagelist;
        private static ImageList windowimagelist;

        /// <summary>
        /// Images of the hub user list.
        /// </summary>
        public static ImageList UserImageList
        {
            get
            {
                if (userimagelist == null)
                    userimagelist = Blank(MessagePos + 3);
                return userimagelist;
            }
        }

        /// <summary>
        /// Images of the window-bar buttons: hubs 0 to 3 (by unread chat and messages), favourites
        /// 3, settings 13.
        /// </summary>
        public static ImageList WindowImageList
        {
            get
            {
                if (windowimagelist == null)
                    windowimagelist = Blank(14);
                return windowimagelist;
            }
        }

        private static ImageList Blank(int count)
        {
            ImageList list = new ImageList();
            list.ImageSize = new Size(16, 16);
            for (int i = 0; i < count; i++)
                list.Images.Add(new Bitmap(16, 16));
            return list;
        }
    }
}
