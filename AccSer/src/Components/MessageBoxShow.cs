/*
 * Puts static message helpers on an interface and defines a bindable model for dialog state. Each
 * static helper passes its arguments to the matching Helper.StringHelper method.
 * WpfErrorDialogModel holds the title, message, button captions, dialog type and flags, and raises
 * a change notification from each setter.
 */
namespace AccSer.Components
{
    /// <summary>
    /// Because the members are static interface methods, callers use IMessageBoxShow.ShowError and
    /// so on without any instance, and implementers only supply Model.
    /// </summary>
    public interface IMessageBoxShow
    {
        WpfErrorDialogModel Model { get; set; }

        public static void ShowError(string description, string title="")
        {
            Helper.StringHelper.ShowError(description, title);
        }
        public static void ShowWarning(string description, string title="")
        {
            Helper.StringHelper.ShowWarning(description, title);
        }
        public static void ShowCongratulations(string description, string title="")
        {
            Helper.StringHelper.ShowCongratulations(description, title);
        }
        /// <summary>
        /// Returns the bool from StringHelper.ShowYesNo unchanged. When no captions are given, the
        /// built-in default literals are used.
        /// </summary>
        public static bool ShowYesNo(string description, string title="", string yesButton="تایید", string noButton="انصراف")
        {
            return Helper.StringHelper.ShowYesNo(description, title, yesButton, noButton);
        }
    }

    /// <summary>
    /// Each setter raises PropertyChanged even when the value is unchanged. The property name is a
    /// string literal, so renaming a property also means renaming that string.
    /// </summary>
    public class WpfErrorDialogModel : Helper.NotifyPropertyChangedHandler
    {
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; RaisePropertyChanged("Title"); }
        }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; RaisePropertyChanged("Message"); }
        }

        private string _YesButton;
        public string YesButton
        {
            get { return _YesButton; }
            set { _YesButton = value; RaisePropertyChanged("YesButton"); }
        }
        private string _NoButton;
        public string NoButton
        {
            get { return _NoButton; }
            set { _NoButton = value; RaisePropertyChanged("NoButton"); }
        }

        /// <summary>
        /// ErrorType and the IsWarning, IsCongratulation and IsYesNo flags are set on their own,
        /// and nothing here keeps them consistent.
        /// </summary>
        private WpfErrorDialogModelErrorType _ErrorType;
        public WpfErrorDialogModelErrorType ErrorType
        {
            get { return _ErrorType; }
            set { _ErrorType = value; RaisePropertyChanged("ErrorType"); }
        }

        private bool _IsWarning;
        public bool IsWarning
        {
            get { return _IsWarning; }
            set { _IsWarning = value; RaisePropertyChanged("IsWarning"); }
        }

        private bool _IsCongratulation;
        public bool IsCongratulation
        {
            get { return _IsCongratulation; }
            set { _IsCongratulation = value; RaisePropertyChanged("IsCongratulation"); }
        }

        private bool _IsYesNo;
        public bool IsYesNo
        {
            get { return _IsYesNo; }
            set { _IsYesNo = value; RaisePropertyChanged("IsYesNo"); }
        }





    }
}
