// Stand-in for Windows DirectShow as the DirectShowLib wrapper exposes it: only the types and members that
// DesktopCapture's Encoder, Profile and DsUtility call. Plain: COM classes are managed classes (but for those
// that ComClassFactory makes) and calls answer S_OK. The filter graph keeps the filters added to it and runs
// and stops them with itself, as DirectShow does. Device enumeration lists the Melledor shared-memory, bitmap
// and YV12 sources and one audio capture device (stand-ins for devices; they capture nothing).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using V264Filters.Interop;

namespace DirectShowLib
{
	#region Enums and GUIDs
	public enum AnalogVideoStandard
	{
		None = 0,
	}

	public static class FindDirection
	{
		public static readonly Guid UpstreamOnly = new Guid("ac798be0-98e3-11d1-b3f1-00aa003761c5");
		public static readonly Guid DownstreamOnly = new Guid("ac798be1-98e3-11d1-b3f1-00aa003761c5");
	}

	public enum PinDirection
	{
		Input,
		Output,
	}

	public enum EventCode
	{
		Complete = 0x01,
		OleEvent = 0x18,
	}

	public enum PhysicalConnectorType
	{
		Video_VideoDecoder = 0x1000,
	}

	public enum VMRMode
	{
		Windowless = 0x2,
	}

	public enum VMR9Mode
	{
		Windowless = 0x2,
	}

	public enum OABool
	{
		False = 0,
		True = -1,
	}

	[Flags]
	public enum WindowStyle
	{
		Child = 0x40000000,
		ClipSiblings = 0x04000000,
		ClipChildren = 0x02000000,
	}

	public static class PinCategory
	{
		public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
		public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
	}

	public static class MediaType
	{
		public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
		public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
	}

	public static class MediaSubType
	{
		public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
	}

	public static class FormatType
	{
		public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
		public static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
		public static readonly Guid MpegVideo = new Guid("05589f82-c356-11ce-bf01-00aa0055595a");
		public static readonly Guid VideoInfo2 = new Guid("f72a76a0-eb0a-11d0-ace4-0000c0cc16ba");
		public static readonly Guid Mpeg2Video = new Guid("e06d80e3-db46-11cf-b4d1-00805f6cbbea");
	}

	public static class FilterCategory
	{
		public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
		public static readonly Guid AudioInputDevice = new Guid("33d9a762-90c8-11d0-bd43-00a0c911ce86");
	}
	#endregion

