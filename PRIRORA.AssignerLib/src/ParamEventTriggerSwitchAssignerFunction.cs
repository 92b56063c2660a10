using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Specialized TriggerSwitchAssignerFunction to allow a parametrized trigger action. 
	/// </summary>
	/// <typeparam name="T">Is the type for the parameter that will be passed to the trigger function at time of triggering.</typeparam>
	public class ParamEventTriggerSwitchAssignerFunction<T>: TriggerSwitchAssignerFunction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function within the regular.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays. This allows this function to act as parameter for another function that modifies this function's input and output</param>
		/// <param name="triggerAction">The action to trigger on a Triggered event.</param>
		/// <param name="triggerValue">The value to send when triggering. 
		/// NOTE: This will typically be a string or int type, that will depend on events configured in the configController.</param>
		public ParamEventTriggerSwitchAssignerFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			string[] legends,
			Action<T> triggerAction,
			T triggerValue):
			base(
				name,
				regularity,
				regular,
				index,
				LedStatus.Flashing,
				LedStatus.Off,
				LedStatus.Off)
		{
			// Legends are passed on without a null check, so this constructor expects a legends
			// array to be supplied.
			AddLegends(legends);
			m_triggerAction = triggerAction;
			m_triggerValue = triggerValue;
		}

		/// <summary>
		/// Send the action to execute on triggering with the parameter.
		/// </summary>
		protected override void TriggerInput()
		{
			// The value captured at construction is passed on every trigger; the action is called
			// directly, so a null action fails here on the first trigger.
			m_triggerAction(m_triggerValue);
		}

		/// <summary>
		/// Both the action and its parameter are fixed for the life of the function.
		/// </summary>
		private readonly Action<T> m_triggerAction;
		private readonly T m_triggerValue;
	}
}
