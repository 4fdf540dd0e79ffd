using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DesktopCapture
{
	internal static class Program
	{
		/// <summary>
		/// Gets the settings of this machine.
		/// </summary>
		public static LocalSettings LocalSettings { get; } = new LocalSettings();

		/// <summary>
		/// Gets whether the Intel hardware H.265 encoder is available (it is a device; none here).
		/// </summary>
		public static bool IntelH265EncoderSupport
		{
			get { return false; }
		}

		/// <summary>
		/// Runs the main form with the profile file named on the command line, or a default profile.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			// Both calls must come before the first form is created;
			// SetCompatibleTextRenderingDefault throws once a window exists.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// Only the first argument is read; any further ones are ignored.
			string profileFile = args.Length > 0 ? args[0] : null;
			// With no argument, MainForm gets a "Default" profile and a null file name.
			Application.Run(new MainForm(profileFile == null ? new Profile("Default") : LoadProfile(profileFile), profileFile));
		}

		/// <summary>
		/// Reads a profile file written by <see cref="XmlSerializer"/>.
		/// </summary>
		public static Profile LoadProfile(string fileName)
		{
			// A missing file or malformed XML throws here and ends Main before the form opens.
			using (StreamReader reader = new StreamReader(fileName))
				return (Profile)new XmlSerializer(typeof(Profile)).Deserialize(reader);
		}

		/// <summary>
		/// Writes a line to the log.
		/// </summary>
		public static void Log(string message)
		{
			// Local time on a 24-hour clock with milliseconds, then the message.
			Console.WriteLine("{0:HH:mm:ss.fff} {1}", DateTime.Now, message);
		}
	}
}
