/*
 * Bindable update description whose Version setter also builds the display string VersionString.
 */
using System;

namespace ClientUpdator.Models
{
    public class UpdateModel : ModelBase 
    {
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value;
                RaisePropertyChanged("Title");
            }
        }
        private int _Version;

        public int Version
        {
            get { return _Version; }
            set { 
                if (value == 0) 
                { 
                    this.VersionString = "????";
                }
                _Version = value;
                var tempVersion = value.ToString();
                // Pads on the right to four digits and formats them as two, one and one. For
                // example, 1234 gives 12.3.4, and 15 becomes "1500", which gives 15.0.0. Digits
                // past the fourth are dropped, so 12345 also gives 12.3.4.
                while (tempVersion.Length < 4) { tempVersion += "0"; }
                this.VersionString = tempVersion[0].ToString() + tempVersion[1].ToString() + "." + tempVersion[2].ToString() + "." + tempVersion[3].ToString();
                RaisePropertyChanged("Version");
            }
        }
        /// <summary>
        /// Can also be set directly; such a value stays until Version is next assigned.
        /// </summary>
        private string _VersionString;

        public string VersionString
        {
            get { return _VersionString; }
            set { _VersionString = value;
                RaisePropertyChanged("VersionString");
            }
        }
        private string _Description;

        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                RaisePropertyChanged("Description");
            }
        }
        /// <summary>
        /// PackId and DownloadUrl are plain auto-properties and raise no notification.
        /// </summary>
        public string PackId { get; set; }
        public string DownloadUrl { get; set; }

        private bool _HasForce;

        public bool HasForce
        {
            get { return _HasForce; }
            set { _HasForce = value;
                RaisePropertyChanged("HasForce");
            }
        }

    }
}
