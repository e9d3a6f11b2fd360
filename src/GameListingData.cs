// The game-wide catalogue singleton. Nothing in the scripts reads a value from it any more; deleting
// the save still drops it (MainMenuManager.OnDeleteDataConfirmationClosed) so the next read starts
// fresh, like the other catalogues.
public class GameListingData {

	static GameListingData _instance = null;
	public static GameListingData instance { get { return _instance ?? (_instance = new GameListingData()); } set { _instance = value; } }

	private GameListingData () {
	}
}
