/*
 * Lets a label display be edited by sending the requested label to the control as a long-name set
 * event, with blank input turned into a reset.
 */
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
    public class CyrefenEditableLabelDisplayViewModel : CyrefenLabelDisplayViewModel
	{
		public CyrefenEditableLabelDisplayViewModel(int maxLength) : base(maxLength)
		{
			LabelDisplayText.RequestSetDelegate += RequestSetValue;
		}

		public void RequestSetValue(string newLabel)
		{
			NameEditStatus nameEditStatus;
			// Null, empty or whitespace-only text is sent as an empty name flagged as reset.
			if (string.IsNullOrWhiteSpace(newLabel))
			{
				newLabel = string.Empty;
				nameEditStatus = NameEditStatus.NameHasBeenReset;
			}
			else
			{
				nameEditStatus = NameEditStatus.NameNotReset;
			}
			//Send the event
			EventAssignerControl?.Send(new LongNameSetValueEventArgs(newLabel, nameEditStatus));
		}
	}
}
