namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// The options of an insole preset and the modes they choose from.
	/// </summary>
	public static class InsolePreset
	{
		/// <summary>
		/// How an insole preset is fitted to a foot, stored in the preset's aux data. The long names
		/// are the ones the preset dialog offers for the same modes.
		/// </summary>
		public class InsolePresetOptions
		{
			public LengthScalingMode LengthScaling;
			public WidthScalingMode WidthScaling;
			public HeightScalingMode HeightScaling;
			public bool HasShoeSize;
			public double ShoeSize;
			public bool HasShoeSizeRange;
			public double ShoeSizeMin;
			public double ShoeSizeMax;
			public double ForefootMargin;
			public double RearfootMargin;
		}

		public enum LengthScalingMode
		{
			MetatarsalLocation,
			ShoeSize,
			ArchLengthRiehle = MetatarsalLocation,
			LengthIn2Dimensions = ShoeSize
		}

		public enum WidthScalingMode
		{
			Metatarsal,
			Proportional,
			Contour,
			WidthAtSpecificLocations = Metatarsal,
			WidthAtEndOfSomeBoundingBoxes = Proportional,
			WidthAtLocationsOfAllBoundingBoxes = Contour
		}

		public enum HeightScalingMode
		{
			None,
			HeightInMedialSideAtCopRl,
			HeightInActualAtLastCopActualLocation
		}
	}
}
