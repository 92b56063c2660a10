/*
 * Describes an update entry: a title, a numeric version with a derived dotted text form, a
 * description, a force flag, a package id and a download address. Setting Version rewrites
 * VersionString, overwriting any value assigned to VersionString directly.
 */
namespace AccSer.Models
{
    public class UpdateModel : ModelBase
    {
        #region Fields
        private string _Title;
        private int _Version;
        private string _VersionString;
        private string _Description;
        private bool _HasForce;

        #endregion

        #region Properties
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged("Title"); } }

        public int Version
        {
            get
            {
                return _Version;
            }

            // Zero gives the placeholder text. Any other value is padded on the right with zeros
            // to four characters and split two, one, one: 1234 becomes 12.3.4, and 5 becomes 5000
            // and then 50.0.0. Only the first four characters are used.
            set
            {
                _Version = value;
                if (value == 0)
                {
                    VersionString = "????";
                }
                else
                {
                    string Version = value.ToString();
                    while (Version.Length < 4)
                    {
                        Version += "0";
                    }
                    // Calling ToString on the second char makes the first + a string
                    // concatenation; adding two chars would produce a number instead.
                    VersionString = Version[0] + Version[1].ToString() + "." + Version[2] + "." + Version[3];
                }
                // VersionString's notice is raised before this one, because its setter runs first.
                RaisePropertyChanged("Version");
            }
        }
        public string VersionString { get => _VersionString; set { _VersionString = value; RaisePropertyChanged("VersionString"); } }

        public string Description { get => _Description; set { _Description = value; RaisePropertyChanged("Description"); } }
        public bool HasForce { get => _HasForce; set { _HasForce = value; RaisePropertyChanged("HasForce"); } }
        /// <summary>
        /// PackId and DownloadUrl are auto-properties, so changing them raises no notice.
        /// </summary>
        public string PackId { get; set; }
        public string DownloadUrl { get; set; }

        #endregion

        #region Motheds

        #endregion
    }
}
