using System.Collections.Generic;
using System.Linq;
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for CyrefenIntListAssignerControl.
	/// </summary>
	public class CyrefenIntListAssignerControlViewModel : CyrefenAssignerControlViewModel
	{
		/// <summary>
		/// Null until the first prepare; HandleDisplay reads it, so it relies on a prepare arriving
		/// before any display event.
		/// </summary>
		private PrepareEventArgs m_lastPrepareEventArgs;

		public CyrefenPropertyIntArray IntList { get; }

		public CyrefenIntListAssignerControlViewModel()
		{
			AddProperty(IntList = new CyrefenPropertyIntArray(), nameof(IntList));
			IntList.RequestSetDelegate += SetIntList;
		}

		/// <summary>
		/// A null array is ignored. A non-null array needs a built control, because the Send has no
		/// null check.
		/// </summary>
		public void SetIntList(int[] values)
		{
			if (values != null)
			{
				EventAssignerControl.Send(new IntListValueEventArgs(values.ToList()));
			}
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
			m_lastPrepareEventArgs = prepareEventArgs;

			//Only clear the list if it's not valid
			//Otherwise, this gets caught by the listbox and causes a crash 
			if (prepareEventArgs.OutputValid == OutputValidity.Invalid)
			{
				// Empties the list while output is invalid; display values are held back until a
				// valid prepare arrives.
				IntList.SetValue(new List<int>(), true);
			}
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			//Cast it to type
			if (!(valueEventArgs is IntListValueEventArgs intListValueEventArgs))
			{
				return;
			}

			if (m_lastPrepareEventArgs.OutputValid != OutputValidity.Invalid)
			{
				IntList.SetValue(intListValueEventArgs.IntListValue.ToArray(), true);
			}
		}

		public bool Any
		{
			get { return IntList != null && IntList.GetValue().Length > 0; }
		}
	}
}
