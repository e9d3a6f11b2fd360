/*
 * Runs one battle scene. On start it builds the UI and places the main character at the starting
 * point, adds up to two benched team members, and spawns minions and an optional leader through
 * SpawnManager. It then plays a dialog and the versus intro before the waves begin. Awake stores a
 * static instance so other scripts can reach shared state: the field member and enemy lists, the
 * special gauge, the elapsed time and many scene objects, most of which are found or instantiated
 * on first read and then cached. A polling coroutine waits for the spawn manager to report the
 * stage finished, then opens the recruit, win or lose screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CBattleManager : MonoBehaviour {

    /// <summary>
    /// Caps how many active members Start brings into the field, main character included; five
    /// active members still yield three.
    /// </summary>
    public const int MAX_TEAM_MEMBER_COUNT = 3;

    public CPController activePlayer;                   // 플레이어 캐릭터.

    /// <summary>
    /// Field members in spawn order: index 0 is the main character added in Start, and the rest are
    /// benched members. GetFieldMembers hands out this same list, so callers see and share its
    /// changes.
    /// </summary>
    private List<CBaseCharacterController> _members = new List<CBaseCharacterController>();
    /// <summary>
    /// Filled only through AddToEnemy. OnEnemyDead treats the battle as cleared once none of these
    /// is alive.
    /// </summary>
    private List<CBaseCharacterController> _enemies = new List<CBaseCharacterController>();

    private SpawnManager _spawnManager;

    /// <summary>
    /// Takes the SpawnManager on this same GameObject on first read and keeps it.
    /// </summary>
    public SpawnManager spawnManager { get { return _spawnManager ?? ( _spawnManager = GetComponent<SpawnManager>() ); } }

    public int initialenemyCount = 0;     // 생성된 적 숫자.
    public int enemiesDefeated = 0;       // 죽인 적 숫자.
    public int membersLost = 0;           // 죽은 팀 멤버 숫자.
    public float time = 0;                // 게임 진행 시간.

    private Transform _playerStartingPositionTrans = null;
    /// <summary>
    /// Searches for the child named "StartingPosition" on every read; the backing field above is
    /// never filled.
    /// </summary>
    public Transform playerStartingPositionTrans { get { return transform.Find( "StartingPosition" ); } }

    //
    // 파워 게이지 변수.
    //
    private Transform _specialAttackBackground = null;
    /// <summary>
    /// Found by scene name on first read. If no object has that name, GameObject.Find returns null
    /// and reading .transform throws.
    /// </summary>
    public Transform specialAttackBackground { get { return _specialAttackBackground ?? ( _specialAttackBackground = GameObject.Find("SpecialAttackBackground").transform ); } }

    private SpecialController _specialController;

    /// <summary>
    /// Located with FindObjectOfType on first read; the gauge setter depends on it for gaugeCount,
    /// gaugeIndex and AddGauge2.
    /// </summary>
    public SpecialController specialController { get { return _specialController ?? ( _specialController = (SpecialController) FindObjectOfType( typeof(SpecialController) ) ); } }

    private float _currentSpecialAttackGaugeValue = 0f;

    /// <summary>
    /// The gauge stays in the range 0 to gaugeCount, and every write is passed on to
    /// SpecialController as a change rather than an absolute value.
    /// </summary>
    public float currentSpecialAttackGaugeValue {
        get { return _currentSpecialAttackGaugeValue; }

        set {
            float oldVal = _currentSpecialAttackGaugeValue;
            _currentSpecialAttackGaugeValue = Mathf.Clamp (value, 0f, specialController.gaugeCount);
            
            // The remainder measures how far the value has passed the current gauge index. A value
            // within 0.01 below the next whole gauge is rounded up and then held in 0 to 3. For
            // example, gaugeIndex 1 and a value of 1.995 give a remainder of 0.995, so the value
            // becomes 2.
            float remainder = _currentSpecialAttackGaugeValue-specialController.gaugeIndex;
            if( remainder >= 0.99f && remainder < 1f ) {
                _currentSpecialAttackGaugeValue = Mathf.Clamp( Mathf.Ceil(_currentSpecialAttackGaugeValue), 0f, 3f );
            }

            // Only the difference is sent: going from 1.5 to 2 sends 0.5, and a write that
            // clamping leaves unchanged sends 0.
            specialController.AddGauge2( _currentSpecialAttackGaugeValue - oldVal );
        }
    }


    // 라이프 디스플레이 관련 설정.
    private LifeDisplay _lifeDisplay;

    /// <summary>
    /// Reads LifeDisplay.instance again on every access and stores it, so it always follows the
    /// current instance.
    /// </summary>
    public LifeDisplay lifeDisplay { get {return _lifeDisplay = LifeDisplay.instance; } }

    // 온스크린 UI.
    private GameObject _UI;
    /// <summary>
    /// Instantiated from Resources on first read and given a PauseManager. The result is kept, so
    /// later reads return the same object.
    /// </summary>
    public GameObject UI
    {
        get
        {
            if( _UI == null )
            {
                _UI = Instantiate( Resources.Load( "Prefabs/UI/Game Scene UI", typeof( GameObject ) ) ) as GameObject;
                _UI.AddComponent<PauseManager>();

            }
            return _UI;
        }
    }

    private GameObject _introObject = null;
    private IntroSequenceManager _introSequenceManager = null;

    /// <summary>
    /// The first read also forces UI into existence, because the intro object is parented under
    /// UI.transform. Its scale is reset to one after reparenting.
    /// </summary>
    public GameObject introObject
    {
        get
        {
            if (_introObject == null)
            {
                _introObject = Instantiate(Resources.Load("Prefabs/UI/IntroSequenceObject", typeof(GameObject))) as GameObject;
                _introObject.transform.parent = UI.transform;
                _introObject.transform.localScale = Vector3.one;
            }

            return _introObject;
        }
    }

    public IntroSequenceManager introSequenceManager
    {
        get
        {
            if (_introSequenceManager == null)
            {
                // Depends on introObject, so the first read may create both the intro object and
                // the UI.
                _introSequenceManager = introObject.GetComponent<IntroSequenceManager>();
            }

            return _introSequenceManager;
        }
    }

    private PlayerDataController _playerDataController = null;
    protected PlayerDataController playerDataController { get { return _playerDataController ?? ( _playerDataController = PlayerDataController.instance ); } }

    private static CBattleManager _instance = null;
    /// <summary>
    /// Returns the CBattleManager that ran Awake most recently, or null before any has.
    /// </summary>
    public static CBattleManager GetInstance()
    {
        return _instance;
    }

    private CharacterListingData _characterListingData = null;
    protected CharacterListingData characterListingData { get { return _characterListingData ?? ( _characterListingData = CharacterListingData.instance ); } }

    private TapToStandUp _tapToStandUp = null;
    public TapToStandUp tapToStandUp { get { return _tapToStandUp ?? ( _tapToStandUp = FindObjectOfType<TapToStandUp>() ); } }

    private bool _isSwitching = false;

    void Awake()
    {
        _instance = this;
        // Starts the elapsed-time clock that Update advances.
        activeTime = true;
    }


    private Transform _playerTransformLink = null;
    /// <summary>
    /// Found by name on first read, and its rotation is reset to identity only at that time. The
    /// enemy indicator container and both markers are parented under it.
    /// </summary>
    public Transform playerTransformLink
    {
        get
        {
            if (_playerTransformLink == null)
            {
                _playerTransformLink = GameObject.Find("PlayerTransform").transform;
                _playerTransformLink.rotation = Quaternion.identity;
            }

            return _playerTransformLink;
        }
    }
    
    private UI2DSprite _radialBlurAlt = null;
    /// <summary>
    /// Found by scene name on first read and cached. Start hides it once the UI is active.
    /// </summary>
    public UI2DSprite radialBlurAlt { get { return _radialBlurAlt ?? ( _radialBlurAlt = GameObject.Find ("RadialBlurAlt").GetComponent<UI2DSprite> () ); } }

	private GameAmbience _gameAmbience = null;
	public GameAmbience gameAmbience {
		get {
			if (_gameAmbience == null) {
				// No existing object is searched for: a new GameObject carrying GameAmbience is
				// created on first read and kept.
				_gameAmbience = new GameObject("GameAmbience").AddComponent<GameAmbience>();
			}
			return _gameAmbience;
		}
	}

    private PhysicMaterial _noFrictionPhysicMaterial = null;
    public PhysicMaterial noFrictionPhysicMaterial
    {
        get
        {
            if (_noFrictionPhysicMaterial == null)
            {
                _noFrictionPhysicMaterial = Resources.Load<PhysicMaterial>("Physic Materials/NoFrictionR");
                Debug.LogError(_noFrictionPhysicMaterial);
            }
            return _noFrictionPhysicMaterial;
        }
    }


    private Transform _enemyIndicatorContainer = null;

    private List<Transform> _enemyIndicators = null;
    /// <summary>
    /// Besides returning the list, the first read creates the indicator container 0.08 above
    /// playerTransformLink. SetEnemyIndicators relies on this, because it reads this property
    /// before using _enemyIndicatorContainer as a parent for new clones.
    /// </summary>
    public List<Transform> enemyIndicators
    {
        get
        {
            if (_enemyIndicatorContainer == null)
            {
                _enemyIndicatorContainer = new GameObject("EnemyIndicatorContainer").transform;
                _enemyIndicatorContainer.parent = playerTransformLink;
                _enemyIndicatorContainer.transform.localPosition = Vector3.up * 0.08f;
                _enemyIndicatorContainer.transform.localRotation = Quaternion.identity;
            }

            if (_enemyIndicators == null)
            {
                _enemyIndicators = new List<Transform>();
            }

            return _enemyIndicators;
        }
    }

    /// <summary>
    /// Grows or shrinks the indicator pool to the clamped count, then leaves every indicator
    /// inactive.
    /// </summary>
    public void SetEnemyIndicators(int enemyCount)
    {
        // 최대 4명의 적을 표시.
        enemyCount = Mathf.Clamp(enemyCount, 0, 4);

        GameObject indicatorTemplate;
        
        // An existing indicator is cloned as the template. The prefab is loaded only when the pool
        // is empty or its first entry has been destroyed.
        if (enemyIndicators.Count > 0 && enemyIndicators[0] != null)
        {
            indicatorTemplate = enemyIndicators[0].gameObject;
        }
        else
        {
            indicatorTemplate = Resources.Load("Prefabs/StagePrefabs/EnemyIndicator") as GameObject;
        }

        // 기존 인디케이터가 많을 경우.
        if (enemyIndicators.Count > enemyCount)
        {
            // With six stored and a count of 4, entries 4 and 5 are destroyed, and RemoveRange
            // then drops those two slots.
            for (int i = enemyCount; i < enemyIndicators.Count; i++)
            {
                if (enemyIndicators[i] != null)
                {
                    Destroy(enemyIndicators[i].gameObject);
                }
            }

            // 배열 사이즈를 조절.
            enemyIndicators.RemoveRange(enemyCount, enemyIndicators.Count - enemyCount);
        }
        else
        {
            // 기존 인디케이터가 적을 경우.
            for (int i = enemyIndicators.Count; i < enemyCount; i++)
            {
                // With one stored and a count of 3, two clones are added 0.05 above the
                // container's origin. When the counts are equal, this loop adds nothing.
                Transform newIndicator = Instantiate<GameObject>(indicatorTemplate).transform;
                newIndicator.parent = _enemyIndicatorContainer;
                newIndicator.transform.localPosition = Vector3.up * 0.05f;
                newIndicator.transform.localRotation = Quaternion.identity;
                enemyIndicators.Add(newIndicator);
            }
        }

        // 인디케이터 끄기.
        for (int i = 0; i < enemyIndicators.Count; i++)
        {
            StaticUtilities.SetGameObjectActive(enemyIndicators[i], false);
        }
    }


    private GameObject _tMarker =null;
    /// <summary>
    /// On first read, clones the scene object "TargetMarker", puts it on layer 11, scales it 1.6,
    /// attaches it under playerTransformLink as its last child and gives it the Circle_02 texture.
    /// </summary>
    public GameObject tMarker{

        get{
            
            if( _tMarker == null) {
                _tMarker = Instantiate( GameObject.Find("TargetMarker") );
                _tMarker.layer = 11;
                _tMarker.transform.parent = playerTransformLink;
                _tMarker.transform.localPosition = Vector3.up*0.05f;
                _tMarker.transform.localScale = Vector3.one*1.6f;
                _tMarker.transform.SetAsLastSibling();
                _tMarker.GetComponent<Renderer>().material.mainTexture = Resources.Load("UI/Circle_02") as Texture;
            }

            return _tMarker;
        }
    }

    private GameObject _pMarker = null;
    /// <summary>
    /// Built the same way as tMarker, but textured with controller_outer. Start reads it once so
    /// that it exists beside the player.
    /// </summary>
    public GameObject pMarker {

        get{

            if( _pMarker == null) {
                _pMarker = Instantiate( GameObject.Find("TargetMarker") );
                _pMarker.layer = 11;
                _pMarker.transform.parent = playerTransformLink;
                _pMarker.transform.localPosition = Vector3.up*0.05f;
                _pMarker.transform.localScale = Vector3.one*1.6f;
                _pMarker.transform.SetAsLastSibling();
                _pMarker.GetComponent<Renderer>().material.mainTexture = Resources.Load("UI/controller_outer") as Texture;
            }

            return _pMarker;
        }
    }

    private bool _postStage0 = false;
    /// <summary>
    /// Turns true once stage0Rewards has granted the tutorial rewards.
    /// </summary>
    public bool postStage0
    {
        get
        {
            return _postStage0;
        }
    }

    private Dictionary<string, object> _stage0Rewards = null;
    /// <summary>
    /// Reading this property grants rewards at most once. Only when nothing is cached and isStage0
    /// is set does it recruit and save a character, add experience and cash, and clear isStage0.
    /// Every other read returns the cached dictionary, or null if no grant has happened.
    /// </summary>
    public Dictionary<string, object> stage0Rewards
    {
        get
        {
            if (_stage0Rewards == null && playerDataController.isStage0)
            {
                _stage0Rewards = new Dictionary<string, object>();

                // 일단 하나만.
                CBaseCharacterController recruit = EndScreenStatsPopupManager.instance.GetRandomCharacterFromEnemies();
                CharacterListingData listingData = CharacterListingData.instance;
                // The cast assumes the picked character is a CAIEnemy. Leaders get the fixed base
                // stat upgrade; other recruits get the random one.
                if (!(recruit as CAIEnemy).isLeader)
                {
                    listingData.SetCharacterRandomBaseStatUpgrade(recruit.cdata, true);
                }
                else
                {
                    listingData.SetCharacterBaseStatUpgrade(recruit.cdata, true);
                }

                CharacterData recruitData = recruit.cdata;
                recruitData.autoSave = true;
                recruitData.Save();

                _stage0Rewards.Add("recruitedCharacter", recruit);

                // The player receives exactly the experience the current level requires, and the
                // same amount is recorded.
                _stage0Rewards.Add("experience", playerDataController.currentLevelRequiredExp);
                playerDataController.AddUserExp(playerDataController.currentLevelRequiredExp);

                // With a reward of 250.4 and criticalBonus 2, the total is 450.4. The dictionary
                // stores 450.4 as a float, while cash grows by the rounded-up 451.
                float stageCash = playerDataController.currentFightReward;
                float criticalBonus = CBattleManager.GetInstance().criticalBonus * 100;
                playerDataController.cash += Mathf.CeilToInt(stageCash + criticalBonus);
                _stage0Rewards.Add("cash", stageCash + criticalBonus);

                // 튜토리얼 깼으면 off.
                playerDataController.isStage0 = false;

                _postStage0 = true;
            }

            return _stage0Rewards;
        }
    }

    private UnlockedMovesController _unlockedMovesController = null;
    
    public UnlockedMovesController unlockedMovesController
    {
        get
        {
            if (_unlockedMovesController == null)
            {
                // Instantiated from Resources on first read. Pressing X in Update calls
                // CheckUnlockedMove2 on it.
                _unlockedMovesController = ((GameObject)Instantiate(Resources.Load("Prefabs/StagePrefabs/UnlockedMovesContainer2"))).GetComponent<UnlockedMovesController>();

            }
            return _unlockedMovesController;
        }
    }

    /// <summary>
    /// Write-only. It sets Unity's global Time.timeScale, which affects every script in the scene.
    /// </summary>
    public float timeScale
    {
        set
        {
            Time.timeScale = value;
        }
    }


    public int criticalBonus = 0;

    public bool activeTime = false;

    void Update(){

        // X runs the unlocked-move check. PageUp restarts the BGM and plays the ambience of stage
        // 11.
        if( Input.GetKeyDown( KeyCode.X )) {
            Debug.LogError("LEL");
            unlockedMovesController.CheckUnlockedMove2();
        }

        // Adds real frame time while activeTime is true; Awake turns it on.
        if( activeTime )
            time += Time.deltaTime;

        if( Input.GetKeyDown(KeyCode.PageUp) ) {
            AudioManager.instance.play_bgm("Audio/BGM/Gangster5");
            gameAmbience.Play( StageListingData.instance.GetStage(11) );
        }
    }

    // Use this for initialization
    IEnumerator Start ()
    {
        StageListingData stageListing = StageListingData.instance;
        Stage stage = stageListing.GetCurrentStage();
        // 색다른 처리 (일단 임시)
        int enemyCount = stage == null ? 3 : stage.enemyCount;
        SetEnemyIndicators( enemyCount );

        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 2f));

        // Adds the IgnoreDOFLayer and RoadLayer layers to the culling mask of every light in the
        // scene.
        Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].cullingMask |= LayerMask.GetMask("IgnoreDOFLayer");
            lights[i].cullingMask |= LayerMask.GetMask("RoadLayer");
        }
        

        // Destroys any object already named "Game Scene UI" before the UI property builds its own
        // instance.
        GameObject oldUI = GameObject.Find("Game Scene UI");
        if (oldUI != null)
        {
            Destroy(oldUI);
        }

        yield return new WaitForEndOfFrame();
        // Reading UI here is what creates and shows the scene UI.
        UI.SetActive(true);
        yield return new WaitForEndOfFrame();

        StaticUtilities.SetGameObjectActive(radialBlurAlt, false);

        // Hides the boss warning, stage entrance and cinematic background until the spawn manager
        // uses them.
        StaticUtilities.SetGameObjectActive( spawnManager.bossWarning, false );
        StaticUtilities.SetGameObjectActive( spawnManager.stageEntrance, false );
        StaticUtilities.SetGameObjectActive( spawnManager.cinematicBackground, false );

        yield return new WaitForEndOfFrame ();
        Transform start = playerStartingPositionTrans;
        CharacterData cdata = playerDataController.GetMainMember;
        // 라이프 디스플레이 켜기.
        lifeDisplay.InitializePlayerHP( cdata.userName );

        // The main member is spawned and its transform copied from StartingPosition.
        GameObject playerObject = characterListingData.InstantiateGameSceneCharacter(cdata, true);
        activePlayer = playerObject.GetComponent<CPController>();
        StaticUtilities.CopyTransformValues(activePlayer.transform, start);

        GameObject playerMarker = pMarker;

        _members.Add( activePlayer );

        yield return new WaitForEndOfFrame();
        // The timer stays visible only in Challenge matches outside the tutorial.
        if( playerDataController.matchType != PlayerDataController.MatchType.Challenge || playerDataController.isTutorial ) {
            TimerScript.instance.gameObject.SetActive(false);
        }

        // The loop starts at 1 because index 0 is the main member. With 5 active members and the
        // cap of 3 it runs for 1 and 2; with a single member it does not run at all.
        for (int i = 1; i < Mathf.Min(playerDataController.GetActiveMembersCount, MAX_TEAM_MEMBER_COUNT); i++)
        {
            CharacterData mcData = playerDataController.GetActiveMember(i);

            GameObject teamMember = characterListingData.InstantiateGameSceneCharacter(mcData, true);
            CPController cpController = teamMember.GetComponent<CPController>();

            _members.Add(cpController);

            cpController.position = start.position;
            cpController.rotation = start.rotation;

            // Each benched member gets a Rigidbody if it lacks one, so that ragdoll initialization
            // has a body to work with.
            if( cpController.GetComponent<Rigidbody >() == null ) {
                teamMember.AddComponent<Rigidbody>();
            }

            cpController.ragdollManager.Initialize();

            // DestroyImmediate removes these components at once, not at the end of the frame.
            if( teamMember.GetComponent<StairDismount>() != null ) {
                DestroyImmediate( teamMember.GetComponent<StairDismount>() );
            }

            if( teamMember.GetComponent<RagdollHelper>() != null ) {
                DestroyImmediate( teamMember.GetComponent<RagdollHelper>() );
            }

            // Benched members stay inactive until a character switch turns one on.
            teamMember.SetActive( false );

            yield return new WaitForEndOfFrame();

        }

        // Challenge and Daily fights field the opponent the map chose (enemyBossIndex).
        bool isMapOpponent = playerDataController.matchType == PlayerDataController.MatchType.Challenge || playerDataController.matchType == PlayerDataController.MatchType.DailyQuest;
        if (playerDataController.matchType == PlayerDataController.MatchType.MainTarget || isMapOpponent)
        {
            yield return new WaitForEndOfFrame();

            int stageNum = stage.trueStageIndex;
            // Map-opponent fights use the model of the character at enemyBossIndex; MainTarget
            // fights use the stage's own model.
            string modelName = isMapOpponent ? characterListingData.GetCharacterByIndex(playerDataController.enemyBossIndex).modelName : stage.modelName;

            int[] modelIndeces = StaticUtilities.GetRandomNonRepeatingNumbers(0, 13, new int[] { 11, 12, playerDataController.gangIndex, playerDataController.stageArrangements[stage.area - 1] }).ToArray();

            List<CAIEnemy> enemies = new List<CAIEnemy>();
            // A leader stage counts the leader inside enemyCount, so it spawns one minion fewer.
            // A Challenge fields as many as its map point shows: active members + 2.
            int minionCount = (playerDataController.matchType == PlayerDataController.MatchType.Challenge ? playerDataController.GetActiveMembersCount + 2 : stage.enemyCount) + (stage.isLeader ? -1 : 0);
            for (int i = 0; i < minionCount; i++)
            {
                // Integer Random.Range excludes its upper bound, so stage 10 gives minion levels 7
                // to 9, and levels never drop below 1.
                int enemyLevel = Mathf.Max(UnityEngine.Random.Range(stageNum - 3, stageNum), 1);

                // Alternates 1, 2, 1, 2 across minions and is passed to both character creation
                // and instantiation.
                int minionIndex = i % 2 + 1;

                CharacterData cdataMinion = characterListingData.CreateRandomEnemyCharacter(modelName, enemyLevel, minionIndex, DBGender.Male);
                CAIEnemy enemy = characterListingData.InstantiateGameSceneEnemy(modelName, minionIndex);

                if (enemy.GetComponent<StairDismount>() != null)
                {
                    DestroyImmediate(enemy.GetComponent<StairDismount>());
                }

                if (enemy.GetComponent<RagdollHelper>() != null)
                {
                    DestroyImmediate(enemy.GetComponent<RagdollHelper>());
                }

                enemy.LoadStats(cdataMinion);
                enemies.Add(enemy);
            }

            if (stage.isLeader)
            {
                // The leader level is stageNum or stageNum + 1, never below 1.
                int enemyLevel = Mathf.Max(UnityEngine.Random.Range(stageNum, stageNum + 2), 1);
                CharacterData lcdata = characterListingData.CreateRandomEnemyCharacter(modelName, enemyLevel);

                CAIEnemy leader = characterListingData.InstantiateGameSceneEnemy(modelName);
                leader.LoadStats(lcdata);
                enemies.Add(leader);
            }

            yield return new WaitForEndOfFrame();
            // The spawn manager receives the player as its target, together with the prepared
            // enemy list.
            spawnManager.target = playerObject.transform;
            spawnManager.Initialize(enemies);

            //지금 만들어져 있는 캐릭터 컨트롤당장 비활성화.
            activePlayer.SetControllersEnabled(false);
        }

        if (stage!=null ) {
            // Ambience, dialog and the stage-finish watcher start only when a current stage
            // exists.
            gameAmbience.Play(stage);
            // 웨이브 시작: the dialog and the versus intro come first, and OnFinishVersusIntro runs
            // the waves.
            StartCoroutine(StartDialog());
            StartCoroutine(IsStageFinishedCoroutine());
        }

        // Play BGM.
        AudioManager.instance.play_bgm("Audio/BGM/Gangster5");
    }

    /// <summary>
    /// Leader stages outside the tutorial get the boss dialog; all other stages get the intro
    /// dialog. It polls each frame until that dialog reports finished, then starts the versus intro
    /// with OnFinishVersusIntro as its callback.
    /// </summary>
    IEnumerator StartDialog()
    {
        if (StageListingData.instance.GetCurrentStage().isLeader && !playerDataController.isStage0)
        {
            DialogManager.instance.StartBossDialog();

            while (!DialogManager.instance.didFinishBossDialog)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            DialogManager.instance.StartIntroDialog();

            while (!DialogManager.instance.didFinishIntroDialog)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        VersusIntro.instance.StartIntro(OnFinishVersusIntro);
    }

    private void OnFinishVersusIntro()
    {
        // Waves begin only here, after the versus intro calls back.
        spawnManager.Run();

        AudioManager.instance.play_bgm("Audio/BGM/Gangster5");
    }

    public void ShowIntroSequence()
    {

    }
    
    public void AddToEnemy(CBaseCharacterController c)
    {
        // Entries are only ever added here, so dead enemies remain in the list.
        _enemies.Add(c);
    }

    /// <summary>
    /// Returns false while any listed enemy is alive. It returns true once none is, which includes
    /// an empty list. At that point it resets the player and reads stage0Rewards, which grants the
    /// tutorial rewards if isStage0 is set.
    /// </summary>
    public bool OnEnemyDead(CAIEnemy enemy)
    {
        enemiesDefeated++;

        if (spawnManager != null)
        {
            spawnManager.EnemyDead(enemy);
        }

        for (int i = 0; i < _enemies.Count; i++)
        {
            if (_enemies[i].isAlive)
            {
                return false;
            }
        }

        activePlayer.ResetAll();

        Dictionary<string, object> rewards = stage0Rewards;

        return true;
    }
    

    /// <summary>
    /// Polls every frame until the spawn manager reports the stage finished. The outcome then
    /// depends on whether activePlayer is alive at that moment.
    /// </summary>
    private IEnumerator IsStageFinishedCoroutine()
    {
        while (!spawnManager.isStageFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (activePlayer.isAlive)
        {
            // Only a won MainTarget fight that will recruit a new troop opens the stats popup;
            // every other win opens the win screen.
            if ( playerDataController.matchType == PlayerDataController.MatchType.MainTarget && EndScreenStatsPopupManager.instance.WillRecruitNewTroop())
            {
                EndScreenStatsPopupManager.instance.StartStatsPopupAnimation();
            }
            else
            {
                EndScreenManager.instance.StartWinCoroutine();
            }
        }
        else
        {
            EndScreenManager.instance.StartLoseCoroutine();
        }
    }

    public List<CBaseCharacterController> GetFieldMembers()
    {
        return _members;
    }

    public List<CBaseCharacterController> GetEnemies()
    {
        return _enemies;
    }

    public void HideArrowAndLifeDisplay()
    {
        // Hides the player panel, every enemy panel and the team switch control.
        LifeDisplay.instance.playerStats.SetActive(false);
        for (int i = 0; i < LifeDisplay.instance.enemyStatsList.Count; i++)
        {
            LifeDisplay.instance.enemyStatsList[i].SetActive(false);
        }

        TeamMemberSwitchController.instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disables the component of each living enemy; dead enemies are left as they are.
    /// </summary>
    public void StopAllAI()
    {
        for (int i = 0; i < _enemies.Count; i++)
        {
            if (_enemies[i].isAlive)
            {
                _enemies[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Covers every field member, benched ones included, and every listed enemy.
    /// </summary>
    public void SetKinematicAllCharacters(bool isKinematic)
    {
        for (int i = 0; i < _members.Count; i++)
        {
            _members[i].rigidbody.isKinematic = isKinematic;
        }

        for (int i = 0; i < _enemies.Count; i++)
        {
            _enemies[i].rigidbody.isKinematic = isKinematic;
        }
    }

    public void ChangeSpawnManagerActivePlayer()
    {
        spawnManager.ChangeActivePlayer(activePlayer);
    }

    public void SetActiveEnemiesSpecialAttackElementsLayer(int layer)
    {
        spawnManager.SetActiveEnemiesSpecialAttackElementsLayer(layer);
    }

    /// <summary>
    /// The string form of StopCoroutine and StartCoroutine lets a switch that is still running be
    /// cancelled before the new one starts.
    /// </summary>
    public void SwitchCharacterPersistent(CPController player)
    {
        StopCoroutine("SwitchCharacterPersistentCoroutine");
        StartCoroutine("SwitchCharacterPersistentCoroutine", player);
    }

    public bool isSwitching
    {
        get
        {
            return _isSwitching;
        }
    }

    /// <summary>
    /// Order of a switch: the outgoing character plays its switch-out; the incoming one copies its
    /// state; the outgoing one is hidden; navigation is disabled; the incoming character enters at
    /// the outgoing one's original position; the coroutine then waits for the switch-in.
    /// isSwitching reads true for the whole sequence.
    /// </summary>
    private IEnumerator SwitchCharacterPersistentCoroutine(CPController player)
    {
        _isSwitching = true;

        CPController fromPlayer = activePlayer;
        CPController toPlayer = player;
        Vector3 fromPlayerOrigPos = fromPlayer.position;
        fromPlayer.SwitchCharacter(toPlayer);

        while (fromPlayer.isSwitchingOut)
        {
            // Yielding a bool makes the coroutine wait one frame.
            yield return fromPlayer.isSwitchingOut;
        }

        toPlayer.CopyPlayer(fromPlayer);
        fromPlayer.gameObject.SetActive(false);
        toPlayer.DisableNavMesh();

        toPlayer.ToSwitchCharacter(fromPlayerOrigPos);
        StaticUtilities.SetGameObjectActive(toPlayer, true);

        while (toPlayer.isSwitchingIn)
        {
            yield return new WaitForEndOfFrame();
        }

        _isSwitching = false;
    }


}
