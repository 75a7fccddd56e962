/*
 * Network facts of the device. IsSupport_ipv6_only: whether the network may be IPv6 only, which
 * App sets at start-up from the build.
 */

public static class NetworkUtils0
{
	public static bool IsSupport_ipv6_only;
}
