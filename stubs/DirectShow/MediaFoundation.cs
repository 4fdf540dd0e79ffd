// Stand-in for Media Foundation (MediaFoundation, MediaFoundation.EVR) as DesktopCapture's Encoder calls it:
// the interfaces and the enhanced video renderer filter, plain.
using System;
using DirectShowLib;

namespace MediaFoundation
{
	public interface IMFGetService
	{
		int GetService(Guid guidService, Guid riid, out object ppvObject);
	}

	public static class MFServices
	{
		public static readonly Guid MR_VIDEO_RENDER_SERVICE = new Guid("1092a86c-ab1a-459a-a336-831fbc4d11ff");
	}
}

namespace MediaFoundation.EVR
{
	public interface IMFVideoDisplayControl
	{
	}

	public class EnhancedVideoRenderer : StandInFilter
	{
	}
}
