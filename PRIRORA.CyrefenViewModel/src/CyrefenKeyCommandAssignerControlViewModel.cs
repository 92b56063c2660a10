/*
 * Translates between the key commands in KeyCommandArray and the HID key commands the control
 * exchanges. On a set request, non-null commands are converted to HID commands, and those that
 * fail to convert are dropped before sending. Display events convert each HID command back into a
 * key command with both PC and Mac scan codes, using -1 where a lookup fails.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;
using System.Diagnostics;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for CyrefenKeyCommandAssignerControl.
	/// </summary>
	public class CyrefenKeyCommandAssignerControlViewModel : CyrefenAssignerControlViewModel
	{
		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("CyrefenKeyCommandAssignerControlViewModel", SourceLevels.Warning);

		protected CyrefenKeyCommandArray KeyCommandArray { get; }

		public CyrefenKeyCommandAssignerControlViewModel()
		{
			AddProperty(KeyCommandArray = new CyrefenKeyCommandArray(), nameof(KeyCommandArray));

			KeyCommandArray.RequestSetDelegate += SetKeyCommandList;
		}

		protected void SetKeyCommandList(KeyCommand[] newValue)
		{
			PriroraAssert.Assert(newValue != null);
			// Null entries are skipped before conversion and failed conversions after it, so the
			// list sent may be shorter than newValue.
			EventAssignerControl?.Send(new KeyCommandValueEventArgs(newValue.Where((curKeyCommand) => (curKeyCommand != null))
				.Select(ConvertKeyCommandToHidKeyCommand).Where((curHidKeyCommand) => (curHidKeyCommand != null)).ToList()));
		}

		private HidKeyCommand ConvertKeyCommandToHidKeyCommand(KeyCommand keyCommand)
		{
			//Get the HID modifier keys
			HidKeyboardModifierKeys keyboardModifierKeys = JuceModifierKeysToUsbHidModifierKeys.GetUsbHidModifiersFromJuceModifiers(keyCommand.Modifiers);

			//Get the HID key code
			HidKeyboardKeyCode keyCode = default(HidKeyboardKeyCode);
			bool foundHidKeyCode = false;
			// A scan code of -1 marks a missing code. With both missing, the key is NoKeyPressed
			// and still counts as found, so the modifiers survive. Otherwise the PC code is used
			// if there is no Mac code, or if there is a PC code and the platform is not macOS.
			// Example: PC 30 and Mac 0 use PC on Windows and Mac on macOS.
			if ((keyCommand.PcScanCode == -1) && (keyCommand.MacScanCode == -1))
			{
				keyCode = HidKeyboardKeyCode.NoKeyPressed;
				foundHidKeyCode = true;
			}
			else if ((keyCommand.MacScanCode == -1) || (((keyCommand.PcScanCode != -1) && (ProcessUtil.SoftwarePlatform != SoftwarePlatform.MacOs))))
			{
				//Look for the PC key
				foundHidKeyCode = ScanCodeToHidKeyCode.GetHidKeyCodeFromPcScanCode(keyCommand.PcScanCode, ref keyCode);
			}
			else
			{
				//Look for the Mac key
				foundHidKeyCode = ScanCodeToHidKeyCode.GetHidKeyCodeFromMacScanCode(keyCommand.MacScanCode, ref keyCode);
			}

			// Otherwise a warning is traced and null is returned, which SetKeyCommandList filters
			// out.
			if (foundHidKeyCode)
			{
				return new HidKeyCommand(keyboardModifierKeys, keyCode, keyCommand.MsDelayBefore);
			}

			s_trace.TraceEvent(TraceEventType.Warning, "Failed to convert KeyCommand {0} into a HIDKeyCommand.", keyCommand);
			return null;
		}

		private KeyCommand ConvertHidKeyCommandToKeyCommand(HidKeyCommand hidKeyCommand)
		{
			//Get the Juce modifier keys
			int modifierKeys = JuceModifierKeysToUsbHidModifierKeys.GetJuceModifiersFromUsbHidModifiers(hidKeyCommand.Modifiers);

			//Get the key code
			int pcScanCode;
			int macScanCode;
			// NoKeyPressed maps back to -1 for both codes. Other keys look up each platform's code
			// separately, and a failed lookup falls back to -1 with a warning.
			if (hidKeyCommand.HidKeyCode != HidKeyboardKeyCode.NoKeyPressed)
			{
				if (!ScanCodeToHidKeyCode.GetPcScanCodeFromHidKeyCode(hidKeyCommand.HidKeyCode, out pcScanCode))
				{
					pcScanCode = -1;
					s_trace.TraceEvent(TraceEventType.Warning, "Failed to convert HidKeyCommand {0} into a PC ScanCode", hidKeyCommand.HidKeyCode);
				}
				if (!ScanCodeToHidKeyCode.GetMacScanCodeFromHidKeyCode(hidKeyCommand.HidKeyCode, out macScanCode))
				{
					macScanCode = -1;
					s_trace.TraceEvent(TraceEventType.Warning, "Failed to convert HidKeyCommand {0} into a Mac ScanCode", hidKeyCommand.HidKeyCode);
				}
			}
			else
			{
				pcScanCode = -1;
				macScanCode = -1;
			}

			// The constructor takes the Mac code before the PC code.
			return new KeyCommand(modifierKeys, macScanCode, pcScanCode, hidKeyCommand.MsDelayBefore);
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			//Cast it to type
			if (valueEventArgs is KeyCommandValueEventArgs keyCommandValueEventArgs)
			{
				// No entries are dropped here, so there is one key command per HID command
				// received.
				KeyCommandArray.SetValue(keyCommandValueEventArgs.HidKeyCommandArrayValue.Select(ConvertHidKeyCommandToKeyCommand).ToArray(), true);
			}
		}
	}
}
