using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// GenericAssignerFunction wraps a GenericFunction to aid in assigning a GenericFunction via a surface routing.
	/// </summary>
	public abstract class GenericAssignerFunction : DisableableAssignerFunction
	{
		/// <summary>
		/// Validity flags for input.
		/// </summary>
		public static InputValidity DefaultInputValidity
		{
			get { return InputValidity.Control; }
		}
		/// <summary>
		/// Validity flags for output.
		/// </summary>
		public static OutputValidity DefaultOutputValidity
		{
			get { return OutputValidity.Animation; }
		}
		/// <summary>
		/// The length of the short legend.
		/// </summary>
		public const int ShortLegendLength = 4;

		/// <summary>
		/// One static source shared by every assigner instance.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(GenericAssignerFunction));
		/// <summary>
		/// Guards every read and write of m_linkGroups; callers iterate over copies taken under it.
		/// </summary>
		private readonly object m_linkGroupLock = new object();
		private readonly GenericFunction m_genericFunction;
		/// <summary>
		/// While this is non-null, Update does not refresh displays and CallUpdateDisplay shows
		/// this value instead.
		/// </summary>
		private ValueEventArgs m_forcedDisplayValue;
		/// <summary>
		/// Stays null until a group is added and goes back to null once the last one is removed;
		/// every reader checks for null.
		/// </summary>
		private HashSet<LinkGroup> m_linkGroups;

		/// <summary>
		/// Constructs a generic assigner function with default values
		/// </summary>
		/// <param name="functionId">
		/// The function id for the function.
		/// </param>
		/// <param name="displayAs">
		/// How the object will be displayed on the surface
		/// </param>
		/// <param name="legends">
		/// The generic legends to use with the function
		/// </param>
		/// <param name="genFunc">
		/// The wrapped GenericFunction function
		/// </param>
		/// <param name="displayUnits">
		/// The units to display when used 
		/// </param>
		protected GenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, IReadOnlyList<string> legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.Differential)
			: base(functionId, displayAs, null /* NOTE: prepare data can't be set here because virtual methods not valid in ctor and some values might not be inited either*/, DefaultInputValidity, DefaultOutputValidity, displayUnits, LedColourType.OnlyUsedForFunctionButtons)
		{
			// Prepare data is not built here, because it may call virtual members before derived
			// fields are set.
			m_genericFunction = genFunc;
			AddLegends(legends);
		}

		/// <summary>
		/// Creates a generic assigner function with the given values, using given assigner function name, regular, regularity, and index instead of a full FunctionId.
		/// </summary>
		/// <param name="name">The name of the function</param>
		/// <param name="regularity">The regularity of the function</param>
		/// <param name="regular">The regular offset of the function</param>
		/// <param name="index">The index (ordering) of the function for those that are regular (some functions are not regular,
		/// and only have names!)</param>
		/// <param name="displayAs">The way to display this assigner function</param>
		/// <param name="legends">The legends to use with this function</param>
		/// <param name="genFunc">The underlying generic function which this function assigns to.</param>
		/// <param name="displayUnits">The units to display when used</param>
		protected GenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, IReadOnlyList<string> legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.Differential)
			: this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, displayUnits)
		{ }

		/// <summary>
		/// The wrapped GenericFunction
		/// </summary>
		public GenericFunction GenericFunction
		{
			get { return m_genericFunction; }
		}

		/// <summary>
		/// Works out the value to output when an action happens on the function.
		/// </summary>
		/// <param name="currentDisplayValue">The current display value of the generic function</param>
		/// <param name="currentUngroupedValue">The current ungrouped value of the generic function</param>
		/// <param name="linkedRawInputVal">The raw input value passed on from a linked function</param>
		/// <param name="ignoreAction">Set to true if the action should be ignored</param>
		/// <returns>The value to output</returns>
		public abstract ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
			ValueEventArgs linkedRawInputVal, out bool ignoreAction);

		/// <summary>
		/// Adds a LinkGroup this function belongs to
		/// </summary>
		/// <param name="newLinkGroup">The LinkGroup to add</param>
		public void AddLinkGroup(LinkGroup newLinkGroup)
		{
			PriroraAssert.Assert(newLinkGroup != null);
			lock (m_linkGroupLock)
			{
				if (m_linkGroups == null)
				{
					// Created lazily, so functions that are never linked do not allocate a set.
					m_linkGroups = new HashSet<LinkGroup>();
				}
				// The HashSet ignores a duplicate group, so adding the same group twice is
				// harmless.
				m_linkGroups.Add(newLinkGroup);
			}
		}

		/// <summary>
		/// Removes a LinkGroup this function belongs to
		/// </summary>
		/// <param name="linkGroup">The LinkGroup to remove</param>
		public void RemoveLinkGroup(LinkGroup linkGroup)
		{
			PriroraAssert.Assert(linkGroup != null);
			lock (m_linkGroupLock)
			{
				if (m_linkGroups != null)
				{
					m_linkGroups.Remove(linkGroup);
					if (m_linkGroups.Count == 0)
					{
						// Dropped when empty so the null checks elsewhere mean "not linked".
						m_linkGroups = null;
					}
				}
			}
		}

		/// <summary>
		/// Called when there is a display value change requested, to define how to turn this function assigner's display value (ex. 0.5) into the output value.
		/// If this method isn't charged then the display value is assumed to be the output.
		/// </summary>
		/// <param name="currentDisplayVal">The current display value of the generic function</param>
		/// <param name="currentUngroupedVal">The current ungrouped value of the generic function</param>
		/// <param name="currentVal">The current val of the generic function</param>
		/// <returns>Returns the value to output based on the input values the function</returns>
		public virtual ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
			ValueEventArgs currentVal)
		{
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "Using default convert to output for {0}", this);
			return currentDisplayVal;
		}

		/// <summary>
		/// Given a previous and new display value, convert it to the input value that should be passed to the linked assigner.
		/// </summary>
		/// <param name="inputFunctionPreviousDisplayValue">The previous display value from the function getting input</param>
		/// <param name="inputFunctionNewDisplayValue">The new display value from the function getting input</param>
		/// <param name="inputFunctionNewUngroupedValue">The new ungrouped value from the function getting input</param>
		/// <param name="rawInputValue">The raw input that resulted in this call happening</param>
		/// <returns>The value a linked function should be passed</returns>
		private ValueEventArgs GetLinkedInputValueForLinkedAssignerFunction(GenericAssignerFunction linkedGenericAssignerFunction, ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			// Automation replay and reset inputs go to linked functions unchanged; only other
			// inputs are turned into the linked value.
			return (rawInputValue is AutomationReplayValueEventArgs || rawInputValue is ResetValueEventArgs) ? rawInputValue : linkedGenericAssignerFunction.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
		}

		/// <summary>
		/// Given a previous and new display value, convert it to the input value that should be passed to the linked assigner.
		/// </summary>
		/// <param name="inputFunctionPreviousDisplayValue">The previous display value from the function getting input</param>
		/// <param name="inputFunctionNewDisplayValue">The new display value from the function getting input</param>
		/// <param name="inputFunctionNewUngroupedValue">The new ungrouped value from the function getting input</param>
		/// <param name="rawInputValue">The raw input that resulted in this call happening</param>
		/// <returns>The value a linked function should be passed</returns>
		protected virtual ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			// By default a linked function is given the new display value of the function that
			// received input.
			return inputFunctionNewDisplayValue;
		}

		/// <summary>
		/// Handles receiving an input from the surface
		/// </summary>
		/// <param name="rawVal">The AssignerArgs value that is has been received from the surface</param>
		protected internal override void Input(ValueEventArgs rawVal)
		{
			// Nullable so that it matches the LinkGroup methods that take an optional surface id.
			var surfaceId = (int?)rawVal.SurfaceId;
			var touchValue = rawVal as TouchValueEventArgs;
			if (touchValue != null) // Touch signals
			{
                // Playback is started before the link groups are told about the release, so this
                // call still sees the groups' touch state from before the release.
                var autoPlay = touchValue.TouchValue == TouchEventType.Release && TouchReleaseShouldTriggerAutomationPlay();
                if (autoPlay)
                {
					// Call assigner function input with automation play event for entity mod to also handle the touch events.
                    var autoEv = new AutomationReplayValueEventArgs(touchValue.SurfaceId);
                    // Re-enters Input with a non-touch value, so it goes through the normal-signal
                    // branch, including linking.
                    Input(autoEv);
                }


                LinkGroup[] linkCopy = null;
				lock (m_linkGroupLock)
				{
					if (m_linkGroups != null)
					{
						// Touch handling may call back into this object, so the groups are copied
						// under the lock and processed after it is released.
						linkCopy = m_linkGroups.ToArray(); // Copies the values inside the lock, but evaluates outside the lock, as the touch events should be handled outside this lock.
					}
				}
				if (linkCopy != null)
				{
					foreach (LinkGroup linkGroup in linkCopy)
					{
						// True only for Touch; any other touch event type, such as Release, is
						// reported as untouched.
						linkGroup.SetTouchState(this, touchValue.TouchValue == TouchEventType.Touch, surfaceId);
					}
				}

                // Writing starts after the groups have recorded the touch, the reverse of the
                // playback order above.
                var autoWrite = touchValue.TouchValue == TouchEventType.Touch && TouchShouldTriggerAutomationWrite();
                if (autoWrite)
                {
					// Call touch event handling for entity mods, so they can add their automation modulations.
					var autoEv = new AutomationWriteValueEventArgs(touchValue.SurfaceId);
                    Input(autoEv);
                }
            }
			else
			{
				// Normal signals
				var prevDisplayValue = m_genericFunction.CurrentDisplayValue;
				// Linked functions are only driven when this function reports that it accepted the
				// input.
				if (m_genericFunction.AssignerInput(rawVal))
				{
					// cached here as some of the iterator functions might modify the m_linkGroups (like the multi link feature)
					HashSet<GenericAssignerFunction> linkedFunctions = null;
					lock (m_linkGroupLock)
					{
						if (m_linkGroups != null)
						{
							// A set, so a function reached through several groups is driven only
							// once.
							linkedFunctions = new HashSet<GenericAssignerFunction>();
							foreach (var linkGroup in m_linkGroups)
							{
								foreach (var f in linkGroup.GetLinkedFunctions(this,surfaceId))
								{
									linkedFunctions.Add(f);
								}
							}
						}
					}

					if (linkedFunctions != null && linkedFunctions.Count > 0)
					{
						// Check if whole function link group is inhibited.
						var inhibitState = m_genericFunction.LinkingBehaviour;
						// InhibitAll or InhibitTrigger on this function stops it from driving any
						// linked function.
						if (inhibitState != GenericFunction.LinkingInhibits.InhibitAll && inhibitState != GenericFunction.LinkingInhibits.InhibitTrigger)
						{
							// Read after the input has been applied, so linked functions receive
							// the updated values, while prevDisplayValue still holds the old one.
							var newAssignerFunctionDisplayVal = m_genericFunction.CurrentDisplayValue;
							var newAssignerFunctionUngroupedVal = m_genericFunction.CurrentUngroupedValue;
							foreach (var dest in linkedFunctions)
							{
								// Only destinations that accept control input are driven.
								if (dest.InputValid == InputValidity.Control)
								{
									// check if this specific function is inhibited
									var genFunc = dest.GenericFunction;
									var behaviour = genFunc.LinkingBehaviour;
									// InhibitAll or InhibitRespond on a destination stops it from
									// following links.
									if (behaviour != GenericFunction.LinkingInhibits.InhibitAll && behaviour != GenericFunction.LinkingInhibits.InhibitRespond)
									{
										var linkedAssignerInputValue = GetLinkedInputValueForLinkedAssignerFunction(dest, prevDisplayValue, newAssignerFunctionDisplayVal, newAssignerFunctionUngroupedVal, rawVal);
										// This calls the destination's generic function directly,
										// not its Input, so linking does not cascade onward from
										// the destination.
										genFunc.AssignerInput(linkedAssignerInputValue);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Called when the display should be forced to update to a particular value.
		/// </summary>
		/// <param name="forcedValue">The value to force display of. Provide null for no forcing display.</param>
		public void ForceDisplay(ValueEventArgs forcedValue)
		{
			// This compares references, so a new but equal value still triggers a redraw. Passing
			// null ends forcing and refreshes from the live value.
			if (m_forcedDisplayValue != forcedValue)
			{
				m_forcedDisplayValue = forcedValue;
				CallUpdateDisplay();
			}
		}

		/// <summary>
		/// Simulates an update call from a linked function, triggering OnUpdateCallback.
		/// </summary>
		/// <param name="inputVal">The input value to simulate</param>
		public void FakeAssignerInput(ValueEventArgs inputVal)
		{
			// This passes through the full Input path, touch handling and linking included.
			this.Input(inputVal);
		}

		/// <summary>
		/// Calls an UpdateDisplay, taking any force display value into account.
		/// Can't be called within constructor due to virtual method and uninitialized values being present.
		/// </summary>
		protected void CallUpdateDisplay()
		{
			// A local copy, so a ForceDisplay call on another thread cannot turn it null between
			// the check and its use.
			var forcedDisplayValueCopy = m_forcedDisplayValue;
			if (forcedDisplayValueCopy == null)
			{
				UpdateDisplay(m_genericFunction.CurrentDisplayValue, m_genericFunction.CurrentUngroupedValue, m_genericFunction.CurrentValue);
				return;
			}
			// The forced value is limited by the function and then used for all three arguments,
			// so ConvertToOutput sees the same value three times.
			var limitedValue = m_genericFunction.LimitOutputValue(forcedDisplayValueCopy);
			UpdateDisplay(limitedValue, limitedValue, limitedValue);
		}

		/// <summary>
		/// Called when there is a change on the LinkGroup to keep the surfaces up to date with changes.
		/// This function delegates to UpdateDisplay, unless a display value has been forced.
		/// In this case neither UpdateDisplay call will happen, and must be resumed manually.
		/// </summary>
		/// <param name="currentDisplayVal">The current display value of the generic function</param>
		/// <param name="currentUngroupedVal">The current ungrouped value of the generic function</param>
		/// <param name="currentVal">The current val of the generic function</param>
		public void Update(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			// While forced, updates are dropped rather than queued; ForceDisplay(null) redraws
			// with the live value.
			if (m_forcedDisplayValue == null)
			{
				UpdateDisplay(currentDisplayVal, currentUngroupedVal, currentVal);
			}
		}

		/// <summary>
		/// Called when there is a change on the LinkGroup to keep the surfaces up to date with changes.
		/// Calls the virtual convert to output functions as well.
		/// </summary>
		/// <param name="currentDisplayVal">The current display value of the generic function</param>
		/// <param name="currentUngroupedVal">The current ungrouped value of the generic function</param>
		/// <param name="currentVal">The current val of the generic function</param>
		protected virtual void UpdateDisplay(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			// ConvertToOutput is virtual, so derived types decide what reaches the surfaces.
			var output = ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);
			// Call the SendToDisplays function to forward the output val on to the assigner function's surfaces
			SendToDisplays(output);
		}

		private bool TouchReleaseShouldTriggerAutomationPlay()
		{
		    var shouldAutoPlay = false;
            var entity = GenericFunction.GetAutomatedEntity();
		    // Playback on release is considered only while snap mode is active on the automated
		    // entity.
		    if (entity != null && entity.SnapModeCurrentlyActive())
		    {
		        shouldAutoPlay = true;

		        // This lock is not re-entrant-sensitive here; it only guards iteration over the
		        // groups.
		        lock (m_linkGroupLock)
		        {
		            if (m_linkGroups != null)
		            {
		                foreach (var group in m_linkGroups)
		                {
		                    bool thisIsASecondOrSubsequentTouchInTheGroup;
		                    // In any group where this is a second or later touch, playback is
		                    // suppressed, so only the first toucher starts it.
		                    if (group.IsSecondOrSubsequentTouched(this,out thisIsASecondOrSubsequentTouchInTheGroup) && thisIsASecondOrSubsequentTouchInTheGroup)
		                    {
		                        shouldAutoPlay = false;
		                        break;
		                    }
		                }
                    }
		        }
		    }
            return shouldAutoPlay;
		}

	    private bool TouchShouldTriggerAutomationWrite()
	    {
	        var shouldAutoWrite = false;
	        var entity = GenericFunction.GetAutomatedEntity();
	        // Writing on touch needs an automated entity with write-on-touch active; a null entity
	        // means no write.
	        if (entity != null && entity.WriteOnTouchCurrentlyActive())
	        {
	            shouldAutoWrite = true;
	        }
	        return shouldAutoWrite;
	    }
	}
}
