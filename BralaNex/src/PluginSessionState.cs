/*
 * Plugin load outcome: loaded, unloaded or failed, valued 0 to 2.
 */
namespace BralaNex
{
	public enum PluginSessionState
	{
		PSS_LOADED,
		PSS_UNLOADED,
		PSS_FAILED
	}
}
