/*
 * Holds the busy state that a busy indicator binds to. ShowBusy sets a title and turns busy on,
 * and Dismiss clears both. Every change to IsBusy also sets ContentIsEnabled to the opposite
 * value, so bound content is disabled while work runs. Each setter raises PropertyChanged with its
 * property's name.
 */
using System;

namespace AccSer.Helper
{
    public class BusyIndicatorViewModel : NotifyPropertyChangedHandler
    {
        private bool _IsBusy;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                RaisePropertyChanged("IsBusy");
                // Content is enabled only while not busy.
                this.ContentIsEnabled = !_IsBusy;
            }
        }

        private bool _ContentIsEnabled = true;

        public bool ContentIsEnabled
        {
            get { return _ContentIsEnabled; }
            set { _ContentIsEnabled = value; RaisePropertyChanged("ContentIsEnabled"); }
        }

        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; RaisePropertyChanged("Title"); }
        }

        public void ShowBusy()
        {
            // An empty title shows the indicator with no text.
            ShowBusy("");
        }

        public void ShowBusy(String title)
        {
            // Title is set before IsBusy, so the text is already in place when the indicator turns
            // on.
            this.Title = title;
            this.IsBusy = true;
        }

        public void Dismiss()
        {
            this.Title = "";
            this.IsBusy = false;
        }
    }
}
