/*
 * Assigner function for tile information. It starts with no initial value, accepts read-write
 * input and relays each incoming event unchanged to its displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen;

namespace PRIRORA.DeviceManagement
{
	class TileInformationAssignerFunction : AssignerFunction
	{
		public TileInformationAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
			: base(
				name: name,
				regularity: regularity,
				regular: regular,
				index: index,
				displayAs: DisplayAs.TileInformation,
				initialValue: null,
				inputValid: InputValidity.ReadWrite,
				outputValid: OutputValidity.ReadWrite,
				displayUnits: DisplayUnits.Default,
				baseColour: LedColourType.Default) { }

		/// <summary>
		/// The information is passed on to the displays as it comes.
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// There is no type check or filtering, so any kind of ValueEventArgs reaches the
			// displays.
			SendToDisplays(e);
		}
	}
}
