// Stand-in for the AssetBundleManager helper that caches downloaded asset bundles (the game's audio bundles).
using UnityEngine;

public static class AssetBundleManager
{
	// Nothing is downloaded here, so no bundle is ever cached: callers get null, the "not downloaded" answer.
	public static AssetBundle getAssetBundle(string url, int version)
	{
		Debug.Log("AssetBundleManager: no bundle cached for " + url + " v" + version);
		return null;
	}
}
