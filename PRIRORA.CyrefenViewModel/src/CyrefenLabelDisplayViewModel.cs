using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for a label: the text its function displays, cut to maxLength characters
	/// (0: any length).
	/// </summary>
	public class CyrefenLabelDisplayViewModel : CyrefenAssignerControlViewModel
	{
		private readonly int m_maxLength;

		public CyrefenProperty<string> LabelDisplayText { get; }

		public CyrefenLabelDisplayViewModel(int maxLength = 0)
		{
			m_maxLength = maxLength;
			AddProperty(LabelDisplayText = new CyrefenProperty<string>(), nameof(LabelDisplayText));
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			if (valueEventArgs is TextValueEventArgs textValueEventArgs)
			{
				string text = textValueEventArgs.TxtValue;
				LabelDisplayText.SetValue((m_maxLength > 0) ? text.Truncate(m_maxLength) : text, true);
			}
		}
	}
}
