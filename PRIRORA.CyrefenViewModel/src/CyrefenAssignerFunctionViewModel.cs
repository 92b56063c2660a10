/*
 * Builds one EventAssignerFunction per instance, named from a scope and a function name, adds its
 * legends and routes its InputReceived events to the abstract HandleInput of a derived class. A
 * static send-command delegate is shared by every instance and is meant to be set a single time.
 * After a successful build, OnAssignerFunctionBuilt gives derived classes a hook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenViewModel
{
	public abstract class CyrefenAssignerFunctionViewModel : CyrefenViewModel
	{
		protected abstract void HandleInput(object sender, ValueEventArgs e);

		protected EventAssignerFunction EventAssignerFunction
		{
			get;
			private set;
		}

		/// <summary>
		/// Static, so one delegate serves the function view models of every derived type.
		/// </summary>
		protected static Action<string> SendCommand { get; private set; }

		public static void SetSendCommandDelegate(Action<string> value)
		{
			PriroraAssert.Assert(SendCommand == null, "SendCommand already set, should not be attempting to set it again");
			SendCommand = value;
		}

		#region Construction

		public bool BuildAssignerFunction(ControlIdBuilder scope, string functionName, DisplayAs displayAs, IReadOnlyList<string> legends)
		{
			//May only be created once
			if (EventAssignerFunction != null)
			{
				PriroraAssert.Fail("CyrefenAssignerFunctionViewModel has already been built.");
				return false;
			}

			// Example: a scope named "Mixer" and a function "Mute" give "Mixer.Mute".
			string guid = scope.Name + '.' + functionName;

			//Create an Assigner control
			EventAssignerFunction = new EventAssignerFunction(guid, scope.Regularity, scope.Regular, scope.Index, displayAs);

			//Set up this function
			EventAssignerFunction.AddLegends(legends);

			//We just report the input received...
			EventAssignerFunction.InputReceived += HandleInput;

			CyrefenViewModel.Trace.TraceEvent(TraceEventType.Verbose, 0, "Created function {0}", EventAssignerFunction);

			OnAssignerFunctionBuilt();
			return true;
		}

		#endregion

		public FunctionId FunctionId => EventAssignerFunction?.Id;

		#region Virtual methods 

		protected virtual void OnAssignerFunctionBuilt()
		{
		}

		#endregion
	}
}
