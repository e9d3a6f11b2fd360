using System.Collections.Generic;
using UnityEngine;

// The battle conversations. Each row after the header is one line: district, area index, type,
// speaker, text (the text may hold commas). Rows of the same district, area index and type make
// one conversation, in file order. Area index 0 serves every area of its district that has no
// conversation of its own.
public class DialogListingData {

	const string TEXTASSET_PATH = "TextAssets/DialogListing";

	static DialogListingData _instance = null;
	public static DialogListingData instance { get { return _instance ?? (_instance = new DialogListingData()); } set { _instance = value; } }

	Dictionary<string, Conversation> _conversations = new Dictionary<string, Conversation>();

	private DialogListingData () {
		Initialize();
	}

	private void Initialize () {
		string[] lines = (Resources.Load(TEXTASSET_PATH) as TextAsset).text.Split('\n');
		for (int i = 1; i < lines.Length; ++i) {
			string[] row = lines[i].Split(',');
			int areaIndex = int.Parse(row[1]);
			Conversation.ConversationType type = (Conversation.ConversationType) System.Enum.Parse(typeof(Conversation.ConversationType), row[2]);
			string key = Key(row[0], areaIndex, type);
			Conversation conversation;
			if (!_conversations.TryGetValue(key, out conversation)) {
				conversation = new Conversation(row[0], areaIndex, type);
				_conversations.Add(key, conversation);
			}
			conversation.dialogs.Add(new Conversation.Dialog(row[3], string.Join(",", row, 4, row.Length - 4)));
		}
	}

	static string Key (string district, int areaIndex, Conversation.ConversationType type) {
		return district + "|" + areaIndex + "|" + type;
	}

	// Null when the district has no conversation of that type.
	public Conversation GetConversation (string district, int areaIndex, Conversation.ConversationType type) {
		Conversation conversation;
		if (_conversations.TryGetValue(Key(district, areaIndex, type), out conversation)) return conversation;
		return _conversations.TryGetValue(Key(district, 0, type), out conversation) ? conversation : null;
	}
}
