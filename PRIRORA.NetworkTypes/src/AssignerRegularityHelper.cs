using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The range of regulars each counted regularity has: the first regular and how many follow.
	/// A regularity not listed has no valid regulars.
	/// </summary>
	public static class AssignerRegularityHelper
	{
		private const int NumTiles = 16;
		private const int NumLayers = 2;
		private const int NumDawPortStrips = 8;

		private static readonly Dictionary<AssignerRegularity, (int Min, int Count)> s_ranges = new Dictionary<AssignerRegularity, (int, int)>
		{
			{ AssignerRegularity.Tile, (1, NumTiles) },
			{ AssignerRegularity.Layer, (1, NumLayers) },
			// One virtual MIDI port per tile on each layer; Regular3 numbers the same ports.
			{ AssignerRegularity.VirtualMidiPort, (1, NumLayers * NumTiles) },
			{ AssignerRegularity.Regular3, (1, NumLayers * NumTiles) },
			// One DAW port per virtual MIDI port, eight strips on each.
			{ AssignerRegularity.Daw, (1, NumLayers * NumTiles) },
			{ AssignerRegularity.DawPort_Outs, (1, NumLayers * NumTiles) },
			{ AssignerRegularity.DawPort_Strips, (1, NumLayers * NumTiles * NumDawPortStrips) },
		};

		public static int Min(this AssignerRegularity regularity) => s_ranges.TryGetValue(regularity, out var range) ? range.Min : 0;

		public static int NumRegulars(this AssignerRegularity regularity) => s_ranges.TryGetValue(regularity, out var range) ? range.Count : 0;

		public static int Max(this AssignerRegularity regularity) => Min(regularity) + NumRegulars(regularity) - 1;

		public static IEnumerable<int> AllRegulars(this AssignerRegularity regularity)
		{
			for (var regular = Min(regularity); regular <= Max(regularity); regular++)
			{
				yield return regular;
			}
		}

		public static bool IsRegularValid(this AssignerRegularity regularity, int regular) => regular >= Min(regularity) && regular <= Max(regularity);
	}
}
