using DirectShowLib;
using MediaFoundation.EVR;

namespace Melledor.Encoder.DirectShow
{
	/// <summary>
	/// The VMR9 windowless control of a video renderer.
	/// </summary>
	public interface IVMRWindowlessControl9
	{
	}

	/// <summary>
	/// A window that shows the video of a renderer, through whichever control the renderer offers.
	/// </summary>
	public interface IVideoWindowSource
	{
		/// <summary>
		/// Each property holds one kind of renderer control. All four are settable, so a holder can
		/// be given whichever one the renderer offers.
		/// </summary>
		IMFVideoDisplayControl IMFVideoDisplayControl { get; set; }
		IVMRWindowlessControl IVMRWindowlessControl { get; set; }
		IVMRWindowlessControl9 IVMRWindowlessControl9 { get; set; }
		IVideoWindow IVideoWindow { get; set; }
	}
}
