using System;
using System.Reflection;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace Melledor.Encoder.DirectShow
{
	/// <summary>
	/// Finds capture devices and sets their formats through the DirectShow API.
	/// </summary>
	public static class DsUtility
	{
		/// <summary>
		/// Creates the filter of the video input device with the given path, else with the given name (or, where allowed, a name that contains or is contained in it).
		/// </summary>
		/// <returns>The device's filter, or null when no device matches.</returns>
		public static IBaseFilter GetVideoDeviceFilter(string path, string name, bool allowPartialNameMatch)
		{
			return GetDeviceFilter(FilterCategory.VideoInputDevice, path, name, allowPartialNameMatch);
		}

		/// <summary>
		/// Creates the filter of the audio input device with the given path, else with the given name.
		/// </summary>
		/// <returns>The device's filter, or null when no device matches.</returns>
		public static IBaseFilter GetAudioDeviceFilter(string path, string name)
		{
			return GetDeviceFilter(FilterCategory.AudioInputDevice, path, name, false);
		}

		/// <summary>
		/// Sets the format of the filter's capture pin.
		/// </summary>
		public static void SetCaptureFormat(IBaseFilter filter, Guid subType, long avgTimePerFrame, int width, int height)
		{
			SetFormat(filter, PinCategory.Capture, subType, avgTimePerFrame, width, height);
		}

		/// <summary>
		/// Sets the format of the filter's preview pin.
		/// </summary>
		public static void SetPreviewFormat(IBaseFilter filter, Guid subType, long avgTimePerFrame, int width, int height)
		{
			SetFormat(filter, PinCategory.Preview, subType, avgTimePerFrame, width, height);
		}

		/// <summary>
		/// Routes the crossbar's input pin with the given index to its video decoder output.
		/// </summary>
		public static void SetCrossbarInputIndex(IAMCrossbar crossbar, int index)
		{
			int outputPinCount, inputPinCount;
			// A failed get_PinCounts, a null crossbar or an out-of-range index leaves the routing
			// unchanged.
			if (crossbar == null || index < 0 || crossbar.get_PinCounts(out outputPinCount, out inputPinCount) < 0 || index >= inputPinCount)
				return;

			for (int i = 0; i < outputPinCount; i++)
			{
				int related;
				PhysicalConnectorType type;
				// Only the first output pin of the video-decoder type is routed; pins whose info
				// cannot be read are passed over.
				if (crossbar.get_CrossbarPinInfo(false, i, out related, out type) >= 0 && type == PhysicalConnectorType.Video_VideoDecoder)
				{
					crossbar.Route(i, index);
					return;
				}
			}
		}

		/// <summary>
		/// Names a media subtype: its name in <see cref="MediaSubType"/>, else its FourCC, else the GUID.
		/// </summary>
		public static string GetMediaSubTypeString(Guid subType)
		{
			// The first public static field equal to the GUID gives the name, in the order
			// GetFields returns the fields.
			foreach (FieldInfo field in typeof(MediaSubType).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (subType.Equals(field.GetValue(null)))
					return field.Name;
			}

			byte[] bytes = subType.ToByteArray();
			// Subtypes built from a FourCC share this tail and hold the FourCC in their first four
			// bytes. ToByteArray stores that first field little-endian, so the characters come out
			// in order.
			if (subType != Guid.Empty && subType.ToString().EndsWith("-0000-0010-8000-00aa00389b71"))
				return System.Text.Encoding.ASCII.GetString(bytes, 0, 4);

			return subType.ToString();
		}

		private static IBaseFilter GetDeviceFilter(Guid category, string path, string name, bool allowPartialNameMatch)
		{
			DsDevice[] devices = DsDevice.GetDevicesOfCat(category);

			DsDevice device = null;
			// Matching runs in this order: exact device path, then exact name, then, only when
			// allowed, either name containing the other. All matching ignores case, and the first
			// device in enumeration order wins at each step.
			if (!String.IsNullOrEmpty(path))
				device = Array.Find(devices, d => String.Equals(d.DevicePath, path, StringComparison.OrdinalIgnoreCase));
			if (device == null && !String.IsNullOrEmpty(name))
				device = Array.Find(devices, d => String.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
			if (device == null && !String.IsNullOrEmpty(name) && allowPartialNameMatch)
				device = Array.Find(devices, d => d.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 ||
					name.IndexOf(d.Name, StringComparison.OrdinalIgnoreCase) >= 0);
			if (device == null)
				return null;

			object filter;
			Guid iid = typeof(IBaseFilter).GUID;
			device.Mon.BindToObject(null, null, ref iid, out filter);
			// Any object that does not offer IBaseFilter comes back as null.
			return filter as IBaseFilter;
		}

		private static void SetFormat(IBaseFilter filter, Guid category, Guid subType, long avgTimePerFrame, int width, int height)
		{
			// Only the first pin of the category is configured.
			IAMStreamConfig streamConfig = DsFindPin.ByCategory(filter, category, 0) as IAMStreamConfig;
			AMMediaType mediaType;
			if (streamConfig == null || streamConfig.GetFormat(out mediaType) < 0)
				return;

			try
			{
				// Only VIDEOINFOHEADER formats are changed; any other format type is left alone. A
				// zero or negative argument keeps the pin's current value for that field.
				if (mediaType.formatType == FormatType.VideoInfo && mediaType.formatPtr != IntPtr.Zero)
				{
					VideoInfoHeader vih = new VideoInfoHeader();
					Marshal.PtrToStructure(mediaType.formatPtr, vih);

					if (subType != Guid.Empty)
						mediaType.subType = subType;
					if (avgTimePerFrame > 0)
						vih.AvgTimePerFrame = avgTimePerFrame;
					if (width > 0 && height > 0)
					{
						vih.BmiHeader.Width = width;
						vih.BmiHeader.Height = height;
					}

					// The edited header goes back into the media type's own format block, so
					// SetFormat receives the changes.
					Marshal.StructureToPtr(vih, mediaType.formatPtr, false);
					streamConfig.SetFormat(mediaType);
				}
			}
			finally
			{
				// The media type from GetFormat is freed even when its format is not changed.
				DsUtils.FreeAMMediaType(mediaType);
			}
		}
	}
}
