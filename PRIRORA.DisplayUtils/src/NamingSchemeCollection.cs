using System.Collections.ObjectModel;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// It would be neater to just override the NamingSchemes getter in the GUIDGetNamingSchemes message  and the
    /// NamingSchemes property in the VM, but I need them to invoke events for the UI binding. You can't invoke the
    /// setter event (without refleciton.) So this observable collection and the event args provide a neater way of 
    /// guaranteeing my event are called.
    /// </summary>
    public class NamingSchemeCollection : ObservableCollection<NamingScheme>
    {
        public NamingSchemeCollection() : base()
        { }

        public NamingSchemeCollection(System.Collections.Generic.IEnumerable<NamingScheme> collection)
            : base(collection)
        { m_any = Count != 0; }

        /// <summary>
        /// True while the collection holds at least one item. A notification is raised only when
        /// that state changes.
        /// </summary>
        public bool Any
        {
            get { return m_any; }
            private set
            {
                if (value == m_any) return;
                
                m_any = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Any"));
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The base handler runs first, so collection-change listeners see the old Any value.
            // The Any notification follows.
            base.OnCollectionChanged(e);
            Any = Count != 0;
        }

        bool m_any;
    }
}
