/*
 * Runs the two-speaker conversations for a stage's intro, boss and ending. A Start method sets its
 * mode flag, stores an optional callback, picks the conversation for the current stage, loads the
 * clan logo and portraits, disables the joystick and fades the panel in; FadeInRoot then shows the
 * first line. Each click on the panel either completes the typing of the current line or moves to
 * the next one. After the last line, the matching End method runs the callback once, marks the
 * dialog finished and fades out.
 */
using UnityEngine;
using System.Collections;

public class DialogManager : MonoBehaviour 
{
	private const string ICON_PATH = "Sprites/GlitchSprites/";
	private const string ICON_PATH_MINION = "Sprites/UI3.0/VersusAndDialogSprites/Minions_Silhouette";

	private const string PROLOGUE_DISTRICT = "Prologue";
	private const string KINGPIN_DISTRICT = "Kingpin";

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the latest live instance or is null.
	/// </summary>
	public static DialogManager instance;

	/// <summary>
	/// Flags other code can poll. Each is cleared when its dialog starts and set when it ends,
	/// whether through the last line or a skip.
	/// </summary>
	public bool didFinishIntroDialog;
	public bool didFinishEndingDialog;
	public bool didFinishBossDialog;

	public UIWidget root;
	public UnityEngine.GameObject bottomAnchor;
	public UI2DSprite playerSprite;
	public UI2DSprite enemySprite;
	public UI2DSprite clanLogo;
	public UILabel name;
	public UILabel dialog;

	public BoxCollider dialogCollider;

	public Shader transparentShader;
	public Shader grayscaleShader;

	private bool didWin;
	private bool onIntroDialog;
	private bool onEndingDialog;
	private bool onBossDialog;
	private bool isAnimatingDialog;

	/// <summary>
	/// Holds the line count of the current conversation; SetConversation overwrites the initial 2.
	/// </summary>
	private int maxDialogCount = 2;
	private int dialogCount;
	/// <summary>
	/// Full text of the line being typed, kept so a click can show it at once.
	/// </summary>
	private string currentDialog;

	private Color32 disabledColor;

	private Conversation conversation;

	private System.Action onFinishDialog;

	/// <summary>
	/// Lazily cached singletons: the first access stores the instance and later accesses reuse it.
	/// </summary>
	protected PlayerDataController playerDataController
	{
		get
		{
			return _playerDataController ?? (_playerDataController = PlayerDataController.instance);
		}
	}

	protected StageListingData stageListing
	{
		get
		{
			return _stageListing ?? (_stageListing = StageListingData.instance);
		}
	}

	public AudioManager audioManager
	{
		get
		{
			return _audioManager ?? (_audioManager = AudioManager.instance);
		}
	}
	
	public GameAmbience gameAmbience
	{
		get
		{
			return _gameAmbience ?? (_gameAmbience = CBattleManager.GetInstance().gameAmbience);
		}
	}

	private PlayerDataController _playerDataController;
	private StageListingData _stageListing;
	private AudioManager _audioManager;
	private GameAmbience _gameAmbience;

