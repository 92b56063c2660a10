/*
 * Drives a busy and error overlay through bindable properties. ShowBusy sets a title, clears any
 * error, marks the indicator busy and wraps optional OK and Cancel callbacks in ButtonCommand
 * objects; each button is shown only when its callback was given. The IsBusy, HasError and
 * ErrorMessage setters keep ContentIsEnabled in step, so the content behind the overlay is enabled
 * only when the indicator is neither busy nor in error. IsBusyCollection acts as a lock: while it
 * is set, Dismiss returns without clearing anything, and only DismissCollection or ShowError
 * release it. ButtonCommand adapts an Action<object> to ICommand, and
 * IBusyIndicatorViewModel.CreateNew supplies this class as the default implementation.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ClientUpdator.Helper
{
    /// <summary>
    /// Backing-field setters raise PropertyChanged even when the value is unchanged;
    /// IsBusyCollection is an auto-property and raises nothing.
    /// </summary>
    public class BusyIndicatorViewModel : NotifyPropertyChangedHandler, IBusyIndicatorViewModel
    {
        private bool _IsBusy;

        public BusyIndicatorViewModel()
        {

        }

        public bool IsBusy
        {
            get { return _IsBusy; }
            // Recomputing ContentIsEnabled here means every change to IsBusy also updates
            // enablement. For example, IsBusy = false while HasError is true still leaves
            // ContentIsEnabled false.
            set { _IsBusy = value;
                RaisePropertyChanged("IsBusy");
                this.ContentIsEnabled = !_IsBusy && !HasError;
            }
        }
        /// <summary>
        /// Starts true so the content is usable before any busy or error state has been set.
        /// </summary>
        private bool _ContentIsEnabled = true;

        public bool ContentIsEnabled
        {
            get { return _ContentIsEnabled; }
            set { _ContentIsEnabled = value;
                RaisePropertyChanged("ContentIsEnabled");
            }
        }

        private bool _HasError;

        public bool HasError
        {
            get { return _HasError; }
            set
            {
                _HasError = value;
                RaisePropertyChanged("HasError");
                // Entering the error state forces IsBusy off. That nested setter already
                // recomputes ContentIsEnabled with _HasError true, and the line below recomputes
                // it again for the false case.
                if (value)
                {
                    this.IsBusy = false;
                }
                this.ContentIsEnabled = !_IsBusy && !HasError;
            }
        }

        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; RaisePropertyChanged("Title"); }
        }
        private string _OkTitle;

        public string OkTitle
        {
            get { return _OkTitle; }
            set { _OkTitle = value; RaisePropertyChanged("OkTitle"); }
        }
        private string _CancelTitle;

        public string CancelTitle
        {
            get { return _CancelTitle; }
            set { _CancelTitle = value; RaisePropertyChanged("CancelTitle"); }
        }
        private string _ErrorMessage;

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                _ErrorMessage = value; RaisePropertyChanged("ErrorMessage");
                // Only a non-empty message turns the error state on. Assigning null or "" leaves
                // HasError as it was, so clearing an error also needs HasError = false, as Dismiss
                // does.
                if (!String.IsNullOrEmpty(value))
                {
                    this.HasError = true;
                }
            }
        }
        private ButtonCommand _ErrorCommand;

        public ButtonCommand ErrorCommand
        {
            get { return _ErrorCommand; }
            set { _ErrorCommand = value; RaisePropertyChanged("ErrorCommand"); }
        }

        private ButtonCommand _OkCommand;

        public ButtonCommand OkCommand
        {
            get { return _OkCommand; }
            set
            {
                _OkCommand = value;
                RaisePropertyChanged("OkCommand");
            }
        }

        private ButtonCommand _CancelCommand;

        public ButtonCommand CancelCommand
        {
            get { return _CancelCommand; }
            set
            {
                _CancelCommand = value;
                RaisePropertyChanged("CancelCommand");
            }
        }

        private void onErrorClick(object obj)
        {
            this.Title = "";
            this.ErrorMessage = "";
            this.IsBusy = false;
            this.HasError = false;
            this.ContentIsEnabled = !_IsBusy && !HasError;
        }

        private void onOkClick(object obj)
        {
            this.Title = "";
            this.ErrorMessage = "";
            this.IsBusy = false;
            this.HasError = false;
            this.ContentIsEnabled = !_IsBusy && !HasError;
        }

        /// <summary>
        /// The overloads chain down to the three-argument form, passing an empty title and null
        /// callbacks.
        /// </summary>
        public void ShowBusy()
        {
            ShowBusy("");
        }

        public void ShowBusy(String title)
        {
            ShowBusy(title, null);
        }

        public void ShowBusy(String title, Action<object> onOkClick)
        {
            ShowBusy(title, onOkClick, null);
        }

        /// <summary>
        /// HasError is cleared before IsBusy is set, so ContentIsEnabled ends up false whatever the
        /// earlier error state was.
        /// </summary>
        public void ShowBusy(String title, Action<object> onOkClick, Action<object> onCancelClick)
        {
            this.Title = title;
            this.HasError = false;
            this.IsBusy = true;

            // A null callback clears the matching command and collapses its button, so buttons
            // from an earlier ShowBusy call do not stay visible.
            if (onOkClick != null)
            {
                this.OkCommand = new ButtonCommand(onOkClick);
                this.OkCommandVisibility = Visibility.Visible;
            }
            else
            {
                this.OkCommand = null;
                this.OkCommandVisibility = Visibility.Collapsed;
            }

            if (onCancelClick != null)
            {
                this.CancelCommand = new ButtonCommand(onCancelClick);
                this.CancelCommandVisibility = Visibility.Visible;
            }
            else
            {
                this.CancelCommand = null;
                this.CancelCommandVisibility = Visibility.Collapsed;
            }
        }

        public void ShowError(string errorMessage)
        {
            ShowError(errorMessage, null);
        }
        /// <summary>
        /// Releases the collection lock so that a later Dismiss can run. ErrorCommand is created
        /// only when none exists yet, so a callback passed on a later call is not used once a
        /// command has been built. IsBusy is then cleared.
        /// </summary>
        public void ShowError(string errorMessage, Action<object> onErrorClick)
        {
            this.IsBusyCollection = false;
            if (_ErrorCommand == null)
            {
                _ErrorCommand = new ButtonCommand(onErrorClick);
            }
            this.IsBusy = false;
        }

        public void Dismiss()
        {
            // During a collection, plain Dismiss calls do nothing, so the individual steps cannot
            // close the indicator. DismissCollection clears the flag before calling Dismiss.
            if (IsBusyCollection)
                return;

            // Resets the progress count, busy state and error state, and collapses both buttons.
            // OkCommand and CancelCommand themselves stay assigned.
            this.CurrentItem = 0;
            this.IsBusy = false;
            this.ErrorMessage = "";
            this.HasError = false;
            this.OkCommandVisibility = Visibility.Collapsed;
            this.CancelCommandVisibility = Visibility.Collapsed;
        }

        public void SetTitle(string title)
        {
            this.Title = title;
        }

        public bool HasBusy()
        {
            return this.IsBusy;
        }

        /// <summary>
        /// The lock is set before ShowBusy, so any Dismiss called during the batch is ignored.
        /// </summary>
        public void ShowBusyCollection()
        {
            IsBusyCollection = true;
            ShowBusy();
        }

        public void DismissCollection()
        {
            IsBusyCollection = false;
            Dismiss();
        }

        public bool IsBusyCollection { get; set; }

        /// <summary>
        /// Defaults to 100. Dismiss resets CurrentItem to 0 but never changes TotalItems.
        /// </summary>
        private int _TotalItems = 100;

        public int TotalItems
        {
            get { return this._TotalItems; }
            set { _TotalItems = value; RaisePropertyChanged("TotalItems"); }
        }
        private int _CurrentItem;

        public int CurrentItem
        {
            get { return _CurrentItem; }
            set { _CurrentItem = value; RaisePropertyChanged("CurrentItem"); }
        }

        /// <summary>
        /// Visibility's zero value is Visible, so both buttons show until ShowBusy or Dismiss sets
        /// them.
        /// </summary>
        private Visibility _OkCommandVisibility;

        public Visibility OkCommandVisibility
        {
            get { return _OkCommandVisibility; }
            set { _OkCommandVisibility = value; RaisePropertyChanged("OkCommandVisibility"); }
        }
        private Visibility _CancelCommandVisibility;

        public Visibility CancelCommandVisibility
        {
            get { return _CancelCommandVisibility; }
            set { _CancelCommandVisibility = value; RaisePropertyChanged("CancelCommandVisibility"); }
        }

    }

    /// <summary>
    /// Exposes the indicator operations; IsBusy is the only bindable property included.
    /// </summary>
    public interface IBusyIndicatorViewModel
    {
        void ShowBusyCollection();
        void ShowBusy();

        void ShowBusy(String title);

        void ShowBusy(String title, Action<object> onOkClick);

        void ShowBusy(String title, Action<object> onOkClick, Action<object> onCancelClick);

        void ShowError(string errorMessage);
        void ShowError(string errorMessage, Action<object> onErrorClick);

        void Dismiss();

        void DismissCollection();

        void SetTitle(string title);

        bool IsBusy { get; set; }

        bool HasBusy();

        /// <summary>
        /// Each call returns a new, unshared instance; ButtonCommand.Progress uses it for lazy
        /// creation.
        /// </summary>
        public static IBusyIndicatorViewModel CreateNew()
        {
            return new BusyIndicatorViewModel();
        }
    }

    /// <summary>
    /// IsEnabled drives CanExecute, and changing it fires CanExecuteChanged so that bound controls
    /// query CanExecute again.
    /// </summary>
    public class ButtonCommand : ICommand
    {
        Action<object> _act;
        public event EventHandler CanExecuteChanged;
        public ButtonCommand(Action<object> action)
        {
            _act = action;
        }

        private bool _IsEnabled = true;

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value;
                if (CanExecuteChanged != null)
                {
                    this.CanExecuteChanged(this, new EventArgs());
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return this.IsEnabled;
        }

        /// <summary>
        /// Execute does not check IsEnabled and runs the action whenever it is not null.
        /// PerformClick adds the IsEnabled check.
        /// </summary>
        public void Execute(object parameter)
        {
            if (_act != null)
            {
                this._act(parameter);
            }
        }

        internal void PerformClick(object parameter)
        {
            if (this.IsEnabled)
            {
                if (_act != null)
                {
                    this._act(parameter);
                }
            }
        }

        /// <summary>
        /// Created on first read, so each ButtonCommand gets its own indicator unless one is
        /// assigned. After null is assigned, the next read creates a fresh indicator.
        /// </summary>
        private IBusyIndicatorViewModel _Progress;

        public IBusyIndicatorViewModel Progress
        {
            get
            {
                if (_Progress == null)
                {
                    _Progress = IBusyIndicatorViewModel.CreateNew();
                }
                return _Progress;
            }
            set { _Progress = value; }
        }
    }
}
