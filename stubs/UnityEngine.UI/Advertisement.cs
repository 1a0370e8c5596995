// Stand-in for UnityEngine.Advertisements' Advertisement, ShowOptions and ShowResult: no ad is shown (the engine is not available here).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		// Shows nothing and reports the ad as watched to the end at once.
		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Advertisement " + placementId + ": no ad is shown, reported as finished");
			showOptions?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