	void Awake()
	{
		instance = this;
		didFinishIntroDialog = false;
		didFinishEndingDialog = false;

		disabledColor = new Color32(64, 64, 64, 255);
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Update()
	{
	}


	public void StartIntroDialog()
	{
		StartIntroDialog(string.Empty, null);
	}

	public void StartIntroDialog(string fullName)
	{
		StartIntroDialog(fullName, null);
	}

	public void StartIntroDialog(string fullName, System.Action onFinishDialog)
	{
		didFinishIntroDialog = false;

		this.onFinishDialog = onFinishDialog;

		onIntroDialog = true;
		dialogCount = 0;

		JoyStickController.instance.EnableAll(false);

		// SetConversation must run before SetClanLogo, which reads conversation.districtOwner.
		ResetDialogContent();
		SetConversation(Conversation.ConversationType.INTRO);
		SetClanLogo(Conversation.ConversationType.INTRO, fullName);

		SetCharacters();

		StartCoroutine("FadeInRoot");
	}

	public void EndIntroDialog()
	{
		didFinishIntroDialog = true;
		onIntroDialog = false;

		if(onFinishDialog != null)
		{
			// The callback is cleared after one call, so a later End call does not fire it again.
			onFinishDialog();
			onFinishDialog = null;
		}

		StartCoroutine("FadeOutRoot");

		JoyStickController.instance.EnableAll(true);
	}

	public void StartEndingDialog(bool didWin)
	{
		StartEndingDialog(didWin, string.Empty, null);
	}

	public void StartEndingDialog(bool didWin, string fullName)
	{
		StartEndingDialog(didWin, fullName, null);
	}

	public void StartEndingDialog(bool didWin, string fullName, System.Action onFinishDialog)
	{
		this.didWin = didWin;

		this.onFinishDialog = onFinishDialog;

		ResetDialogContent();
		SetConversation(didWin ? Conversation.ConversationType.ENDING_WIN : Conversation.ConversationType.ENDING_LOSE);
		SetClanLogo(didWin ? Conversation.ConversationType.ENDING_WIN : Conversation.ConversationType.ENDING_LOSE, fullName);

		SetCharacters ();

		// Unlike intro and boss, the mode flag, counter reset and fade-in wait 0.2 s. Until then
		// OnClickDialog finds no active mode and does nothing.
		Invoke("StartEndingDialogDelayed", 0.2f);
	}

	void StartEndingDialogDelayed()
	{
		didFinishEndingDialog = false;
		
		onEndingDialog = true;
		dialogCount = 0;

		JoyStickController.instance.EnableAll(false);
		
		StartCoroutine("FadeInRoot");
	}

	public void EndEndingDialog()
	{
		didFinishEndingDialog = true;
		onEndingDialog = false;

		if(onFinishDialog != null)
		{
			onFinishDialog();
			onFinishDialog = null;
		}

		StartCoroutine("FadeOutRoot");
	}

	public void StartBossDialog()
	{
		StartBossDialog(string.Empty, null);
	}

	public void StartBossDialog(string fullName)
	{
		StartBossDialog(fullName, null);
	}

	public void StartBossDialog(string fullName, System.Action onFinishDialog)
	{
		this.onFinishDialog = onFinishDialog;

		didFinishBossDialog = false;

		onBossDialog = true;
		dialogCount = 0;

		JoyStickController.instance.EnableAll(false);

		ResetDialogContent();
		SetConversation(Conversation.ConversationType.BOSS);
		SetClanLogo(Conversation.ConversationType.BOSS, fullName);

		SetCharacters();

		StartCoroutine("FadeInRoot");
	}

	public void EndBossDialog()
	{
		didFinishBossDialog = true;
		onBossDialog = false;

		if(onFinishDialog != null)
		{
			onFinishDialog();
			onFinishDialog = null;
		}

		StartCoroutine("FadeOutRoot");

		JoyStickController.instance.EnableAll(true);
	}

	void ShowDialog()
	{
		// Lines spoken by "Player" light the player portrait and dim the enemy; other speakers do
		// the reverse.
		if(conversation.dialogs[dialogCount].name == "Player")
		{
			playerSprite.color = Color.white;
			enemySprite.color = disabledColor;
			name.text = playerDataController.GetMember(0).userName;
			dialog.text = currentDialog = conversation.dialogs[dialogCount].dialog;

			// Stopping first keeps a single typing animation writing to the label.
			StopCoroutine("AnimateDialog");
			StartCoroutine("AnimateDialog", dialog);
		}
		else
		{
			playerSprite.color = disabledColor;
			enemySprite.color = Color.white;

			if(playerDataController.isStage0 || CBattleManager.GetInstance().postStage0)
			{	
				// In the prologue, the placeholder speaker "???" is replaced by the alterName of
				// the last enemy in the battle's enemy list.
				if(conversation.dialogs[dialogCount].name == "???")
				{
					name.text = CBattleManager.GetInstance().GetEnemies()[CBattleManager.GetInstance().GetEnemies().Count - 1].cdata.alterName;
				}
				else
				{
					name.text = conversation.dialogs[dialogCount].name;
				}
			}
			else
			{
				name.text = conversation.dialogs[dialogCount].name;
			}


			dialog.text = currentDialog = conversation.dialogs[dialogCount].dialog;

			StopCoroutine("AnimateDialog");
			StartCoroutine("AnimateDialog", dialog);
		}


	}

	IEnumerator AnimateDialog(UILabel label)
	{
		string msg = label.text;
		label.text = "";

		isAnimatingDialog = true;


		// i runs up to msg.Length inclusive, so the last step shows the whole string. A
		// 40-character line takes 41 steps of 0.025 s, about one second, with a tick sound at each
		// step.
		for(int i = 0; i <= msg.Length; i++)
		{
			label.text = msg.Substring(0, i);
			AudioManager.instance.play_sfx("Audio/SFX2.0/Dialouge tick 2", Vector3.zero, 0.15f);
			yield return new WaitForSeconds(0.025f);
		}
		
		isAnimatingDialog = false;
	}

	public void ResetDialogContent()
	{
		name.text = string.Empty;
		dialog.text = string.Empty;
	}

	public void OnClickDialog()
	{
		// A click during typing only finishes the current line; the next click advances.
		if(isAnimatingDialog)
		{
			StopCoroutine("AnimateDialog");
			
			isAnimatingDialog = false;
			dialog.text = currentDialog;

			// The collider is off for 0.05 s, so a second tap landing right after the line is
			// completed is not received.
			dialogCollider.enabled = false;

			Invoke("DelayedColliderEnabling", 0.05f);
		}
		else
		{
			// The counter is incremented before the comparison. With 3 lines, clicks move it to 1
			// and 2, which are shown, and 3 ends the dialog.
			dialogCount++;

			if(onIntroDialog)
			{
				if(dialogCount < maxDialogCount)
				{
					ShowDialog();
				}
				else
				{
					EndIntroDialog();
				}
			} 
			else if(onEndingDialog)
			{
				if(dialogCount < maxDialogCount)
				{
					ShowDialog();
				}
				else
				{
					EndEndingDialog();
				}
			}
			else if(onBossDialog)
			{
				if(dialogCount < maxDialogCount)
				{
					ShowDialog();
				}
				else
				{
					EndBossDialog();
				}
			}
		}
	}

	void DelayedColliderEnabling()
	{
		dialogCollider.enabled = true;
	}

	void SetConversation(Conversation.ConversationType cType)
	{
		// Prologue stages use conversation 0 of the prologue district, area 8 uses the Kingpin
		// district indexed by areaIndex, and other stages look up by stage name.
		if(playerDataController.isStage0 || CBattleManager.GetInstance().postStage0)
		{
			conversation = DialogListingData.instance.GetConversation(PROLOGUE_DISTRICT, 0, cType);
		}
		else if(stageListing.GetCurrentStage().area == 8)
		{
			conversation = DialogListingData.instance.GetConversation(KINGPIN_DISTRICT, stageListing.GetCurrentStage().areaIndex, cType);
		}
		else
		{
			conversation = DialogListingData.instance.GetConversation(stageListing.GetCurrentStage().name, stageListing.GetCurrentStage().areaIndex, cType);
		}

		// ShowDialog indexes dialogs by dialogCount, so this count bounds every line shown.
		maxDialogCount = conversation.dialogs.Count;
	}

	/// <summary>
	/// Sets the dialog's clan logo based on the Leader number index in playerDataController
	/// </summary>
	/// <param name="cType">Conversation Type just in case we want to have diferrent logos for each ConversationType</param>
	void SetClanLogo(Conversation.ConversationType cType, string fullname = "")
	{
		string SPRITE_PATH = "Sprites/Dialogue/dialogue_clanLogo_";

		switch(cType)
		{
		case Conversation.ConversationType.INTRO:

			// In the prologue, the intro shows the player's own gang logo, named by the
			// description of gangIndex cast to Leader.
			if(conversation.districtOwner == PROLOGUE_DISTRICT)
			{
				Leader leaderEnum = (Leader) playerDataController.gangIndex;  
				string logo = leaderEnum.GetDescription();

				clanLogo.sprite2D = Resources.Load(SPRITE_PATH + logo, typeof(Sprite)) as Sprite;
			}
			else
			{
				string pathIndex = SPRITE_PATH + conversation.districtOwner;

				// For the Kingpin district, a non-empty fullname picks the logo instead of the
				// district name.
				if(conversation.districtOwner == KINGPIN_DISTRICT && fullname != string.Empty)
				{
					pathIndex = SPRITE_PATH + fullname;
				}

				clanLogo.sprite2D = Resources.Load(pathIndex, typeof(Sprite)) as Sprite;
			}

			break;

		case Conversation.ConversationType.ENDING_WIN:

			// A won ending shows the player's gang logo, while a lost ending or a boss dialog
			// shows the district owner's.
			Leader WEnumGang = (Leader) playerDataController.gangIndex;  
			string WLogo = WEnumGang.GetDescription();
			
			clanLogo.sprite2D = Resources.Load(SPRITE_PATH + WLogo, typeof(Sprite)) as Sprite;

			break;

		case Conversation.ConversationType.ENDING_LOSE:

			string LpathIndex = SPRITE_PATH + conversation.districtOwner;

			if(conversation.districtOwner == KINGPIN_DISTRICT && fullname != string.Empty)
			{
				LpathIndex = SPRITE_PATH + fullname;
			}

			clanLogo.sprite2D = Resources.Load(LpathIndex, typeof(Sprite)) as Sprite;

			break;

		case Conversation.ConversationType.BOSS:
			string BpathIndex = SPRITE_PATH + conversation.districtOwner;

			if(conversation.districtOwner == KINGPIN_DISTRICT && fullname != string.Empty)
			{
				BpathIndex = SPRITE_PATH + fullname;
			}

			clanLogo.sprite2D = Resources.Load(BpathIndex, typeof(Sprite)) as Sprite;
			break;
			
		default:
			Leader enumGang = (Leader) playerDataController.gangIndex;  
			string logo2 = enumGang.GetDescription();

			clanLogo.sprite2D = Resources.Load(SPRITE_PATH + logo2, typeof(Sprite)) as Sprite;
			break;
		}
	}

	public void SetCharacters()
	{
		SetPlayerIcon(playerSprite, playerDataController.GetMember(0));

		Stage stage = stageListing.GetCurrentStage();

		if(stage == null)
		{
			// With no current stage, stage 1's data is used.
			stage = stageListing.GetStage(1);
		}

		if(stage.isLeader)
		{
			SetEnemyLeaderIcon(enemySprite, stage.leaderPrefab);
		}
		else
		{
			switch(stage.areaIndex)
			{
			case 1:
				// Random.Range with int bounds excludes the upper value. Area 1 picks silhouettes
				// 1–3, area 2 picks 4–6, area 3 picks 7–9, area 4 picks 10–12, and any other area
				// picks 1–12.
				SetEnemyIcon(enemySprite, Random.Range(1, 4));
				break;
			case 2:
				SetEnemyIcon(enemySprite, Random.Range(4, 7));
				break;
			case 3:
				SetEnemyIcon(enemySprite, Random.Range(7, 10));
				break;
			case 4:
				SetEnemyIcon(enemySprite, Random.Range(10, 13));
				break;
			default:
				SetEnemyIcon(enemySprite, Random.Range(1, 13));
				break;
			}

		}
	}

	void SetPlayerIcon(UI2DSprite playerIcon, CharacterData cdata)
	{
		string name = cdata.characterFirstName;

		playerIcon.sprite2D = Resources.Load(ICON_PATH + name.ToLower()) as Sprite;
		playerIcon.MakePixelPerfect();
		// Reset before the flip, so a flipped portrait does not turn back on the next conversation.
		playerIcon.transform.localScale = Vector3.one;

		FlipBossSprite(playerIcon, name);
	}

	void SetEnemyIcon(UI2DSprite enemyIcon, int index)
	{
		enemyIcon.sprite2D = Resources.Load(ICON_PATH_MINION + index.ToString()) as Sprite;
		enemyIcon.MakePixelPerfect();
	}

	void SetEnemyLeaderIcon(UI2DSprite enemyIcon, string leaderPrefab)
	{
		// The sprite name is the last underscore-separated part of the prefab name, so "A_B_Name"
		// gives "name".
		string[] names = leaderPrefab.Split( new char[] {'_'} );	
		string name = names[names.Length - 1];

		enemyIcon.sprite2D = Resources.Load(ICON_PATH + name.ToLower()) as Sprite;
		// Enemy leaders are mirrored to x = -1. FlipBossSprite multiplies by -1 again for the
		// listed names, so those end at +1, while listed player portraits end at -1.
		enemyIcon.transform.localScale = new Vector3(-1, 1, 1);

		enemyIcon.MakePixelPerfect();
		
		FlipBossSprite(enemyIcon, name);
	}

	void FlipBossSprite(UI2DSprite icon, string firstName)
	{
		firstName = firstName.ToLower();

		//FLIP THESE DUDES CUZ BTA SPRITES
		if(firstName == "allie" || firstName == "jiro" || firstName == "joe" || firstName == "jollie" || firstName == "mother" || firstName == "ninja" || firstName == "oscar" || firstName == "tyler")
		{
			// The pivot is switched to Bottom for the scale change and then restored.
			UIWidget.Pivot pivot = icon.pivot;
			icon.pivot = UIWidget.Pivot.Bottom;
			icon.transform.localScale = new Vector3(icon.transform.localScale.x * -1, 1, 1);
			icon.pivot = pivot;
		}
	}

	IEnumerator FadeInRoot()
	{
		clanLogo.shader = transparentShader;
		bottomAnchor.SetActive(true);
		
		// While the dialog is up, BGM drops to 0.25 and ambience to 0.15 relative volume;
		// FadeOutRoot restores both.
		audioManager.SetRelativeBGMVolume(0.25f);
		gameAmbience.relativeVolume = 0.15f;

		root.gameObject.SetActive(true);

		// Alpha starts at 0 and tweens to 1 over 0.2 s; the first line appears only after that
		// wait.
		root.alpha = 0;
		TweenAlpha.Begin(root.gameObject, 0.2f, 1f);

		yield return new WaitForSeconds(0.2f);
		
		ShowDialog();
	}

	IEnumerator FadeOutRoot()
	{
		clanLogo.shader = grayscaleShader;
		bottomAnchor.SetActive(false);

		audioManager.ResetRelativeBGMVolume();
		gameAmbience.relativeVolume = 1f;

		root.alpha = 1f;

		yield return new WaitForSeconds(0.2f);

		// After 0.2 s, both portraits are dimmed to disabledColor.
		playerSprite.color = enemySprite.color = disabledColor;
	}

	public void SetRootActive(bool active)
	{
		root.gameObject.SetActive(active);
	}

	public void OnClickSkip()
	{
		// Skip ends whichever mode is active, checked in the order intro, boss, ending.
		StopCoroutine("AnimateDialog");
		
		if(onIntroDialog)
		{
			EndIntroDialog();
		}
		else if(onBossDialog)
		{
			EndBossDialog();	
		}
		else if(onEndingDialog)
		{
			EndEndingDialog();
		}
	}

}
