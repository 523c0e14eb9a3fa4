/*
 * Keeps a history of uploads as XML: ucUpload is one entry of free-form strings, ucUploadHistory
 * holds the list, and ucUploadLog reads the whole list from a file or writes it back with
 * XmlSerializer. The strings are stored as set, with no checking or formatting.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace SELNOVIA.Upload
{
    [XmlRoot(Namespace = "http://www.torneno.com")]
    [System.Serializable]
    public class ucUpload
    {
        private string _CurrentVersion;
        private string _UpdatedVersion;
        private string _Date;
        private string _Time;
        private string _User;
        private string _Mode;

        public string CurrentVersion
        {
            get { return _CurrentVersion; }
            set { _CurrentVersion = value; }
        }

        public string UpdatedVersion
        {
            get { return _UpdatedVersion; }
            set { _UpdatedVersion = value; }
        }

        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public string Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public string User
        {
            get { return _User; }
            set { _User = value; }
        }

        public string Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }
    }

    public class ucUploadHistory
    {
        private List<ucUpload> _Uploads;

        public List<ucUpload> Uploads
        {
            get { return _Uploads; }
            set { _Uploads = value; }
        }

        /// <summary>
        /// Starts with an empty list, so a new log can be filled and saved without loading first.
        /// </summary>
        public ucUploadHistory()
        {
            _Uploads = new List<ucUpload>();
        }
    }

    public class ucUploadLog
    {
        public ucUploadHistory myHistory;

        public ucUploadLog()
        {
            myHistory = new ucUploadHistory();
        }

        /// <summary>
        /// Replaces myHistory with the file's contents; a missing file or malformed XML throws
        /// before the assignment and leaves the current history in place.
        /// </summary>
        public void DeserializeFileToActiveStage(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ucUploadHistory));
            using (TextReader reader = new StreamReader(filename))
            {
                myHistory = (ucUploadHistory)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Writes the whole history, replacing any existing file of that name.
        /// </summary>
        public void SerializeActiveStageToFile(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ucUploadHistory));
            using (TextWriter writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, myHistory);
            }
        }
    }
}
