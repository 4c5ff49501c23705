/*
 * Holds an entry's shared data (drive, path, file flag, checksum, UID and deleted flag), each a
 * plain property over a private field with no validation.
 */
namespace MyDriveCore
{
    public class Entry
    {
        private Drive _drive;
        public Drive Drive
        {
            get { return _drive; }
            set { _drive = value; }
        }

        private string _path;
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        private bool _isFile;
        public bool IsFile
        {
            get { return _isFile; }
            set { _isFile = value; }
        }

        /// <summary>
        /// Stored as given; nothing here checks the checksum against the path or IsFile.
        /// </summary>
        private string _checksum;
        public string Checksum
        {
            get { return _checksum; }
            set { _checksum = value; }
        }

        private long _UID;
        public long UID
        {
            get { return _UID; }
            set { _UID = value; }
        }
        
        /// <summary>
        /// Only a flag; setting it changes no other member.
        /// </summary>
        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }
    }
}
