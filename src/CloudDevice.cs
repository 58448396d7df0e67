/// <summary>
/// The device id the cloud server assigned at registration.
/// </summary>
public class CloudDevice
{
	public string DeviceId { get; set; }
}