	#region Structures
	public class AMMediaType
	{
		public Guid majorType;
		public Guid subType;
		public Guid formatType;
		public int formatSize;
		public IntPtr formatPtr;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class BitmapInfoHeader
	{
		public int Width;
		public int Height;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class VideoInfoHeader
	{
		public long AvgTimePerFrame;
		public BitmapInfoHeader BmiHeader = new BitmapInfoHeader();
	}

	[StructLayout(LayoutKind.Sequential)]
	public class VideoInfoHeader2
	{
		public long AvgTimePerFrame;
		public BitmapInfoHeader BmiHeader = new BitmapInfoHeader();
	}

	[StructLayout(LayoutKind.Sequential)]
	public class WaveFormatEx
	{
		public int nAvgBytesPerSec;
	}

	[StructLayout(LayoutKind.Sequential)]
	public class AllocatorProperties
	{
		public int cBuffers;
		public int cbBuffer;
		public int cbAlign;
		public int cbPrefix;
	}
	#endregion

	#region Interfaces
	[ComImport, Guid("56a86897-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IReferenceClock
	{
	}

	[ComImport, Guid("56a86899-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMediaFilter
	{
		[PreserveSig]
		int Stop();
		[PreserveSig]
		int Run(long tStart);
		[PreserveSig]
		int SetSyncSource(IReferenceClock clock);
	}

	[ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IBaseFilter : IMediaFilter
	{
		[PreserveSig]
		int JoinFilterGraph(IGraphBuilder graph, string name);
	}

	public interface IPin
	{
		int EnumMediaTypes(out IEnumMediaTypes enumMediaTypes);
	}

	public interface IEnumMediaTypes
	{
		int Next(int count, AMMediaType[] mediaTypes, IntPtr fetched);
	}

	public interface IAMStreamConfig
	{
		int GetFormat(out AMMediaType mediaType);
		int SetFormat(AMMediaType mediaType);
	}

	public interface IAMBufferNegotiation
	{
		int SuggestAllocatorProperties(AllocatorProperties properties);
		int GetAllocatorProperties(AllocatorProperties properties);
	}

	[ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGraphBuilder
	{
		[PreserveSig]
		int AddFilter(IBaseFilter filter, string name);
	}

	public interface IMediaControl
	{
		int Run();
		int Stop();
	}

	public interface IMediaEventEx
	{
		int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int timeout);
		int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2);
		int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData);
	}

	public interface IMediaPosition
	{
		int put_CurrentPosition(double position);
	}

	public interface IGraphConfig
	{
		int AddFilterToCache(IBaseFilter filter);
	}

	public interface IObjectWithSite
	{
		int SetSite(object site);
	}

	public interface IAMGraphStreams
	{
		int SyncUsingStreamOffset(bool useStreamOffset);
	}

	public interface IAMGraphBuilderCallback
	{
		int SelectedFilter(IMoniker pMon);
		int CreatedFilter(IBaseFilter pFil);
	}

	public interface ICaptureGraphBuilder2
	{
		int SetFiltergraph(IGraphBuilder graph);
		int FindInterface(Guid? category, Guid? type, IBaseFilter filter, Guid riid, out object o);
		int RenderStream(Guid? category, Guid? type, object source, IBaseFilter compressor, IBaseFilter renderer);
	}

	[Guid("c6e13380-30ac-11d0-a18c-00a0c9118956")]
	public interface IAMCrossbar
	{
		int get_PinCounts(out int outputPinCount, out int inputPinCount);
		int get_CrossbarPinInfo(bool isInputPin, int pinIndex, out int pinIndexRelated, out PhysicalConnectorType physicalType);
		int Route(int outputPinIndex, int inputPinIndex);
	}

	public interface IAMAnalogVideoDecoder
	{
		int put_TVFormat(AnalogVideoStandard standard);
	}

	public interface IVMRFilterConfig
	{
		int SetRenderingMode(VMRMode mode);
		int SetNumberOfStreams(int streams);
	}

	public interface IVMRFilterConfig9
	{
		int SetRenderingMode(VMR9Mode mode);
		int SetNumberOfStreams(int streams);
	}

	public interface IVMRWindowlessControl
	{
	}

	public interface IVideoWindow
	{
		int put_AutoShow(OABool autoShow);
		int put_WindowStyle(WindowStyle windowStyle);
		int put_Visible(OABool visible);
	}
	#endregion

	#region Filters
	/// <summary>A plain filter: it keeps its pins and its state, and joins the graph it is added to.</summary>
	public class StandInFilter : IBaseFilter
	{
		public IGraphBuilder Graph { get; private set; }
		public string Name { get; private set; }
		public bool Running { get; private set; }
		public List<StandInPin> Pins { get; } = new List<StandInPin>();

		protected void AddPin(PinDirection direction, Guid category, Guid majorType)
		{
			Pins.Add(new StandInPin(direction, category, majorType));
		}

		public int JoinFilterGraph(IGraphBuilder graph, string name)
		{
			Graph = graph;
			Name = name;
			return 0;
		}

		public virtual int Run(long tStart)
		{
			Running = true;
			return 0;
		}

		public virtual int Stop()
		{
			Running = false;
			return 0;
		}

		public int SetSyncSource(IReferenceClock clock)
		{
			return 0;
		}
	}

	/// <summary>A plain pin that keeps the format set on it.</summary>
	public class StandInPin : IPin, IAMStreamConfig
	{
		private AMMediaType _format;
		private byte[] _formatBytes;

		public StandInPin(PinDirection direction, Guid category, Guid majorType)
		{
			Direction = direction;
			Category = category;
			// Every pin starts with the same format, whatever its direction, category or major
			// type: RGB32 VideoInfo at 176 by 144 and 333333 units of 100 ns per frame. A real
			// DirectShow pin reports the format of its device instead.
			var vih = new VideoInfoHeader { AvgTimePerFrame = 333333 };
			vih.BmiHeader.Width = 176;
			vih.BmiHeader.Height = 144;
			_format = new AMMediaType { majorType = majorType, subType = MediaSubType.RGB32, formatType = FormatType.VideoInfo };
			_formatBytes = new byte[Marshal.SizeOf(typeof(VideoInfoHeader))];
			GCHandle handle = GCHandle.Alloc(_formatBytes, GCHandleType.Pinned);
			Marshal.StructureToPtr(vih, handle.AddrOfPinnedObject(), false);
			handle.Free();
		}

		public PinDirection Direction { get; private set; }
		public Guid Category { get; private set; }

		public int EnumMediaTypes(out IEnumMediaTypes enumMediaTypes)
		{
			enumMediaTypes = null;
			// The stub gives no enumerator and returns E_NOTIMPL, unlike a DirectShow pin, which
			// enumerates its preferred media types.
			return DsError.E_NOTIMPL;
		}

		public int GetFormat(out AMMediaType mediaType)
		{
			mediaType = new AMMediaType { majorType = _format.majorType, subType = _format.subType, formatType = _format.formatType, formatSize = _formatBytes.Length };
			mediaType.formatPtr = Marshal.AllocCoTaskMem(_formatBytes.Length);
			Marshal.Copy(_formatBytes, 0, mediaType.formatPtr, _formatBytes.Length);
			return 0;
		}

		public int SetFormat(AMMediaType mediaType)
		{
			// The stub accepts any media type without a check, unlike a real IAMStreamConfig,
			// which can reject an unsupported type.
			_format = new AMMediaType { majorType = mediaType.majorType, subType = mediaType.subType, formatType = mediaType.formatType };
			_formatBytes = new byte[mediaType.formatSize];
			Marshal.Copy(mediaType.formatPtr, _formatBytes, 0, mediaType.formatSize);
			return 0;
		}
	}

	public class AVIDec : StandInFilter { }
	public class InfTee : StandInFilter { }
	public class SmartTee : StandInFilter { }
	public class NullRenderer : StandInFilter { }
	public class ACMWrapper : StandInFilter { }
	public class VideoRenderer : StandInFilter { }
	public class VideoRendererDefault : StandInFilter { }
	public class VideoMixingRenderer : StandInFilter { }
	public class VideoMixingRenderer9 : StandInFilter { }

	/// <summary>The stand-in audio capture device.</summary>
	public class AudioCaptureDevice : StandInFilter { }

	/// <summary>The filter graph: keeps its filters, runs and stops them with itself; raises no events.</summary>
	public class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaPosition, IMediaFilter
	{
		public List<IBaseFilter> Filters { get; } = new List<IBaseFilter>();

		public int AddFilter(IBaseFilter filter, string name)
		{
			if (filter == null)
				return DsError.E_POINTER;

			// The graph holds its own reference, as DirectShow's does: the creator of a COM filter may release
			// its wrapper once the filter is added. Mono hands back the stand-in's object behind the wrapper.
			if (Marshal.IsComObject(filter))
			{
				IntPtr unknown = Marshal.GetIUnknownForObject(filter);
				filter = (IBaseFilter)Marshal.GetObjectForIUnknown(unknown);
				Marshal.Release(unknown);
			}

			Filters.Add(filter);
			// The name is stored as given, so a null name stays null. DirectShow instead makes up
			// a unique name for a null or duplicate one.
			return filter.JoinFilterGraph(this, name);
		}

		public int Run()
		{
			foreach (IBaseFilter filter in Filters)
				filter.Run(0);
			return 0;
		}

		int IMediaFilter.Run(long tStart)
		{
			return Run();
		}

		public int Stop()
		{
			foreach (IBaseFilter filter in Filters)
				filter.Stop();
			return 0;
		}

		public int SetSyncSource(IReferenceClock clock)
		{
			return 0;
		}

		public int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int timeout)
		{
			eventCode = 0;
			param1 = param2 = IntPtr.Zero;
			// The stub always returns E_ABORT, which DirectShow returns when the timeout passes
			// without an event. So callers see a graph that never raises an event, such as
			// Complete.
			return DsError.E_ABORT;
		}

		public int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2)
		{
			return 0;
		}

		public int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData)
		{
			return 0;
		}

		public int put_CurrentPosition(double position)
		{
			return 0;
		}
	}

	public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
	{
		public int SetFiltergraph(IGraphBuilder graph)
		{
			return 0;
		}

		public int FindInterface(Guid? category, Guid? type, IBaseFilter filter, Guid riid, out object o)
		{
			o = null;
			foreach (Type i in filter.GetType().GetInterfaces())
			{
				if (i.GUID == riid)
				{
					o = filter;
					return 0;
				}
			}
			return DsError.E_NOINTERFACE;
		}

		public int RenderStream(Guid? category, Guid? type, object source, IBaseFilter compressor, IBaseFilter renderer)
		{
			// The stub connects no filters and builds no chain, unlike DirectShow, which inserts
			// and connects filters from the source to the renderer.
			return 0;
		}
	}
	#endregion

	#region Utilities
	public class DsROTEntry : IDisposable
	{
		/// <summary>
		/// The stub does not register the graph in the Running Object Table, unlike DirectShowLib,
		/// which does; Dispose has nothing to remove.
		/// </summary>
		public DsROTEntry(IGraphBuilder graph)
		{
		}

		public void Dispose()
		{
		}
	}

	public static class DsError
	{
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_NOINTERFACE = unchecked((int)0x80004002);
		public const int E_POINTER = unchecked((int)0x80004003);
		public const int E_ABORT = unchecked((int)0x80004004);

		public static string GetErrorText(int hr)
		{
			// The stub gives only the code in hex, such as "HRESULT 0x80004001" for E_NOTIMPL,
			// where DirectShowLib returns the system's message text.
			return String.Format("HRESULT 0x{0:X8}", hr);
		}
	}

	public static class DsUtils
	{
		public static void FreeAMMediaType(AMMediaType mediaType)
		{
			if (mediaType != null && mediaType.formatPtr != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(mediaType.formatPtr);
				mediaType.formatPtr = IntPtr.Zero;
				mediaType.formatSize = 0;
			}
		}
	}

	public static class DsFindPin
	{
		public static IPin ByCategory(IBaseFilter filter, Guid category, int index)
		{
			return Find(filter, pin => pin.Category == category, index);
		}

		public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
		{
			return Find(filter, pin => pin.Direction == direction, index);
		}

		private static IPin Find(IBaseFilter filter, Predicate<StandInPin> match, int index)
		{
			// Pins are found only on StandInFilter objects; for any other filter the list is empty
			// and the result is null. DirectShowLib enumerates the pins of any filter through
			// IBaseFilter.
			StandInFilter standIn = filter as StandInFilter;
			List<StandInPin> pins = standIn == null ? new List<StandInPin>() : standIn.Pins.FindAll(match);
			return index < pins.Count ? pins[index] : null;
		}
	}

	/// <summary>A device that the stand-in lists.</summary>
	public class DsDevice
	{
		private static readonly DsDevice[] Devices =
		{
			new DsDevice(FilterCategory.VideoInputDevice, "Melledor Shared Memory Source", @"@device:sw:melledor\smsource", typeof(SMSource)),
			new DsDevice(FilterCategory.VideoInputDevice, "Melledor Bitmap Source", @"@device:sw:melledor\bmpsource", typeof(BMPSource)),
			new DsDevice(FilterCategory.VideoInputDevice, "Melledor YV12 Source", @"@device:sw:melledor\yv12source", typeof(YV12Source)),
			new DsDevice(FilterCategory.AudioInputDevice, "Stand-in Microphone", @"@device:cm:stand-in\microphone", typeof(AudioCaptureDevice)),
		};

		private readonly Guid _category;

		private DsDevice(Guid category, string name, string devicePath, Type filterType)
		{
			_category = category;
			Name = name;
			DevicePath = devicePath;
			Mon = new DeviceMoniker(devicePath, filterType);
		}

		public string Name { get; private set; }
		public string DevicePath { get; private set; }
		public IMoniker Mon { get; private set; }

		public static DsDevice[] GetDevicesOfCat(Guid category)
		{
			return Array.FindAll(Devices, device => device._category == category);
		}
	}

	/// <summary>The moniker of a listed device: binds to a new instance of its filter.</summary>
	internal class DeviceMoniker : IMoniker
	{
		private readonly string _displayName;
		private readonly Type _filterType;

		public DeviceMoniker(string displayName, Type filterType)
		{
			_displayName = displayName;
			_filterType = filterType;
		}

		public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
		{
			// The stub ignores riid and the binding context and makes a new filter of the listed
			// type on each call.
			ppvResult = Activator.CreateInstance(_filterType);
		}

		public void GetDisplayName(IBindCtx pbc, IMoniker pmkToLeft, out string ppszDisplayName)
		{
			ppszDisplayName = _displayName;
		}

		/// <summary>
		/// These members throw NotImplementedException, where a system device moniker implements
		/// them.
		/// </summary>
		public void GetClassID(out Guid pClassID) { throw new NotImplementedException(); }
		public int IsDirty() { throw new NotImplementedException(); }
		public void Load(IStream pStm) { throw new NotImplementedException(); }
		public void Save(IStream pStm, bool fClearDirty) { throw new NotImplementedException(); }
		public void GetSizeMax(out long pcbSize) { throw new NotImplementedException(); }
		public void BindToStorage(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riid, out object ppvObj) { throw new NotImplementedException(); }
		public void Reduce(IBindCtx pbc, int dwReduceHowFar, ref IMoniker ppmkToLeft, out IMoniker ppmkReduced) { throw new NotImplementedException(); }
		public void ComposeWith(IMoniker pmkRight, bool fOnlyIfNotGeneric, out IMoniker ppmkComposite) { throw new NotImplementedException(); }
		public void Enum(bool fForward, out IEnumMoniker ppenumMoniker) { throw new NotImplementedException(); }
		public int IsEqual(IMoniker pmkOtherMoniker) { throw new NotImplementedException(); }
		public void Hash(out int pdwHash) { throw new NotImplementedException(); }
		public int IsRunning(IBindCtx pbc, IMoniker pmkToLeft, IMoniker pmkNewlyRunning) { throw new NotImplementedException(); }
		public void GetTimeOfLastChange(IBindCtx pbc, IMoniker pmkToLeft, out System.Runtime.InteropServices.ComTypes.FILETIME pFileTime) { throw new NotImplementedException(); }
		public void Inverse(out IMoniker ppmk) { throw new NotImplementedException(); }
		public void CommonPrefixWith(IMoniker pmkOther, out IMoniker ppmkPrefix) { throw new NotImplementedException(); }
		public void RelativePathTo(IMoniker pmkOther, out IMoniker ppmkRelPath) { throw new NotImplementedException(); }
		public void ParseDisplayName(IBindCtx pbc, IMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out IMoniker ppmkOut) { throw new NotImplementedException(); }
		public int IsSystemMoniker(out int pdwMksys) { throw new NotImplementedException(); }
	}
	#endregion
}
