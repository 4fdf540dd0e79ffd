namespace Melledor.Encoder.DirectShow
{
	/// <summary>
	/// Specifies the kind of an input source.
	/// </summary>
	public enum SourceType
	{
		/// <summary>
		/// Members are numbered from 0 in the order declared, so reordering them changes their
		/// values.
		/// </summary>
		None,
		Device,
	}

	/// <summary>
	/// Specifies the text the encoder overlays on the video.
	/// </summary>
	public enum OverlayText
	{
		DateTime,
	}

	/// <summary>
	/// Specifies the algorithm the encoder resizes the video with.
	/// </summary>
	public enum ScaleAlgorithm
	{
		Bilinear,
	}
}
