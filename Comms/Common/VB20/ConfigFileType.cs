namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Specifies the type of configuration file.
	/// </summary>
	public enum ConfigFileType : byte
	{
		/// <summary>
		/// No configuration file is specified.
		/// </summary>
		None = 255,
		/// <summary>
		/// Specifies the server configuration.
		/// </summary>
		Server = 0,
		/// <summary>
		/// Specifies the operator configuration.
		/// </summary>
		Operator = 1,
		/// <summary>
		/// Specifies the profiles configuration.
		/// </summary>
		Profiles = 2,
		/// <summary>
		/// Specifies the interface configuration.
		/// </summary>
		Interface = 3,
		/// <summary>
		/// Specifies the record configuration.
		/// </summary>
		Record = 4 ,
		/// <summary>
		/// Specifies the motion configuration.
		/// </summary>
		Motion = 5,
		/// <summary>
		/// Specifies the IP Camera configuration.
		/// </summary>
		IP_Camera = 6,
	}
}
