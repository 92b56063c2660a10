using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This is an assigner function that has a real number input and output.
	/// </summary>
	public abstract class RealAssignerFunction: DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="displayAs">What this function is going to be displayed as.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="minValue">Minimum possible existing value for this function.</param>
		/// <param name="maxValue">Maximum possible existing value for this function.</param>
		/// <param name="accelerateBelow">The value below which the acceleration algorithm is applied. The acceleration algorithm speed up the operation if it is performed very quickly. NaN means no acceleration below.</param>
		/// <param name="accelerateAbove">Value above which the acceleration algorithm is applied. The acceleration algorithm speed up the operation if it is performed very quickly. NaN means no acceleration above.</param>
		/// <param name="minScaledValue">The minimum value to scale the output to if scaling from regular-type to legacy-type electrical output. NaN means no scaling.</param>
		/// <param name="maxScaledValue">The maximum value to scale the output to if scaling from regular-type to legacy-type electrical output. NaN means no scaling.</param>
		/// <param name="inputValid">Holds whether this function accepts commands.</param>
		/// <param name="displayUnits">Specifies whether we are using technical or engineering units.</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green. If using If using multiple adapters for rolling adapters the base colour is used to distinguish the live adapters from the non-live ones.</param>
		/// <param name="inverted">If true the input values sent are cause output values inverted from the standard interpretation.</param>
		/// <param name="travelMultiplier">Number to multiply input and output being sent/received by this function. Default = 1.</param>
		/// <param name="scaleType">The type of scaling to do. This specifies which version of the Scale function to call. Default = Linear.</param>
		/// <param name="skew">The level of skew to be applied. If no parabolic scaling is done on the values before they are scaled, this will not be applied. Default = 1.</param>
		protected RealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue,
			double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double minScaledValue = double.NaN, double maxScaledValue = double.NaN,
			InputValidity inputValid = InputValidity.Validated, DisplayUnits displayUnits = DisplayUnits.NoUnits, LedColourType baseColour = LedColourType.Green, bool inverted = false,
			double travelMultiplier = DefaultTravelMultiplier, ScaleType scaleType = DefaultScaleType, double skew = 1d) :
				base(
					name,
					regularity,
					regular,
					index,
					displayAs,
					RealValueEventArgs.GetRealValueEventArgs(initialValue),
					inputValid,
					OutputValidity.Validated,
					displayUnits,
					baseColour)
		{
			// The limits have private setters; after construction they change only through
			// UpdateMinMax, which also prepares again.
			MinValue = minValue;
			MaxValue = maxValue;

			// NaN in either acceleration bound means no acceleration on that side; these values
			// are passed on unchanged in the prepare data.
			m_accelerateBelow = accelerateBelow;
			m_accelerateAbove = accelerateAbove;

			m_minScaledValue = minScaledValue;
			m_maxScaledValue = maxScaledValue;
			m_inverted = inverted;
			m_travelMultiplier = travelMultiplier;
			m_scaleType = scaleType;
			m_skew = skew;
		}

		/// <summary>
		/// If set to true, inputs and outputs are inverted from the standard interpretation.
		/// </summary>
		public void SetInverted(bool inverted, bool prepareAgain = false)
		{
			// Nothing happens when the value is unchanged, so repeated calls never prepare again.
			if (m_inverted != inverted)
			{
				m_inverted = inverted;
				// The new inversion reaches the displays only when prepared again; if prepareAgain
				// is false, it waits for the next prepare.
				if (prepareAgain)
					PrepareAgain();
			}
		}

		// Allow derived classes to update limits where apt.
		/// <summary>
		/// The minimum value.
		/// </summary>
		protected double MinValue { get; private set; }
		/// <summary>
		/// The maximum value.
		/// </summary>
		protected double MaxValue { get; private set; }

		/// <summary>
		/// Both limits are set before preparing again, so the prepare data never holds a new min
		/// with the old max.
		/// </summary>
		protected void UpdateMinMax(double min, double max)
		{
			MinValue = min;
			MaxValue = max;
			PrepareAgain();
		}

		/// <summary>
		/// Unlike SetInverted, this prepares again by default.
		/// </summary>
		protected void SetTravelMultiplier(double travelMultiplier, bool prepareAgain = true)
		{
			m_travelMultiplier = travelMultiplier;
			if (prepareAgain)
				PrepareAgain();
		}

		/// <summary>
		/// Populate any function specific data in the CollatedData list, using the swblib defined tags.
		/// The convention is that any function that does not populate any data should not overide this function.
		/// </summary>
		protected override void CollatePrepareData ()
		{
			// A derived class may have made the prepare data first, for example a scroll-specific
			// subtype; only when none exists is the plain real data made.
			if (null == PrepareData)
				PrepareData = new RealPrepareEventArgs();
			// Whatever the prepare data is, it must be a RealPrepareEventArgs or a subtype of it,
			// or the next line fails on null.
			var data = PrepareData as RealPrepareEventArgs;
			data.TravelMin = MinValue;
			data.TravelMax = MaxValue;

			// A NaN scaled bound falls back to the travel bound. For example, a min and max of 0
			// and 10 with NaN scaled bounds give a scaled range of 0 to 10, which means no
			// scaling.
			data.ScaledMin = double.IsNaN(m_minScaledValue) ? MinValue : m_minScaledValue;
			data.ScaledMax = double.IsNaN(m_maxScaledValue) ? MaxValue : m_maxScaledValue;

			data.AccelerateBelow = m_accelerateBelow;
			data.AccelerateAbove = m_accelerateAbove;

			data.TravelInverted = m_inverted;
			data.TravelMultiplier = m_travelMultiplier;

			data.MappingScale = m_scaleType;
			data.Skew = m_skew;
			// The real fields are filled before the base collation so that the base works on the
			// completed data.
			base.CollatePrepareData();
		}

		protected const double DefaultTravelMultiplier = 1.0;
		protected const ScaleType DefaultScaleType = ScaleType.Linear;

		private readonly double m_accelerateBelow;
		private readonly double m_accelerateAbove;
		private bool m_inverted;
		private double m_travelMultiplier;
		private readonly double m_minScaledValue;
		private readonly double m_maxScaledValue;
		private readonly ScaleType m_scaleType;
		private readonly double m_skew;
	}
}
