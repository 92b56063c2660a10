using System;
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using System.Text;

namespace PRIRORA.CyrefenViewModel
{
	public abstract class CyrefenAssignerControlViewModel : CyrefenAssignerControlBuilderViewModel
	{
		/// <summary>
		/// Null until a control has been built, and again after it is destroyed.
		/// </summary>
		public ControlId ControlId => EventAssignerControl?.Id;

		/// <summary>
		/// BaseColour and MainColour are not registered with AddProperty in the constructor, unlike
		/// the other base properties.
		/// </summary>
		protected CyrefenProperty<LedColourType> BaseColour { get; } = new CyrefenProperty<LedColourType>();
		protected CyrefenPropertyStringArray FunctionLegends { get; }
		protected CyrefenProperty<InputValidity> InputValid { get; }
		public CyrefenProperty<OutputValidity> OutputValid { get; }
		protected CyrefenProperty<DisplayAs> DisplayAs { get; }
		protected CyrefenProperty<LedColourType> MainColour { get; } = new CyrefenProperty<LedColourType>();

		protected CyrefenAssignerControlViewModel()
		{
			AddProperty(FunctionLegends = new CyrefenPropertyStringArray(), nameof(FunctionLegends));
			AddProperty(InputValid = new CyrefenProperty<InputValidity>(), nameof(InputValid));
			AddProperty(OutputValid = new CyrefenProperty<OutputValidity>(), nameof(OutputValid));
			AddProperty(DisplayAs = new CyrefenProperty<DisplayAs>(), nameof(DisplayAs));

			AddAction(SendTouchOn, nameof(SendTouchOn));
			AddAction(SendTouchOff, nameof(SendTouchOff));
		}

		protected override void OnPrepareChanged(object sender, PrepareEventArgs prepareEventArgs)
		{
			//Viewmodel control has been prepared
			ApplyPrepareArgs(prepareEventArgs);
		}

		protected override void OnDisplayChanged(object sender, ValueEventArgs valueEventArgs)
		{
			ApplyDisplayArgs(valueEventArgs);
		}

		protected override void OnProcessDisconnect(object sender, EventArgs eventArgs)
		{
			HandleProcessDisconnect();
		}

		protected virtual void ApplyPrepareArgs(PrepareEventArgs prepareEventArgs)
		{
			// Base properties are applied before HandlePrepare, so overrides can read the new
			// OutputValid value.
			CorePrepare(prepareEventArgs);
			//Allow derived classes to handle prepareargs in their own way
			HandlePrepare(prepareEventArgs);
		}

		protected virtual void ApplyDisplayArgs(ValueEventArgs valueEventArgs)
		{
			//Allow derived classes to handle display args in their own way
			HandleDisplay(valueEventArgs);
		}

		private void CorePrepare(PrepareEventArgs prepareEventArgs)
		{
			//Every Prepare sends Legends, Input and Output validity, colour and display mode.
			//These are controls' base properties, so should be updated on every prepare.
			FunctionLegends.SetValue(prepareEventArgs.Legends, true);
			InputValid.SetValue(prepareEventArgs.InputValid, true);
			OutputValid.SetValue(prepareEventArgs.OutputValid, true);
			BaseColour.SetValue(prepareEventArgs.BaseColour, true);
			// MainColour is deliberately fed from BaseColour as well, so both start equal on every
			// prepare.
			MainColour.SetValue(prepareEventArgs.BaseColour, true);
			DisplayAs.SetValue(prepareEventArgs.DisplayAs, true);
		}

		public void SendTouchOn()
		{
			SendTouchArgs(TouchValueEventArgs.TouchOn);
		}

		public void SendTouchOff()
		{
			SendTouchArgs(TouchValueEventArgs.TouchOff);
		}

		/// <summary>
		/// Does nothing when no control is built or it has been destroyed.
		/// </summary>
		protected virtual void SendTouchArgs(TouchValueEventArgs touchArgs)
		{
			EventAssignerControl?.Send(touchArgs);
		}

		#region Virtual Methods

		/// <summary>
		/// Allow the derived classes to effect prepare in their own way
		/// </summary>
		/// <param name="prepareEventArgs"></param>
		protected virtual void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
		}

		/// <summary>
		/// Allow the derived classes to effect display in their own way
		/// </summary>
		/// <param name="valueEventArgs"></param>
		protected virtual void HandleDisplay(ValueEventArgs valueEventArgs)
		{
		}

		protected virtual void HandleProcessDisconnect()
		{
		}

		#endregion

		public override string ToString()
		{
			return new StringBuilder().Append(GetType())
				.Append(" (").Append(ControlId).Append(")")
				.ToString();
		}
	}
}
