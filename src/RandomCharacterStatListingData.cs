// The catalogue singleton of random fighter stats. The random stat spread itself lives in
// CharacterListingData.SetCharacterRandomBaseStatUpgrade; deleting the save drops this instance
// with the other catalogues (MainMenuManager.OnDeleteDataConfirmationClosed).
public class RandomCharacterStatListingData {

	static RandomCharacterStatListingData _instance = null;
	public static RandomCharacterStatListingData instance { get { return _instance ?? (_instance = new RandomCharacterStatListingData()); } set { _instance = value; } }

	private RandomCharacterStatListingData () {
	}
}
