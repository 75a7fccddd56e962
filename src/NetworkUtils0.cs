/*
 * Network facts of the device. IsSupport_ipv6_only starts as whether this host's network
 * interfaces carry IPv6 addresses only (loopback left out); App sets it at start-up from the build.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

public static class NetworkUtils0
{
	public static bool IsSupport_ipv6_only = HasOnlyIpv6();

	static bool HasOnlyIpv6()
	{
		bool has_v4 = false;
		bool has_v6 = false;
		try
		{
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
					|| ni.OperationalStatus != OperationalStatus.Up)
				{
					continue;
				}
				foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
				{
					if (a.Address.AddressFamily == AddressFamily.InterNetwork) has_v4 = true;
					else if (a.Address.AddressFamily == AddressFamily.InterNetworkV6) has_v6 = true;
				}
			}
		}
		catch (NetworkInformationException)
		{
			return false;
		}
		return has_v6 && !has_v4;
	}
}
