/*
 * Declares enums for an ad's screen position and a user's gender.
 */
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top = 0,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	public enum Gender
	{
		Unknown = 0,
		Male,
		Female,
	}
}
