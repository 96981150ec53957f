/*
 * Holds the state of one update download: the source URL, a file name taken from the URL's last
 * path segment, a NewName for the temporary archive, and a STATUS set by the caller. The URL and
 * name are fixed at construction; only STATUS and NewName change afterwards.
 */
using System;

namespace QUARATRO.Update {
    /// <summary>
    /// Holder class for UpdateFiles. Class holds information which is relevant for the current downloaded updated file.
    /// </summary>
    public class UpdateFile {
        /// <summary>
        /// This stays at the enum's default value until a caller sets STATUS.
        /// </summary>
        private UpdateManager.STATUS_UPDATEFILE status;
        private string url = "";
        private string name = "";
        private string newname = "";

        /// <summary>
        /// Contructor for the UpdateFile, need an URL. It calculates a name from the url, which gets filled into name<p>
        /// Name is used for containing a full or partially updated unpacked file
        /// </summary>
        /// <param name="inurl">URL in the format like http://server/file.zip</param>
        public UpdateFile(string inurl) {
            // A null or empty URL is rejected with NullReferenceException before any parsing.
            if (inurl == null || inurl.Length == 0) {
                throw new NullReferenceException("URL are not valid");
            }
            url = inurl;
            // This local shadows the field and is copied into it only after the name has been cut
            // out.
            string name = url;
            int pos = 0;
            if ((pos = name.LastIndexOf('/')) > 0) {
                pos++;
                name = name.Substring(pos, name.Length - pos);
            } else {
                throw new FormatException("URL are not valid to create Filename from");
            }
            this.name = name;
        }

        /// <summary>
        /// Status variable, informs about the current status of the downloaded file.
        /// </summary>
        public UpdateManager.STATUS_UPDATEFILE STATUS {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Gets the name, which is mainly used for referring to the already partially downloaded file.
        /// </summary>
        public string Name {
            get { return name; }
        }

        /// <summary>
        /// Newname is a value called for the temporary downloaded zip file, which is going to be extracted.
        /// </summary>
        public string NewName {
            get { return newname; }
            set { newname = value; }
        }

        /// <summary>
        /// Gets the URL.
        /// </summary>
        public string URL {
            get { return url; }
        }
    }
}
