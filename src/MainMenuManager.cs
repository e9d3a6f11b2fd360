using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
	public enum CharacterAnimationType
	{
		StretchArms,
		Lean,
		SitOnGround,
		Kneel,
		Smoking,
		StretchNeck,
		Phone,
		WarmingUp,
		RubShoulder,
		SadIdle,
		Music,
		SitAndDrink,
		TapFoot,
		StretchLegs,
		Sit3,
		Sit2,
		Sit1,
		HappyIdle
	}

	public class UnlockableCharacterData
	{
		public string name;
		public int price;
		private Dictionary<string, int> _scenePointMap;
		public string prefabPath;
		private MainMenuUnlockable _mainMenuUnlockable;

		public MainMenuUnlockable mainMenuUnlockable
		{
			get
			{
				return this._mainMenuUnlockable;
			}
		}

		public bool isUnlocked
		{
			get
			{
				// False while no instance has been created yet.
				return (!(this.mainMenuUnlockable != null)) ? false : this.mainMenuUnlockable.isUnlocked;
			}
			set
			{
				if (this.mainMenuUnlockable != null)
				{
					this.mainMenuUnlockable.isUnlocked = value;
				}
			}
		}

		/// <summary>
		/// Columns 0 to 2 are fixed (name, prefab path, price), and every later column maps a scene
		/// key from the header row to a point number in that scene.
		/// </summary>
		public UnlockableCharacterData(string[] rowKey, string[] rowValue)
		{
			this.name = rowValue[0];
			this.prefabPath = rowValue[1];
			this.price = int.Parse(rowValue[2]);
			this._scenePointMap = new Dictionary<string, int>();
			for (int i = 3; i < rowKey.Length; i++)
			{
				this._scenePointMap.Add(rowKey[i], int.Parse(rowValue[i]));
			}
		}

		/// <summary>
		/// -1 means this unlockable has no point in the given scene.
		/// </summary>
		public int GetPoint(string sceneKey)
		{
			if (this._scenePointMap.ContainsKey(sceneKey))
			{
				return this._scenePointMap[sceneKey];
			}
			return -1;
		}

		/// <summary>
		/// The MainMenuUnlockable is only bound here, so isUnlocked reads false and setting it does
		/// nothing until Create has run.
		/// </summary>
		public GameObject Create()
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(this.prefabPath));
			gameObject.name = this.name;
			this._mainMenuUnlockable = gameObject.GetComponent<MainMenuUnlockable>();
			return gameObject;
		}
	}

	[Serializable]
	public class MainMenuCharacter
	{
		public string name;
		public GameObject gameObject;
		public Animation animation;
		public CharacterData cdata;
		public Vector3 mainMenuPos;
		public Quaternion mainMenuRot;
		private SkinnedMeshRenderer[] _renderers;

		public SkinnedMeshRenderer[] renderers
		{
			get
			{
				// Includes inactive children, and is found once and then cached.
				return this._renderers ?? (this._renderers = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true));
			}
		}

		/// <summary>
		/// The first constructor stores local transform values and the second world values, so
		/// mainMenuPos and mainMenuRot mean different things depending on which constructor ran.
		/// </summary>
		public MainMenuCharacter(string name, GameObject gameObject, AnimationClip clip, CharacterData cdata)
		{
			this.name = name;
			this.gameObject = gameObject;
			this.animation = gameObject.GetComponent<Animation>();
			// Adds the clip only when the Animation lacks one by that name, so a reused model
			// never gets a duplicate added.
			if (!this.animation.GetClip(clip.name))
			{
				this.animation.AddClip(clip, clip.name);
			}
			this.animation.clip = clip;
			this.cdata = cdata;
			this.mainMenuPos = this.gameObject.transform.localPosition;
			this.mainMenuRot = this.gameObject.transform.localRotation;
			for (int i = 0; i < this.renderers.Length; i++)
			{
				this.renderers[i].quality = SkinQuality.Bone4;
				this.renderers[i].receiveShadows = false;
			}
		}

		public MainMenuCharacter(string name, GameObject gameObject, CharacterData cdata)
		{
			this.name = name;
			this.gameObject = gameObject;
			this.animation = gameObject.GetComponent<Animation>();
			this.cdata = cdata;
			this.mainMenuPos = this.gameObject.transform.position;
			this.mainMenuRot = this.gameObject.transform.rotation;
			for (int i = 0; i < this.renderers.Length; i++)
			{
				this.renderers[i].quality = SkinQuality.Bone4;
				this.renderers[i].receiveShadows = false;
			}
		}
	}

	public List<MainMenuManager.MainMenuCharacter> mainMenuCharacters = new List<MainMenuManager.MainMenuCharacter>();
	public static MainMenuManager instance;
	public Transform[] playerPositions;
	public AnimationClip[] idleClips;
	public AnimationClip[] actionClips;
	private float zoomSpeed = 10f;
	private float minPinchSpeed = 5f;
	private float varianceInDistances = 5f;
	private Vector3 offset;
	private Vector2 previousDistance = new Vector2(0f, 0f);
	private Vector2 initialTouchDistance = new Vector2(0f, 0f);
	private float touchDelta;
	private float speedTouch0;
	private float speedTouch1;
	public GameObject settingsPopUp;
	public GameObject storePopUp;
	public GameObject bgmOn;
	public GameObject bgmOff;
	public GameObject sfxOn;
	public GameObject sfxOff;
	public UILabel nameLabel;
	public UILabel nameLabel_Upgrade;
	public UISliderController attackSlider;
	public UISliderController defenseSlider;
	public UISliderController staminaSlider;
	public UISliderController healthSlider;
	public UISliderController loyaltySlider;
	public UISliderController braverySlider;
	public UILabel attackNumber;
	public UILabel defenseNumber;
	public UILabel healthNumber;
	public UILabel staminaNumber;
	public UILabel loyaltyNumber;
	public UILabel braveryNumber;
	public UILabel attackUpgrade;
	public UILabel defenseUpgrade;
	public UILabel healthUpgrade;
	public UILabel staminaUpgrade;
	public UILabel loyaltyUpgrade;
	public UILabel braveryUpgrade;
	public GameObject goldPanel;
	public GameObject bucksPanel;
	public List<GameObject> bucksItems;
	public List<GameObject> goldItems;
	public List<Vector3> itemPositions = new List<Vector3>();
	public bool isAnimating;
	public GameObject mainMenu;
	public GameObject statsFrame;
	public GameObject gameCenterButton;
	public HeaderScript header;
	public GameObject footer;
	public UIButton settingsButton;
	public UIButton upgradeButton;
	public UIButton extortButton;
	public UIButton gambleButton;
	public UIButton fightButton;
	public GameObject extortMap;
	public GameObject shade;
	public GameObject scenePrefab;
	public GameObject upgradeBar;
	private GameObject indicator;
	public List<GameObject> whiteNoiseImages = new List<GameObject>();
	public List<GameObject> greyScenes = new List<GameObject>();
	private List<int> _availablePositionIndeces;
	private int positionIndex;
	public GameObject grandCollider;
	public GameObject upgradesPanel;
	public bool upgradesPanelIsActive = false;
	public GameObject editTeamPopUp;
	public bool editTeamIsActive = false;
	public GameObject newTroopsPopup;
	public bool newTroopsIsActive = false;
	public StatsUpgradeController statsUpgradeController;
	private PlayerDataController _playerDataController;
	public PanelType panelTpye = PanelType.None;
	private bool hasBeenUpgraded;
	public CharacterData mainMenuSelectedMember;
	public bool isClickingNGUI = false;
	private int greySceneIndex;
	public bool canSetFocus = true;
	public DailyRewardManager dailyReward;
	private bool isNinjaScene;
	private int ninjaSceneIndex;

	public bool isTest;
	public List<int> availablePositionIndeces
	{
		get
		{
			// Random order of point indices, computed once and cached, leaving out every point
			// that an unlockable occupies in this scene so characters never spawn on top of one.
			return this._availablePositionIndeces ?? (this._availablePositionIndeces = StaticUtilities.GetRandomNonRepeatingNumbers(0, this.playerPositions.Length - 1, this.positionExceptions));
		}
	}

	protected PlayerDataController playerDataController
	{
		get
		{
			return this._playerDataController ?? (this._playerDataController = PlayerDataController.instance);
		}
	}

	private string ninjaSceneKey
	{
		get
		{
			// The scene key is the first word of the picked character's name, e.g. a name of "Foo
			// Bar" gives "Foo".
			return CharacterListingData.instance.GetCharacterByIndex(this.ninjaSceneIndex).characterName.Split(new char[]
			{
				' '
			})[0];
		}
	}

	private Dictionary<string, MainMenuManager.UnlockableCharacterData> _unlockableCharacterDataMap;

	public Dictionary<string, MainMenuManager.UnlockableCharacterData> unlockableCharacterDataMap
	{
		get
		{
			if (this._unlockableCharacterDataMap == null)
			{
				this._unlockableCharacterDataMap = new Dictionary<string, MainMenuManager.UnlockableCharacterData>();
				// The first line of the listing is the header: name, prefab path, price, then one
				// column per scene key. Each following line is one unlockable.
				string[] lines = (Resources.Load("TextAssets/UnlockableCharactersListing") as TextAsset).text.Split(new char[]
				{
					'\n'
				});
				string[] header = lines[0].Split(new char[]
				{
					','
				});
				// Every line after the header is parsed, so a trailing newline gives an empty last
				// line, and int.Parse throws on it.
				for (int i = 1; i < lines.Length; i++)
				{
					string[] columns = lines[i].Split(new char[]
					{
						','
					});
					MainMenuManager.UnlockableCharacterData value = new MainMenuManager.UnlockableCharacterData(header, columns);
					// Keyed by the first column; two rows with the same name make Add throw.
					this._unlockableCharacterDataMap.Add(columns[0], value);
				}
			}
			return this._unlockableCharacterDataMap;
		}
	}

	private int[] _pointExceptions;

	public int[] positionExceptions
	{
		get
		{
			if (this._pointExceptions == null)
			{
				// One slot per unlockable, filled in dictionary order. GetPoint returns -1 for a
				// scene key missing from the listing, and that -1 ends up in the exceptions too.
				this._pointExceptions = new int[this.unlockableCharacterDataMap.Count];
				int slot = 0;
				foreach (MainMenuManager.UnlockableCharacterData unlockableData in this.unlockableCharacterDataMap.Values)
				{
					if (!this.isNinjaScene)
					{
						// The scene key is the default gang leader's model name, which has to
						// match a column header in the unlockables listing.
						this._pointExceptions[slot++] = unlockableData.GetPoint(this.playerDataController.GetDefaultGangLeader().modelName);
					}
					else
					{
						this._pointExceptions[slot++] = unlockableData.GetPoint(this.ninjaSceneKey);
					}
				}
			}
			return this._pointExceptions;
		}
	}

	private UnityEngine.Camera _uiCamera;

	public UnityEngine.Camera uiCamera
	{
		get
		{
			// Looks up the camera by name on every access; the _uiCamera field is never filled.
			return GameObject.Find("UICamera").GetComponent<Camera>();
		}
	}

	private void Start()
	{
		if (MainMenuManager.instance == null)
		{
			MainMenuManager.instance = this;
		}
		this.dailyReward = GameObject.Find("DailyRewardManager").GetComponent<DailyRewardManager>();
		this.offset = Camera.main.transform.position;
		// Only the exact first name "Ninja" switches to a random scene; every other gang loads the
		// default gang's scene.
		string name = CharacterListingData.instance.GetCharacterByIndex(this.playerDataController.gangIndex).characterFirstName;
		if (name == "Ninja")
		{
			this.isNinjaScene = true;
			// The int overload of Random.Range leaves out the upper bound, so the last three
			// entries of the character map can never be picked as the scene.
			this.ninjaSceneIndex = UnityEngine.Random.Range(0, CharacterListingData.instance.characterMap.Count - 3);
			this.scenePrefab = (UnityEngine.Object.Instantiate(Resources.Load(this.playerDataController.GetMainMenuScenePrefabPath(this.ninjaSceneIndex))) as GameObject);
		}
		else
		{
			this.scenePrefab = (UnityEngine.Object.Instantiate(Resources.Load(this.playerDataController.GetMainMenuScenePrefabPathDefaultGang())) as GameObject);
		}
		// Directional lights baked into the scene are turned off and a single shared directional
		// light is spawned below, so the scene has just one sun. Lights that are already off stay
		// off.
		Light[] componentsInChildren = this.scenePrefab.GetComponentsInChildren<Light>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Light light = componentsInChildren[i];
			if (light.enabled)
			{
				light.enabled = (light.type != LightType.Directional);
			}
		}
		Light sceneLight = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/MainMenuElements/SceneDirectionalLight"))).GetComponent<Light>();
		Transform points = this.scenePrefab.transform.FindChild("Points");
		LightmapLink lightmapLink = this.scenePrefab.GetComponent<LightmapLink>();
		if (lightmapLink != null)
		{
			lightmapLink.BindInfo();
		}
		Transform[] pointTransforms = points.GetComponentsInChildren<Transform>(true);
		// Sized one less than the child list because GetComponentsInChildren includes the "Points"
		// transform itself; only its direct children are stored.
		this.playerPositions = new Transform[pointTransforms.Length - 1];
		for (int j = 0; j < pointTransforms.Length; j++)
		{
			if (!(pointTransforms[j].parent != points))
			{
				// Point children must be named "1", "2", ... with no gaps: a name that does not
				// parse throws, and a number past the child count goes out of range.
				this.playerPositions[int.Parse(pointTransforms[j].name) - 1] = pointTransforms[j];
			}
		}
		this.ReloadModels();
		this.LoadUnlockables();
		base.StartCoroutine("OpeningSequenceCoroutine");
		for (int k = 0; k < this.goldItems.Count; k++)
		{
			// Store item home positions come from the gold items only; the bucks items use the
			// same positions, index for index.
			this.itemPositions.Add(this.goldItems[k].transform.position);
		}
		this.playerDataController.adsStatBonusMultiplier = 1f;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GenericPopupManager.instance.ShowExitInGamePopup("ARE YOU SURE YOU WANT TO QUIT?", new Action(this.OnConfirmExitGameYes), null, null);
		}
