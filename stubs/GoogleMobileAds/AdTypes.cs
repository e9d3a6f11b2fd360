// Stand-in for the Google Mobile Ads plugin's AdSize and AdRequest, written for this build from its callers: no Google Mobile Ads here.
namespace GoogleMobileAds.Api {
	// src only names these in its client interfaces; no ad is requested.
	public class AdSize {
		public int Width { get; private set; }
		public int Height { get; private set; }

		public AdSize(int width, int height) {
			Width = width;
			Height = height;
		}
	}

	public class AdRequest { }
}
