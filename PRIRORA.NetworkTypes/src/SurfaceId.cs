namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The surface an input came from, carried as a short in the assigner arguments.
	/// </summary>
	public readonly struct SurfaceId
	{
		/// <summary>
		/// The surface of input made inside this program.
		/// </summary>
		public const short DefaultInternalIntId = 0;

		private readonly short m_value;

		private SurfaceId(short value)
		{
			m_value = value;
		}

		public static explicit operator SurfaceId(short value) => new SurfaceId(value);

		public static explicit operator short(SurfaceId surfaceId) => surfaceId.m_value;

		public override string ToString() => m_value == DefaultInternalIntId ? "Surface(Internal)" : $"Surface({m_value})";
	}
}
