/*
 * Mirrors an enum assigner control for any struct type TEnum. Prepare events fill the lists of
 * valid entry names, short names and values. Display events update EnumValue, and requests on
 * EnumValue or the reset action are sent back to the control. An optional value given at
 * construction replaces the shown value when a prepare reports the output as not valid.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for an enum assigner control.
	/// </summary>
	public class CyrefenEnumAssignerControlViewModel<TEnum> : CyrefenAssignerControlViewModel where TEnum : struct
	{
		/// <summary>
		/// Null means no substitute, and EnumValue is then left as the last display event set it.
		/// </summary>
		private readonly TEnum? m_outputInvalidDisplayValue;

		public CyrefenPropertyStringArray ValidEnumEntryNames { get; }
		public CyrefenPropertyStringArray ValidEnumEntryShortNames { get; }
		public CyrefenPropertyEnumArray<TEnum> ValidEnumValues { get; }
		public CyrefenProperty<TEnum> EnumValue { get; }

		public CyrefenEnumAssignerControlViewModel(TEnum? outputInvalidDisplayValue = null)
		{
			m_outputInvalidDisplayValue = outputInvalidDisplayValue;
			AddProperty(ValidEnumEntryNames = new CyrefenPropertyStringArray(), nameof(ValidEnumEntryNames));
			AddProperty(ValidEnumEntryShortNames = new CyrefenPropertyStringArray(), nameof(ValidEnumEntryShortNames));
			AddProperty(ValidEnumValues = new CyrefenPropertyEnumArray<TEnum>(), nameof(ValidEnumValues));
			AddProperty(EnumValue = new CyrefenProperty<TEnum>(), nameof(EnumValue));

			AddAction(ResetToDefaultValue, nameof(ResetToDefaultValue));

			EnumValue.RequestSetDelegate += RequestSetValue;
		}

		public void RequestSetValue(TEnum newEnumValue)
		{
			EventAssignerControl?.Send(EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(newEnumValue));
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			//If it's an Enum Value event args
			if (valueEventArgs is EnumValueEventArgs<TEnum> enumValueEventArgs)
			{
				// Args built for a different enum type fail the pattern match and are ignored.
				EnumValue.SetValue(enumValueEventArgs.EnumValue, true);
			}
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
			//Cast it to type
			if (prepareEventArgs is EnumPrepareEventArgs<TEnum> enumPrepareEventArgs)
			{
				var validEnumEntryNames = enumPrepareEventArgs.ValidEnumEntryNames;
				var validEnumEntryShortNames = enumPrepareEventArgs.ValidEnumEntryShortNames;
				var validEnumEntries = enumPrepareEventArgs.ValidEnumEntries;

				//Get the valid properties
				ValidEnumEntryNames.SetValue(validEnumEntryNames);
				ValidEnumEntryShortNames.SetValue(validEnumEntryShortNames);
				ValidEnumValues.SetValue(validEnumEntries);
			}

			//If the signal pathway is faulty, and we want to display a special value
			if ((OutputValid.GetValue() == OutputValidity.Valid) || !m_outputInvalidDisplayValue.HasValue)
			{
				return;
			}

			//Set the display
			EnumValue.SetValue(m_outputInvalidDisplayValue.Value);
		}

		public void ResetToDefaultValue()
		{
			EventAssignerControl?.Send(new ResetValueEventArgs());
		}
	}
}
