using System.Xml.Serialization;
using V264Filters.Interop;

namespace Melledor.Encoder.Controllers
{
	/// <summary>
	/// The camera switching options of a profile.
	/// </summary>
	public abstract class Controller
	{
	}

	/// <summary>
	/// Camera switching through an APEC controller.
	/// </summary>
	public class ApecController : Controller
	{
	}

	/// <summary>
	/// Camera switching through a Molynx controller.
	/// </summary>
	public class MolynxController : Controller
	{
	}

	/// <summary>
	/// Camera switching through the Melledor shared-memory source of the graph.
	/// </summary>
	public class MelledorSourceController : Controller
	{
		/// <summary>
		/// Gets or sets the shared-memory source the controller switches; the encoder hands it on when it builds the graph.
		/// </summary>
		[XmlIgnore]
		public ISMSource ISMSource { get; set; }
	}
}
