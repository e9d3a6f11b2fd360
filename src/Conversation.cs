using System.Collections.Generic;

// One conversation of the battle dialogs: the lines in the order they are spoken. districtOwner
// is the district it belongs to (a stage owner's name, "Prologue" or "Kingpin").
public class Conversation {

	public enum ConversationType { INTRO, ENDING_WIN, ENDING_LOSE, BOSS }

	// One spoken line: "Player" speaks for the user's leader, any other name for the enemy side.
	public class Dialog {
		public string name;
		public string dialog;

		public Dialog (string name, string dialog) {
			this.name = name;
			this.dialog = dialog;
		}
	}

	public string districtOwner;
	public int areaIndex;
	public ConversationType type;
	public List<Dialog> dialogs = new List<Dialog>();

	public Conversation (string districtOwner, int areaIndex, ConversationType type) {
		this.districtOwner = districtOwner;
		this.areaIndex = areaIndex;
		this.type = type;
	}
}
