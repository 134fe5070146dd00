namespace ElraVia
{
	/// <summary>
	/// Implemented by each platform head and registered in DependencyService.
	/// </summary>
	public interface IDeviceInfo
	{
		string DeviceUniqueId();
		string Model();
		string DeviceName();
		string SystemName();
		string SSID();
	}
}
