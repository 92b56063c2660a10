using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.NetworkTypes;
using PRIRORA.CyrefenProperties;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using System.Linq;
using System;
using PRIRORA.TalbeVik;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A base which only contains methods and properties necessary to build an EventAssignerControl.
	/// This is useful for creating an equivalency test VM which only creates an EventAssignerControl.
	/// </summary>
	public class CyrefenAssignerControlBuilderViewModel : CyrefenViewModel
	{
		protected EventAssignerControl EventAssignerControl
		{
			get;
			private set;
		}

		/// <summary>
		/// True between a successful BuildAssignerControl and DestroyAssignerControl; the Send
		/// calls in derived classes are skipped while it is false.
		/// </summary>
		public bool HasBuiltControl => EventAssignerControl != null;

		/// <summary>
		/// Returns false and changes nothing if a control already exists, so a second call with a
		/// different name is ignored rather than replacing the first.
		/// </summary>
		public bool BuildAssignerControl(ControlIdBuilder id, string controlName)
		{
			//Only one such control Can exist in a VM
			if (EventAssignerControl != null)
			{
				return false;
			}

			ControlId newControlId = id.ToControlId(controlName);

			//Create an Assigner control
			EventAssignerControl = new AutoEventAssignerControl(newControlId.Name, newControlId.Regularity, newControlId.Regular, newControlId.Index);
			// Handlers are attached before OnHandleAssignerControlBuilt runs, so an override there
			// can rely on prepare and display updates reaching this view model.
			EventAssignerControl.DisplayChanged += OnDisplayChanged;
			EventAssignerControl.PrepareChanged += OnPrepareChanged;
			EventAssignerControl.ProcessDisconnectChanged += OnProcessDisconnect;

			CyrefenViewModel.Trace.TraceEvent(TraceEventType.Verbose, 0, "Created control {0}", EventAssignerControl);

			OnHandleAssignerControlBuilt();

			return true;
		}

		public bool DestroyAssignerControl()
		{
			if (EventAssignerControl == null)
			{
				return false;
			}

			// The handlers are never detached here; PrepareForDestroy is called before the
			// reference is dropped, and a later Build creates and subscribes a fresh control.
			EventAssignerControl.PrepareForDestroy();
			EventAssignerControl = null;
			return true;
		}

		#region Virtual Methods

		protected virtual void OnPrepareChanged(object sender, PrepareEventArgs prepareEventArgs)
		{
		}

		protected virtual void OnDisplayChanged(object sender, ValueEventArgs valueEventArgs)
		{
		}

		protected virtual void OnProcessDisconnect(object sender, EventArgs eventArgs)
		{
		}

		protected virtual void OnHandleAssignerControlBuilt()
		{
		}

		#endregion
	}
}
