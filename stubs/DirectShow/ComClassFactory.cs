// Stand-in for the COM class registry of Windows, for the stand-in's COM classes ([ComImport] classes, such as
// V264Filters.Interop.AMREncoder, that Encoder creates with new and releases with Marshal.ReleaseComObject).
// Mono creates such a class with CoCreateInstance of "ole32.dll": when this assembly is loaded, "ole32.dll" is
// mapped to the stand-in libole32.so beside it (stubs/ole32), and the factory below is registered there. It makes
// the managed body of the class, which Mono then wraps in a real COM object.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using V264Filters.Interop;

namespace System.Runtime.CompilerServices
{
	/// <summary>Marks the method that runs when the module is loaded (net48 lacks the attribute).</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace DirectShowLib
{
	internal static class ComClassFactory
	{
		private delegate IntPtr CreateInstanceFunction(ref Guid clsid);

		private static readonly CreateInstanceFunction Factory = CreateInstance;

		[DllImport("__Internal")]
		private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

		[DllImport("ole32.dll")]
		private static extern void SetClassFactory(CreateInstanceFunction factory);

		[ModuleInitializer]
		internal static void Register()
		{
			string directory = Path.GetDirectoryName(typeof(ComClassFactory).Assembly.Location);
			mono_dllmap_insert(IntPtr.Zero, "ole32.dll", null, Path.Combine(directory, "libole32.so"), null);
			SetClassFactory(Factory);
		}

		/// <summary>Returns the IUnknown of a new object of the class, or zero for a class that the stand-in does not make.</summary>
		private static IntPtr CreateInstance(ref Guid clsid)
		{
			if (clsid == typeof(AMREncoder).GUID)
				return Marshal.GetIUnknownForObject(new AMREncoderFilter());
			return IntPtr.Zero;
		}
	}
}