#if UNITY_EDITOR
		// Editor-only test keys: fourteen random members, a character level and a user level.
		if (Input.GetKeyDown(KeyCode.A))
		{
			for (int i = 0; i < 14; i++)
			{
				CharacterData data = CharacterListingData.instance.CreateRandomEnemyCharacter(CharacterListingData.instance.GetCharacterByIndex(i).modelName, 1);
				CharacterListingData.instance.SetCharacterRandomBaseStatUpgrade(data);
				CharacterListingData.instance.SetCharacterRandomBaseStatUpgrade(data);
				data.autoSave = true;
				data.Save();
				PlayerDataController.instance.AddMember(data);
			}
			MainMenuManager.instance.ReloadModels();
		}
		if (Input.GetKeyDown(KeyCode.L))
		{
			this.statsUpgradeController.currentCharacter.level++;
			this.statsUpgradeController.currentCharacter.Save();
			this.UpdateCharStat(this.mainMenuSelectedMember);
		}
		if (Input.GetKeyDown(KeyCode.I))
		{
			this.playerDataController.userLevel++;
			this.playerDataController.userExp = this.playerDataController.currentLevelRequiredExp - 1f;
		}
#endif
		this.PinchZoom();
		this.ChangeFocus();
	}

	public void OpenExtortMap()
	{
		this.extortMap.gameObject.SetActive(true);
	}

	public void closeExtortMap()
	{
		this.extortMap.gameObject.SetActive(false);
	}

	public void LoadUnlockables()
	{
		string modelName = this.playerDataController.GetDefaultGangLeader().modelName;
		foreach (MainMenuManager.UnlockableCharacterData unlockableData in this.unlockableCharacterDataMap.Values)
		{
			GameObject unlockableObject = unlockableData.Create();
			MainMenuUnlockable unlockable = unlockableObject.GetComponent<MainMenuUnlockable>();
			// The saved map needs an entry for every unlockable name, or the indexer throws.
			unlockable.isUnlocked = this.playerDataController.mainmenuUnlockableCharacterMap[unlockableData.name];
			if (!this.isNinjaScene)
			{
				// Places the unlockable on its scene point; a -1 from GetPoint would go out of
				// range here.
				StaticUtilities.CopyTransformValues(unlockableObject.transform, this.playerPositions[unlockableData.GetPoint(modelName)]);
			}
			else
			{
				StaticUtilities.CopyTransformValues(unlockableObject.transform, this.playerPositions[unlockableData.GetPoint(this.ninjaSceneKey)]);
			}
		}
	}

	public void ReloadModels()
	{
		this.LoadModels();
	}

	private void LoadModels()
	{
		// Drop the cached order so each reload draws a fresh random layout; the exception list
		// itself stays cached.
		this._availablePositionIndeces = null;
		for (int i = 0; i < this.mainMenuCharacters.Count; i++)
		{
			UnityEngine.Object.Destroy(this.mainMenuCharacters[i].gameObject);
		}
		this.mainMenuCharacters.Clear();
		int activeMembersCount = this.playerDataController.GetActiveMembersCount;
		string sceneKey;
		if (!this.isNinjaScene)
		{
			sceneKey = this.playerDataController.GetDefaultGangLeader().characterFirstName;
		}
		else
		{
			sceneKey = this.ninjaSceneKey;
		}
		this.mainMenuCharacters = new List<MainMenuManager.MainMenuCharacter>();
		for (int j = 0; j < activeMembersCount; j++)
		{
			CharacterData cdata = this.playerDataController.GetActiveMember(j);
			GameObject model = CharacterListingData.instance.InstantiateMainMenuSceneCharacter(cdata);
			if (!(model == null))
			{
				// The j-th active member takes the j-th shuffled point, so there must be at least
				// as many free points as active members or this goes out of range.
				int pointIndex = this.availablePositionIndeces[j];
				model.transform.position = this.playerPositions[pointIndex].position;
				model.transform.rotation = this.playerPositions[pointIndex].rotation;
				// The animation comes from the (scene key, point) pair, so a character's pose
				// depends on where it stands, not who it is.
				AnimationClip clip = this.actionClips[(int)MainMenuCharacterAnimationListingData.instance.GetCharacterAnimationType(sceneKey, pointIndex)];
				this.mainMenuCharacters.Add(new MainMenuManager.MainMenuCharacter(cdata.characterName, model, clip, cdata));
				// The entry just added, which lags j after a member skipped for a null model.
				this.mainMenuCharacters[this.mainMenuCharacters.Count - 1].animation.Play();
			}
		}
		// Removes the points just used from the cached list, so anything that reads
		// availablePositionIndeces afterwards gets only the free ones. This throws if fewer points
		// remain than active members.
		this.availablePositionIndeces.RemoveRange(0, activeMembersCount);
	}

	private void PinchZoom()
	{
		if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
		{
			this.initialTouchDistance = Input.GetTouch(0).position - Input.GetTouch(1).position;
			// Where each finger was on the previous frame: current position minus this frame's
			// movement.
			this.previousDistance = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
			this.touchDelta = this.initialTouchDistance.magnitude - this.previousDistance.magnitude;
			// Pixels per second for each finger. Both fingers have to beat minPinchSpeed, so a
			// slow drag does not zoom.
			this.speedTouch0 = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
			this.speedTouch1 = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;
			// varianceInDistances is 5, so this branch only runs once the fingers have closed by
			// at least 4.5 pixels in a frame (touchDelta <= -4.5). Any smaller change, and every
			// spread, goes to the branch below.
			if (this.touchDelta + this.varianceInDistances <= 0.5f && this.speedTouch0 > this.minPinchSpeed && this.speedTouch1 > this.minPinchSpeed)
			{
				// Keeps the zoom offset between -5.5 and -2.5. Only offset changes here; the
				// camera itself is never moved in this method.
				this.offset.z = Mathf.Clamp(this.offset.z = this.offset.z - this.zoomSpeed * Time.deltaTime, -5.5f, -2.5f);
			}
			if (this.touchDelta + this.varianceInDistances > 0.5f && this.speedTouch0 > this.minPinchSpeed && this.speedTouch1 > this.minPinchSpeed)
			{
				this.offset.z = Mathf.Clamp(this.offset.z = this.offset.z + this.zoomSpeed * Time.deltaTime, -5.5f, -2.5f);
			}
		}
	}

	private void ChangeFocus()
	{
		if (Input.GetMouseButtonDown(0))
		{
			if (this.settingsPopUp.activeSelf || this.upgradesPanel.activeSelf || this.editTeamPopUp.activeSelf || this.newTroopsPopup.activeSelf)
			{
				return;
			}
			RaycastHit raycastHit;
			// 65536 is 1 << 16, so this ray only hits objects on layer 16.
			int mask = 65536;
			// A hit on the PlayerSensor layer from the UI camera counts as a UI press, and that
			// press blocks the world raycast for this click.
			if (Physics.Raycast(this.uiCamera.ScreenPointToRay(Input.mousePosition), out raycastHit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("PlayerSensor")))
			{
				this.isClickingNGUI = true;
			}
			else if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit, float.PositiveInfinity, mask))
			{
				// Restarting by name cancels a focus that is still pending, so only the latest tap
				// gets applied.
				base.StopCoroutine("SetFocus");
				base.StartCoroutine("SetFocus", raycastHit);
			}
		}
		if (Input.GetMouseButtonUp(0) && this.isClickingNGUI)
		{
			this.isClickingNGUI = false;
		}
	}

	private MainMenuManager.UnlockableCharacterData _cUnlockableCharacterData;
	private bool _didBuy;

	private IEnumerator SetFocus(RaycastHit hit)
	{
		// The short delay gives NGUI handlers time to set isClickingNGUI or open a popup, which
		// then cancels this focus.
		yield return new WaitForSeconds(0.12f);
		if (this.canSetFocus && !this.isClickingNGUI && !this.isGenericPopupShown)
		{
			if (hit.transform.CompareTag("Player"))
			{
				int i = 0;
				while (i < this.mainMenuCharacters.Count)
				{
					if (this.mainMenuCharacters[i].gameObject == hit.transform.gameObject)
					{
						this.UpdateCharStat(this.mainMenuCharacters[i].cdata);
						break;
					}
					i++;
				}
				this._cUnlockableCharacterData = null;
			}
			else if (hit.transform.CompareTag("MainMenuUnlockable"))
			{
				this._cUnlockableCharacterData = this.unlockableCharacterDataMap[hit.transform.name];
				MainMenuUnlockable mmUnlockable = this._cUnlockableCharacterData.mainMenuUnlockable;
				if (!mmUnlockable.isUnlocked)
				{
					GenericPopupManager.instance.ShowGenericYesNoPopup("HQ Unlockable", string.Concat(new string[]
					{
						"Do you want to Unlock for\r\n",
						this._cUnlockableCharacterData.price.ToString("c0"),
						" cash?"
					}), new Action(this.OnUnlockMainMenuUnlockableYes), new Action(this.OnUnlockMainMenuUnlockableNo), new Action(this.OnUnlockMainMenuUnlockableClosed), 0.1f);
					// Focus stays locked until the popup's close callback turns it back on.
					this.canSetFocus = false;
				}
				else if (mmUnlockable.name == "Jukebox")
				{
					AudioManager.instance.play_bgm("Audio/BGM/Gangster" + UnityEngine.Random.Range(6, 9));
				}
			}
			this.isClickingNGUI = false;
		}
	}

	private void OnUnlockMainMenuUnlockableYes()
	{
		this.isClickingNGUI = true;
		GenericPopupManager.instance.HidePopup();
		// A purchase goes through only when the price is no more than the cash on hand; otherwise
		// the flow goes straight to the store.
		this._didBuy = (this._cUnlockableCharacterData.price <= this.playerDataController.cash);
		if (this._didBuy)
		{
			this._cUnlockableCharacterData.isUnlocked = true;
			this.playerDataController.SetUnlockMainMenuUnlockable(this._cUnlockableCharacterData.name, true);
			// The unlock is saved before cash is taken off, and both run inside the same call.
			this.playerDataController.cash -= this._cUnlockableCharacterData.price;
			HeaderScript.instance.UpdateCash();
		}
		else
		{
			this.didClickStore = true;
			this.OnCloseInSufficientCashPopup();
		}
		this._cUnlockableCharacterData = null;
	}

	private void OnUnlockMainMenuUnlockableNo()
	{
		this.isClickingNGUI = true;
		GenericPopupManager.instance.HidePopup();
		this._cUnlockableCharacterData = null;
	}

	private void OnUnlockMainMenuUnlockableClosed()
	{
		this.canSetFocus = true;
		this.isClickingNGUI = false;
	}

	public void UpdateCharStat(CharacterData cdata)
	{
		this.mainMenuSelectedMember = cdata;
		this.nameLabel.text = cdata.userName;
		AudioManager.instance.play_sfx("Audio/SFX/StatsUp", Vector3.zero, 1f);
		this.attackNumber.text = Mathf.RoundToInt(cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Attack)).ToString();
		this.defenseNumber.text = Mathf.RoundToInt(cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Defence)).ToString();
		this.healthNumber.text = Mathf.RoundToInt(cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Health)).ToString();
		this.staminaNumber.text = Mathf.RoundToInt(cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Stamina)).ToString();
		this.loyaltyNumber.text = Mathf.RoundToInt(cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Loyalty)).ToString();
		this.braveryNumber.text = Mathf.RoundToInt(cdata.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Bravery)).ToString();
		this.attackUpgrade.text = "+" + Mathf.RoundToInt(cdata.GetComputedUpgradeStat(CharacterData.StatType.Attack));
		this.defenseUpgrade.text = "+" + Mathf.RoundToInt(cdata.GetComputedUpgradeStat(CharacterData.StatType.Defence));
		this.healthUpgrade.text = "+" + Mathf.RoundToInt(cdata.GetComputedUpgradeStat(CharacterData.StatType.Health));
		this.staminaUpgrade.text = "+" + Mathf.RoundToInt(cdata.GetComputedUpgradeStat(CharacterData.StatType.Stamina));
		this.loyaltyUpgrade.text = "+" + Mathf.RoundToInt(cdata.GetComputedUpgradeStat(CharacterData.StatType.Loyalty));
		this.braveryUpgrade.text = "+" + Mathf.RoundToInt(cdata.GetComputedUpgradeStat(CharacterData.StatType.Bravery));
		AudioManager.instance.stop_allsfx();
	}

	/// <summary>
	/// Order matters: models and unlockables stay frozen under a grayscale effect while the fade
	/// runs, and the footer buttons only turn on once any daily-reward or promotion popup has had
	/// time to appear.
	/// </summary>
	private IEnumerator OpeningSequenceCoroutine()
	{
		this.canSetFocus = false;
		base.transform.parent.GetComponent<GrayscaleEffect>().enabled = true;
		this.header.EnableHeaderItems(false);
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < this.mainMenuCharacters.Count; i++)
		{
			this.mainMenuCharacters[i].animation.enabled = false;
		}
		foreach (MainMenuManager.UnlockableCharacterData ucd in this.unlockableCharacterDataMap.Values)
		{
			ucd.mainMenuUnlockable.isAnimEnabled = false;
		}
		AudioManager.instance.play_bgm("Audio/BGM/Gangster" + UnityEngine.Random.Range(6, 9));
		yield return new WaitForSeconds(0.75f);
		TransitionManager.instance.FadeCoroutine(0.5f, 0.5f, 0.7f);
		yield return new WaitForSeconds(0.5f);
		this.greyScenes[this.greySceneIndex].SetActive(false);
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < this.mainMenuCharacters.Count; i++)
		{
			this.mainMenuCharacters[i].animation.enabled = true;
		}
		foreach (MainMenuManager.UnlockableCharacterData ucd in this.unlockableCharacterDataMap.Values)
		{
			ucd.mainMenuUnlockable.isAnimEnabled = true;
		}
		base.transform.parent.GetComponent<GrayscaleEffect>().enabled = false;
		this.statsFrame.SetActive(true);
		this.header.EnableHeaderItems(true);
		this.header.EnableHeaderButtons(false);
		// Shows active member 0 by default, so the team must have at least one active member.
		this.UpdateCharStat(this.playerDataController.GetActiveMember(0));
		yield return new WaitForSeconds(0.5f);
		this.MoveLeft(this.footer);
		this.settingsButton.isEnabled = false;
		this.upgradeButton.isEnabled = false;
		this.extortButton.isEnabled = false;
		this.gambleButton.isEnabled = false;
		this.fightButton.isEnabled = false;
		yield return new WaitForSeconds(0.2f);
		// Only adds a delay; the popups are shown elsewhere.
		if (this.dailyReward.WillShowDailyRewardPopup())
		{
			yield return new WaitForSeconds(0.5f);
		}
		else if (PromotionManager.instance.WillShowPromotionPopup())
		{
			yield return new WaitForSeconds(0.5f);
		}
		this.header.EnableHeaderButtons(true);
		this.fightButton.isEnabled = true;
		this.gambleButton.isEnabled = true;
		this.extortButton.isEnabled = true;
		this.upgradeButton.isEnabled = true;
		this.settingsButton.isEnabled = true;
		this.canSetFocus = true;
		yield break;
	}

	/// <summary>
	/// Starts the item 0.1 to the right of where it is now and tweens it back, so it slides in
	/// leftward.
	/// </summary>
	private void MoveLeft(GameObject item)
	{
		Vector3 position = item.transform.position;
		item.transform.position = new Vector3(position.x + 0.1f, position.y, position.z);
		item.SetActive(true);
		iTween.MoveTo(item, position, 0.4f);
	}

	/// <summary>
	/// Same as MoveLeft: starts 0.1 to the right and slides back into place.
	/// </summary>
	private void MoveRight(GameObject item)
	{
		Vector3 position = item.transform.position;
		item.transform.position = new Vector3(position.x + 0.1f, position.y, position.z);
		item.SetActive(true);
		iTween.MoveTo(item, position, 0.4f);
	}

	public void ShowBucks()
	{
		base.StartCoroutine(this.ShowBucksCoroutine());
	}

	public void ShowGold()
	{
		base.StartCoroutine(this.ShowGoldCoroutine());
	}

	private IEnumerator ShowBucksCoroutine()
	{
		this.header.EnableHeaderButtons(false);
		this.DisableFooterItems();
		this.storePopUp.SetActive(true);
		this.MoveItemsRight();
		this.goldPanel.SetActive(false);
		this.bucksPanel.SetActive(true);
		for (int i = 0; i < this.bucksItems.Count; i++)
		{
			this.bucksItems[i].GetComponent<UI2DSprite>().alpha = 0.25f;
			// Moves gold items, not bucks items, and indexes goldItems by the bucks count, so both
			// lists need the same length.
			this.goldItems[i].transform.position = new Vector3(2.5f, this.goldItems[i].transform.position.y, this.goldItems[i].transform.position.z);
			// A zero-time tween snaps each item back to its stored spot after MoveItemsRight
			// pushed it out to x = 2.5.
			iTween.MoveTo(this.bucksItems[i], this.itemPositions[i], 0f);
			base.StartCoroutine(this.MakeOpaque(this.bucksItems[i].GetComponent<UI2DSprite>()));
		}
		yield return new WaitForSeconds(0.2f);
		this.isAnimating = false;
		yield break;
	}

	private IEnumerator ShowGoldCoroutine()
	{
		this.header.EnableHeaderButtons(false);
		this.DisableFooterItems();
		this.storePopUp.SetActive(true);
		this.MoveItemsRight();
		this.bucksPanel.SetActive(false);
		this.goldPanel.SetActive(true);
		for (int i = 0; i < this.goldItems.Count; i++)
		{
			this.goldItems[i].GetComponent<UI2DSprite>().alpha = 0.25f;
			iTween.MoveTo(this.goldItems[i], this.itemPositions[i], 0f);
			base.StartCoroutine(this.MakeOpaque(this.goldItems[i].GetComponent<UI2DSprite>()));
		}
		if (PromotionManager.instance.CheckPromoIfAvailable())
		{
			yield return new WaitForEndOfFrame();
			StorePopupController.instance.EnableGoldSales(true);
		}
		yield return new WaitForSeconds(0.2f);
		this.isAnimating = false;
		yield break;
	}

	private void MoveItemsRight()
	{
		for (int i = 0; i < this.goldItems.Count; i++)
		{
			this.goldItems[i].transform.position = new Vector3(2.5f, this.goldItems[i].transform.position.y, this.goldItems[i].transform.position.z);
			this.bucksItems[i].transform.position = new Vector3(2.5f, this.bucksItems[i].transform.position.y, this.bucksItems[i].transform.position.z);
		}
	}

	public void ShowMainMenuCoroutine()
	{
		base.StartCoroutine(this.ShowMainMenu());
	}

	private IEnumerator ShowMainMenu()
	{
		UpgradesScreenManager.instance.HideUpgradeCategoriesCoroutine();
		yield return new WaitForSeconds(0.5f);
		this.upgradesPanel.SetActive(false);
		this.scenePrefab.SetActive(true);
		this.ResetStatsDisplay();
		iTween.MoveTo(this.mainMenu, new Vector3(0f, this.mainMenu.transform.position.y, this.mainMenu.transform.position.z), 1f);
		iTween.MoveTo(Camera.main.gameObject, new Vector3(0f, Camera.main.transform.position.y, Camera.main.transform.position.z), 1f);
		yield return new WaitForSeconds(0.5f);
		yield break;
	}

	public void ShowUpgradeScreenCoroutine()
	{
		base.StartCoroutine(this.ShowUpgradeScreen());
	}

	private IEnumerator ShowUpgradeScreen()
	{
		iTween.MoveTo(this.mainMenu, new Vector3(-4f, this.mainMenu.transform.position.y, this.mainMenu.transform.position.z), 0.5f);
		iTween.MoveTo(Camera.main.gameObject, new Vector3(12f, Camera.main.transform.position.y, Camera.main.transform.position.z), 0.5f);
		yield return new WaitForSeconds(0.5f);
		this.scenePrefab.SetActive(false);
		this.upgradesPanel.SetActive(true);
		UpgradesScreenManager.instance.ShowUpgradeCategoriesCoroutine();
		yield break;
	}

	public void ShowSettingsPopUp()
	{
		this.header.EnableHeaderItems(false);
		this.DisableFooterItems();
		base.StartCoroutine(this.FadeIn(this.settingsPopUp, null));
	}

	public void HideSettingsPopUp()
	{
		GameObject.Find("SettingsPopUp").GetComponent<SettingsController>().SaveSettings();
		this.header.EnableHeaderItems(true);
		base.StartCoroutine(this.FadeOut(this.settingsPopUp, new Action(this.EnableFooterItems)));
	}

	public void ShowUpgradePopUp()
	{
		this.upgradesPanelIsActive = true;
		this.DisableFooterItems();
		base.StartCoroutine(this.FadeIn(this.upgradesPanel, null));
	}

	public void HideUpgradePopUp()
	{
		this.upgradesPanelIsActive = false;
		base.StartCoroutine(this.FadeOut(this.upgradesPanel, new Action(this.EnableFooterItems)));
	}

	public void ShowEditTeamPopUp()
	{
		this.editTeamIsActive = true;
		base.StartCoroutine(this.FadeIn(this.editTeamPopUp, null));
	}

	public void HideEditTeamPopUp()
	{
		this.editTeamIsActive = false;
		base.StartCoroutine(this.FadeOut(this.editTeamPopUp, null));
	}

	public void ShowNewTroopsPopup()
	{
		this.newTroopsIsActive = true;
		base.StartCoroutine(this.FadeIn(this.newTroopsPopup, null));
	}

	public void HideNewTroopsPopup()
	{
		this.newTroopsIsActive = false;
		base.StartCoroutine(this.FadeOut(this.newTroopsPopup, null));
	}

	private bool didClickCloseStoreYes;

	/// <summary>
	/// When a promotion is running, the player has to confirm before it is cleared. The store only
	/// closes in the close callback, after Yes has set the flag.
	/// </summary>
	public void HideStorePopUp()
	{
		if (PromotionManager.instance.CheckPromoIfAvailable())
		{
			GenericPopupManager.instance.ShowExitInGamePopup("Promotion will expire if you leave.\nAre you sure you want to exit?", new Action(this.OnClickCloseStoreYes), null, new Action(this.OnCloseStoreConfimationPopupClose));
		}
		else
		{
			this._HideStorePopUp();
		}
	}

	private void _HideStorePopUp()
	{
		this.header.EnableHeaderButtons(true);
		this.EnableFooterItems();
		this.storePopUp.SetActive(false);
		this.ClearPromotion();
	}

	private void ClearPromotion()
	{
		StorePopupController.instance.EnableGoldSales(false);
		PromotionManager.currentPromotion = null;
	}

	private void OnClickCloseStoreYes()
	{
		this.didClickCloseStoreYes = true;
		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Closing the popup without pressing Yes leaves the store open.
	/// </summary>
	private void OnCloseStoreConfimationPopupClose()
	{
		if (this.didClickCloseStoreYes)
		{
			this.didClickCloseStoreYes = false;
			this._HideStorePopUp();
		}
	}

	private IEnumerator MakeOpaque(UI2DSprite sprite)
	{
		while (sprite.alpha < 0.99f)
		{
			// Easing toward 1 by a fraction of the gap each frame, e.g. alpha 0.25 at 60 fps rises
			// about 0.03 on the first frame. The easing never quite reaches 1, so it snaps there
			// from 0.99.
			sprite.alpha = Mathf.Lerp(sprite.alpha, 1f, Time.deltaTime * 2.5f);
			yield return new WaitForEndOfFrame();
		}
		sprite.alpha = 1f;
		yield break;
	}

	private void ResetStatsDisplay()
	{
		this.attackSlider.SetValue(0f, false, -1f, 0.3f);
		this.defenseSlider.SetValue(0f, false, -1f, 0.3f);
		this.healthSlider.SetValue(0f, false, -1f, 0.3f);
		this.staminaSlider.SetValue(0f, false, -1f, 0.3f);
		this.loyaltySlider.SetValue(0f, false, -1f, 0.3f);
		this.braverySlider.SetValue(0f, false, -1f, 0.3f);
	}

	public void ShowStageMapCoroutine()
	{
		this.canSetFocus = false;
		this.fightButton.GetComponent<UIButton>().isEnabled = false;
		this.gambleButton.GetComponent<UIButton>().isEnabled = false;
		this.extortButton.GetComponent<UIButton>().isEnabled = false;
		this.upgradeButton.GetComponent<UIButton>().isEnabled = false;
		this.settingsButton.GetComponent<UIButton>().isEnabled = false;
		this.header.EnableHeaderButtons(false);
		base.StartCoroutine(this.ShowStageMap());
	}

	private IEnumerator ShowStageMap()
	{
		iTween.MoveTo(this.header.gameObject, new Vector3(-4f, this.header.transform.position.y, this.header.transform.position.z), 2f);
		iTween.MoveTo(this.footer, new Vector3(-4f, this.footer.transform.position.y, this.footer.transform.position.z), 2f);
		iTween.MoveTo(this.statsFrame, new Vector3(-4f, this.statsFrame.transform.position.y, this.statsFrame.transform.position.z), 2f);
		yield return new WaitForSeconds(0.1f);
		// Fades to black while the camera pans, and the scene change comes once the one-second
		// move has finished.
		iTween.CameraFadeTo(iTween.Hash(new object[]
		{
			"amount",
			1,
			"time",
			1f
		}));
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo(Camera.main.gameObject, new Vector3(5f, Camera.main.transform.position.y, Camera.main.transform.position.z), 1f);
		yield return new WaitForSeconds(1f);
		TransitionManager.instance.TransitionTo("stageselect");
		yield break;
	}

	public void ShowFightClubCoroutine()
	{
		base.StartCoroutine(this.ShowFightClub());
	}

	private IEnumerator ShowFightClub()
	{
		iTween.MoveTo(this.mainMenu, new Vector3(-4f, this.mainMenu.transform.position.y, this.mainMenu.transform.position.z), 0.5f);
		iTween.MoveTo(Camera.main.gameObject, new Vector3(12f, Camera.main.transform.position.y, Camera.main.transform.position.z), 0.5f);
		yield return new WaitForSeconds(0.5f);
		TransitionManager.instance.TransitionTo("fightclub");
		yield break;
	}

	/// <summary>
	/// grandCollider stays on for the whole fade, so taps are blocked until the popup is fully
	/// shown. Child colliders are only enabled once alpha reaches 1.
	/// </summary>
	private IEnumerator FadeIn(GameObject item, Action OnFinish = null)
	{
		this.grandCollider.SetActive(true);
		item.SetActive(true);
		UIWidget widget = item.GetComponent<UIWidget>();
		widget.alpha = 0f;
		float t = 0f;
		float dur = 0.15f;
		while ((t += Time.deltaTime) < dur)
		{
			widget.alpha = t / dur;
			yield return null;
		}
		widget.alpha = 1f;
		BoxCollider[] cols = item.GetComponentsInChildren<BoxCollider>(true);
		for (int i = 0; i < cols.Length; i++)
		{
			cols[i].enabled = true;
		}
		if (OnFinish != null)
		{
			OnFinish();
		}
		this.grandCollider.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Child colliders are turned off before fading, so the popup cannot be pressed while it is
	/// fading out.
	/// </summary>
	private IEnumerator FadeOut(GameObject item, Action OnFinish = null)
	{
		this.grandCollider.SetActive(true);
		BoxCollider[] cols = item.GetComponentsInChildren<BoxCollider>(true);
		for (int i = 0; i < cols.Length; i++)
		{
			cols[i].enabled = false;
		}
		UIWidget widget = item.GetComponent<UIWidget>();
		widget.alpha = 1f;
		float t = 0f;
		float dur = 0.15f;
		while ((t += Time.deltaTime) < dur)
		{
			widget.alpha = 1f - t / dur;
			yield return null;
		}
		widget.alpha = 0f;
		item.SetActive(false);
		if (OnFinish != null)
		{
			OnFinish();
		}
		this.grandCollider.SetActive(false);
		yield break;
	}

	private bool didClickStore;

	public void UpgradeStats(CharacterData.StatType type)
	{
		CharacterData currentCharacter = this.statsUpgradeController.currentCharacter;
		// The price is rounded before comparing, so the amount checked is exactly the amount
		// charged.
		int price = Mathf.RoundToInt(currentCharacter.GetStatUpgradePricePartition(type));
		// Cash is checked before the max-upgrade check, so a player without enough cash sees the
		// cash popup even for a stat that is already maxed.
		if (this.playerDataController.cash < price)
		{
			this.didClickStore = false;
			GenericPopupManager.instance.ShowInsufficientCashPopup("You need " + (price - this.playerDataController.cash).ToString("C0") + " more to upgrade", new Action(this.OnClickInsufficientCashOK), new Action(this.OnClickInsufficientCashStore), new Action(this.OnCloseInSufficientCashPopup), 0.1f);
			return;
		}
		if (currentCharacter.IsStatUpgradeAvailable(type))
		{
			UnityEngine.Debug.LogWarning(currentCharacter.GetStatUpgrade(type));
			this.playerDataController.cash -= price;
			currentCharacter.AddStatUpgrade(type, 1f);
			this.statsUpgradeController.UpdateElement(type);
			HeaderScript.instance.UpdateCash();
			this.hasBeenUpgraded = true;
		}
		else
		{
			GenericPopupManager.instance.ShowGenericOKPopup("UPGRADE MAXED OUT", "Level up your troop to get more upgrades", Color.red, 0.1f);
		}
	}

	public bool isGenericPopupShown
	{
		get
		{
			return GenericPopupManager.instance.isShown;
		}
	}

	public void OnClickInsufficientCashOK()
	{
		this.isClickingNGUI = true;
		GenericPopupManager.instance.HidePopup();
	}

	public void OnClickInsufficientCashStore()
	{
		this.isClickingNGUI = true;
		GenericPopupManager.instance.HidePopup();
		this.didClickStore = true;
	}

	/// <summary>
	/// Runs when the insufficient-cash popup closes. didClickStore decides whether the store opens
	/// or the scene just becomes clickable again.
	/// </summary>
	public void OnCloseInSufficientCashPopup()
	{
		this.isClickingNGUI = false;
		if (this.didClickStore)
		{
			this.isAnimating = true;
			if (this.editTeamIsActive)
			{
				this.editTeamPopUp.SetActive(false);
			}
			if (this.upgradesPanelIsActive)
			{
				// Upgrades and new-troops are handled as alternatives, while edit-team is checked
				// separately, since it can sit open along with either of them.
				this.upgradesPanel.SetActive(false);
			}
			else if (this.newTroopsIsActive)
			{
				this.newTroopsPopup.SetActive(false);
			}
			this.storePopUp.SetActive(true);
			this.ShowBucks();
			this.didClickStore = false;
		}
		else
		{
			this.canSetFocus = true;
		}
	}

	public void EnableFooterItems()
	{
		this.fightButton.isEnabled = true;
		this.gambleButton.isEnabled = true;
		this.extortButton.isEnabled = true;
		this.upgradeButton.isEnabled = true;
		this.settingsButton.isEnabled = true;
	}

	public void DisableFooterItems()
	{
		this.fightButton.isEnabled = false;
		this.gambleButton.isEnabled = false;
		this.extortButton.isEnabled = false;
		this.upgradeButton.isEnabled = false;
		this.settingsButton.isEnabled = false;
	}

	public void HideObjects()
	{
		this.header.EnableHeaderItems(false);
		this.footer.SetActive(false);
		this.statsFrame.SetActive(false);
	}

	public void HideObjectsForUpgradePopup()
	{
		this.footer.SetActive(false);
		this.statsFrame.SetActive(false);
	}

	public void ShowObjects()
	{
		this.header.EnableHeaderItems(true);
		this.footer.SetActive(true);
		this.statsFrame.SetActive(true);
		// Stats are refreshed only when an upgrade happened while the objects were hidden.
		if (this.hasBeenUpgraded)
		{
			this.UpdateCharStat(this.playerDataController.GetMainMember);
			this.hasBeenUpgraded = false;
		}
	}

	private bool didClickDeleteData;

	public void DeleteDataConfirmation()
	{
		GenericPopupManager.instance.ShowGenericYesNoPopup("WARNING", "Do you want to delete your\nexisting player data?", new Action(this.OnClickDeleteDataYes), null, new Action(this.OnDeleteDataConfirmationClosed), 0.1f);
	}

	public void OnClickDeleteDataYes()
	{
		this.didClickDeleteData = true;
		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Data is only wiped after the popup has closed and Yes was pressed; closing it any other way
	/// does nothing.
	/// </summary>
	public void OnDeleteDataConfirmationClosed()
	{
		if (this.didClickDeleteData)
		{
			this.didClickDeleteData = false;
			this.playerDataController.ResetData();
			PlayerPrefs.DeleteAll();
			// Singletons are cleared so the opening screen rebuilds them from the now-empty prefs
			// rather than reusing cached state.
			PlayerDataController.instance = null;
			CharacterListingData.instance = null;
			StageListingData.instance = null;
			AttackListingData.instance = null;
			DialogListingData.instance = null;
			NameListingData.instance = null;
			GameListingData.instance = null;
			MainMenuCharacterAnimationListingData.instance = null;
			RandomCharacterStatListingData.instance = null;
			PromotionManager.instance = null;
			HourlyFreeCash.instance = null;
			TransitionManager.instance.TransitionTo("OpeningScreen");
		}
	}

	private void OnConfirmExitGameYes()
	{
		Application.Quit();
	}
}
