// Stand-in for the StartApp ad plugin: there is no ad network here, so no ad is ever loaded or
// shown and the back button is never taken by an ad.
using UnityEngine;

namespace StartApp
{
	public static class StartAppWrapper
	{
		public static void loadAd()
		{
			Engine.Record("StartApp loadAd: no ad network");
		}

		public static bool onBackPressed(string gameObjectName)
		{
			return false;
		}
	}
}
