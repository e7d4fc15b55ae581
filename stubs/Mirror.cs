// Stand-in for Mirror's client: whether this game is connected, set by the host.
namespace Mirror;

public static class NetworkClient
{
	public static bool active;
}
