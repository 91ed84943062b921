// Stand-ins for the two ad services (Unity Ads, Google Mobile Ads), which cannot be had here:
// no ad is ever loaded or served; each Show is counted so that the host can print that an ad was asked for.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static int Shown;
		public static void Show() { Shown++; }
	}
}

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		public static int Shown;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { }
		public bool IsLoaded() { return false; }
		public void Show() { Shown++; }
	}
}
