/*
 * Plays the animated versus screen shown before a fight. A StartIntroN call stores a finish
 * callback, shows root and restarts the matching coroutine. The coroutine fills the player and
 * enemy icons through SetCharacters, animates the containers, labels and a particle effect, fades
 * out, hides root, then invokes and clears the callback. The static onVSIntro flag is true while a
 * sequence runs, and intros 1 to 4 raise the found camera's depth to 11 and set it to 5 when done.
 * Player icons come from PlayerDataController's active members and enemy icons from the current
 * stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class VersusIntro : MonoBehaviour
{
    /// <summary>
    /// Named characters and leaders load a sprite from this folder by lower-cased name, e.g.
    /// "Tyler" loads ICON_PATH + "tyler".
    /// </summary>
    private const string ICON_PATH = "Sprites/GlitchSprites/";
    /// <summary>
    /// Minion silhouettes are loaded by appending a number, e.g. 6 loads ICON_PATH_MINION + "6".
    /// </summary>
    private const string ICON_PATH_MINION = "Sprites/UI3.0/VersusAndDialogSprites/Minions_Silhouette";

    /// <summary>
    /// Set by the last Awake that ran outside Exercise_IK and cleared to null in OnDestroy.
    /// </summary>
    public static VersusIntro instance;
    /// <summary>
    /// Set true at the first step of each intro coroutine and false at its last step, so a sequence
    /// stopped midway leaves it true until a restarted one finishes.
    /// </summary>
    public static bool onVSIntro = false;

    [SerializeField]
    private GameObject root;
    [SerializeField]
    private Transform playerContainer;
    [SerializeField]
    private Transform enemyContainer;
    [SerializeField]
    private List<UI2DSprite> team = new List<UI2DSprite>();
    [SerializeField]
    private List<UI2DSprite> enemyTeam = new List<UI2DSprite>();
    [SerializeField]
    private List<UILabel> vsLabel = new List<UILabel>();

    [SerializeField]
    private UILabel vsLabelSingle;
    [SerializeField]
    private GameObject vsParticlePrefab;
    [SerializeField]
    private Shader grayscaleEffectShader;

    /// <summary>
    /// Replaced by each StartIntroN call, invoked once at the end of the sequence and then cleared.
    /// </summary>
    private Action onFinishIntro;
    /// <summary>
    /// Depth goes to 11 during intros 1 to 4 and to 5 afterward; intro 5 leaves it unchanged.
    /// </summary>
    private Camera foregroundCameraUI;
    private ParticleSystem vsParticle;

    private PlayerDataController _playerDataController;

    public GameObject Root
    {
        get
        {
            return this.root;
        }
    }

    protected PlayerDataController playerDataController
    {
        get
        {
            // Caches PlayerDataController.instance on first use; while that instance is null, the
            // ?? repeats the lookup on every access.
            return this._playerDataController ?? (this._playerDataController = PlayerDataController.instance);
        }
    }


    // Use this for initialization
    void Awake()
    {
        // In this scene the object destroys itself before registering, so instance is not set from
        // it.
        if (Application.loadedLevelName == "Exercise_IK")
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
    }

    void OnDestroy()
    {
        // Runs for every destroyed copy, including one removed in Awake, and clears instance
        // without checking which object it holds.
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // Found by GameObject name; the depth changes in the coroutines act on this camera.
        GameObject foregroundCameraUIGO = GameObject.Find("Main Camera");
        foregroundCameraUI = foregroundCameraUIGO.GetComponent<Camera>();
        // One particle instance per component, replayed by the sequences with Play(true), which
        // also plays its child systems.
        vsParticle = Instantiate(vsParticlePrefab).GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartIntro(Action OnFinishIntro)
    {
        this.onFinishIntro = OnFinishIntro;
        this.root.SetActive(true);

        // Fixed at 5, so StartIntro always runs StartIntro5Coroutine through the built name
        // "StartIntro5Coroutine".
        int introRandomInt = 5;
        // A coroutine started by string name can be stopped by that name, so a call during a
        // running sequence restarts it rather than running two copies.
        StopCoroutine("StartIntro" + introRandomInt + "Coroutine");
        StartCoroutine("StartIntro" + introRandomInt + "Coroutine");
    }
    /// <summary>
    /// Same pattern as StartIntro for sequence 1; the other StartIntroN methods differ only in the
    /// coroutine they start.
    /// </summary>
    public void StartIntro1(Action OnFinishIntro)
    {
        this.onFinishIntro = OnFinishIntro;
        this.root.SetActive(true);

        StopCoroutine("StartIntro1Coroutine");
        StartCoroutine("StartIntro1Coroutine");
    }


    /// <summary>
    /// Containers slide in from both sides, labels pop in one by one, then the particle and sound
    /// play; e.g. with two labels the run lasts about 0.1 + 0.1 + 0.2 + 0.1 + 2 + 0.7 = 3.2 seconds
    /// before the callback.
    /// </summary>
    IEnumerator StartIntro1Coroutine()
    {
        onVSIntro = true;

        // All labels start hidden so each sequence can reveal them in its own order.
        vsLabelSingle.gameObject.SetActive(false);
        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(false);
        }

        // Start positions for the slide; the MoveTo calls below bring local x back to 0.
        playerContainer.localPosition = new Vector3(-400, 0, 0);
        enemyContainer.localPosition = new Vector3(400, 0, 0);

        // set the players icon
        SetCharacters();

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.1f));

        // change light source
        foregroundCameraUI.depth = 11;

        // Spring easing over 0.5 s; the next wait is only 0.1 s, so the labels begin while the
        // containers are still moving.
        iTween.MoveTo(playerContainer.gameObject, iTween.Hash("x", 0, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.spring));
        iTween.MoveTo(enemyContainer.gameObject, iTween.Hash("x", 0, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.spring));

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.1f));

        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(true);
            // ScaleFrom starts the label at three times its scale and shrinks it back to its
            // current scale over 0.2 s.
            iTween.ScaleFrom(vsLabel[i].gameObject, Vector3.one * 3, 0.2f);

            // WaitForSeconds counts scaled game time, so these steps stretch or shrink with
            // Time.timeScale.
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);
        vsParticle.Play(true);
        AudioManager.instance.play_sfx("Audio/SFX/flamethrower_shoot_02", Vector3.zero, 0.3f);

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(2f));

        // The fade is started without waiting on it; the 0.7 s wait below equals its third
        // argument.
        TransitionManager.instance.FadeCoroutine(0.5f, 0.5f, 0.7f);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));

        // Root is hidden before the callback runs, and the callback is cleared after it returns so
        // it cannot fire twice.
        this.root.SetActive(false);
        if (this.onFinishIntro != null)
        {
            this.onFinishIntro();
            this.onFinishIntro = null;
        }

        // Depth is reset only after the callback, so the callback runs with the camera still at
        // 11.
        foregroundCameraUI.depth = 5;
        onVSIntro = false;
    }

    public void StartIntro2(Action OnFinishIntro)
    {
        this.onFinishIntro = OnFinishIntro;
        this.root.SetActive(true);

        StopCoroutine("StartIntro2Coroutine");
        StartCoroutine("StartIntro2Coroutine");
    }


    /// <summary>
    /// Containers stay at x = 0 but hidden; the single label pops in first, then both containers
    /// scale in together.
    /// </summary>
    IEnumerator StartIntro2Coroutine()
    {
        onVSIntro = true;

        vsLabelSingle.gameObject.SetActive(false);
        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(false);
        }

        playerContainer.localPosition = new Vector3(0, 0, 0);
        enemyContainer.localPosition = new Vector3(0, 0, 0);
        // Hidden here and shown later with a scale-in, after the label.
        playerContainer.gameObject.SetActive(false);
        enemyContainer.gameObject.SetActive(false);

        // set the players icon
        SetCharacters();
        // Total before the callback: 0.5 + 0.3 + 0.6 + 2 + 0.7 = 4.1 seconds.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

        // change light source
        foregroundCameraUI.depth = 11;
        vsParticle.Play(true);
        AudioManager.instance.play_sfx("Audio/SFX/flamethrower_shoot_02", Vector3.zero);

        yield return new WaitForSeconds(0.3f);

        vsLabelSingle.gameObject.SetActive(true);
        iTween.ScaleFrom(vsLabelSingle.gameObject, Vector3.one * 3, 0.2f);

        yield return new WaitForSeconds(0.6f);

        playerContainer.gameObject.SetActive(true);
        enemyContainer.gameObject.SetActive(true);

        iTween.ScaleFrom(playerContainer.gameObject, Vector3.one * 3, 0.2f);
        iTween.ScaleFrom(enemyContainer.gameObject, Vector3.one * 3, 0.2f);

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(2f));

        TransitionManager.instance.FadeCoroutine(0.5f, 0.5f, 0.7f);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));

        this.root.SetActive(false);
        if (this.onFinishIntro != null)
        {
            this.onFinishIntro();
            this.onFinishIntro = null;
        }

        foregroundCameraUI.depth = 5;
        onVSIntro = false;
    }


    public void StartIntro3(Action OnFinishIntro)
    {
        this.onFinishIntro = OnFinishIntro;
        this.root.SetActive(true);

        StopCoroutine("StartIntro3Coroutine");
        StartCoroutine("StartIntro3Coroutine");
    }


    /// <summary>
    /// Containers start at -400 and 400 as in intro 1 but slide in over 0.2 s after the single
    /// label appears, as in intro 2.
    /// </summary>
    IEnumerator StartIntro3Coroutine()
    {
        onVSIntro = true;

        vsLabelSingle.gameObject.SetActive(false);
        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(false);
        }

        playerContainer.localPosition = new Vector3(-400, 0, 0);
        enemyContainer.localPosition = new Vector3(400, 0, 0);

        // set the players icon
        SetCharacters();
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

        // change light source
        foregroundCameraUI.depth = 11;
        vsParticle.Play(true);
        AudioManager.instance.play_sfx("Audio/SFX/flamethrower_shoot_02", Vector3.zero);

        yield return new WaitForSeconds(0.3f);

        vsLabelSingle.gameObject.SetActive(true);
        iTween.ScaleFrom(vsLabelSingle.gameObject, Vector3.one * 3, 0.2f);

        yield return new WaitForSeconds(0.6f);

        iTween.MoveTo(playerContainer.gameObject, iTween.Hash("x", 0, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.spring));
        iTween.MoveTo(enemyContainer.gameObject, iTween.Hash("x", 0, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.spring));

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(2f));

        TransitionManager.instance.FadeCoroutine(0.5f, 0.5f, 0.7f);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));

        this.root.SetActive(false);
        if (this.onFinishIntro != null)
        {
            this.onFinishIntro();
            this.onFinishIntro = null;
        }

        foregroundCameraUI.depth = 5;
        onVSIntro = false;
    }

    public void StartIntro4(Action OnFinishIntro)
    {
        this.onFinishIntro = OnFinishIntro;
        this.root.SetActive(true);

        StopCoroutine("StartIntro4Coroutine");
        StartCoroutine("StartIntro4Coroutine");
    }


    /// <summary>
    /// Like intro 2 with the label list instead of the single label and another sound; e.g. three
    /// labels take 0.5 + 0.5 + 0.3 + 0.2 + 2 + 0.7 = 4.2 seconds.
    /// </summary>
    IEnumerator StartIntro4Coroutine()
    {
        onVSIntro = true;

        vsLabelSingle.gameObject.SetActive(false);
        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(false);
        }

        playerContainer.localPosition = new Vector3(0, 0, 0);
        enemyContainer.localPosition = new Vector3(0, 0, 0);
        playerContainer.gameObject.SetActive(false);
        enemyContainer.gameObject.SetActive(false);

        // set the players icon
        SetCharacters();
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

        // change light source
        foregroundCameraUI.depth = 11;
        vsParticle.Play(true);
        AudioManager.instance.play_sfx("Audio/SFX2.0/Versus v2.2", Vector3.zero, 0.5f);

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(true);
            iTween.ScaleFrom(vsLabel[i].gameObject, Vector3.one * 3, 0.2f);

            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.2f);

        playerContainer.gameObject.SetActive(true);
        enemyContainer.gameObject.SetActive(true);

        iTween.ScaleFrom(playerContainer.gameObject, Vector3.one * 3, 0.2f);
        iTween.ScaleFrom(enemyContainer.gameObject, Vector3.one * 3, 0.2f);

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(2f));

        TransitionManager.instance.FadeCoroutine(0.5f, 0.5f, 0.7f);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));

        this.root.SetActive(false);
        if (this.onFinishIntro != null)
        {
            this.onFinishIntro();
            this.onFinishIntro = null;
        }

        foregroundCameraUI.depth = 5;
        onVSIntro = false;
    }

    public void StartIntro5(Action OnFinishIntro)
    {
        this.onFinishIntro = OnFinishIntro;
        this.root.SetActive(true);

        StopCoroutine("StartIntro5Coroutine");
        StartCoroutine("StartIntro5Coroutine");
    }


    /// <summary>
    /// The sequence StartIntro runs; it also hides the life display and pause button and disables
    /// the joystick before the animation.
    /// </summary>
    IEnumerator StartIntro5Coroutine()
    {
        onVSIntro = true;

        LifeDisplay.instance.gameObject.SetActive(false);
        PauseManager.instance.pauseButton.SetActive(false);
        JoyStickController.instance.EnableAll(false);

        vsLabelSingle.gameObject.SetActive(false);
        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(false);
        }

        playerContainer.localPosition = new Vector3(-400, 0, 0);
        enemyContainer.localPosition = new Vector3(400, 0, 0);

        // set the players icon
        SetCharacters();
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.3f));

        // The sound starts with the slide-in, and this sequence plays no particle effect.
        AudioManager.instance.play_sfx("Audio/SFX2.0/Versus v2.2", Vector3.zero);
        iTween.MoveTo(playerContainer.gameObject, iTween.Hash("x", 0, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.spring));
        iTween.MoveTo(enemyContainer.gameObject, iTween.Hash("x", 0, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.spring));

        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < vsLabel.Count; i++)
        {
            vsLabel[i].gameObject.SetActive(true);
            iTween.ScaleFrom(vsLabel[i].gameObject, Vector3.one * 3, 0.2f);

            yield return new WaitForSeconds(0.1f);
        }

        // A shorter 1.5 s hold; e.g. three labels give 0.3 + 0.2 + 0.3 + 1.5 + 0.7 = 3.0 seconds.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));

        TransitionManager.instance.FadeCoroutine(0.5f, 0.5f, 0.7f);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.7f));

        this.root.SetActive(false);
        if (this.onFinishIntro != null)
        {
            this.onFinishIntro();
            this.onFinishIntro = null;
        }

        onVSIntro = false;
    }

    #region handlers

    /// <summary>
    /// Fills the player and enemy slots; each sequence calls it before anything is shown.
    /// </summary>
    public void SetCharacters()
    {
        // Hiding every slot first keeps slots beyond the current party size hidden.
        for (int i = 0; i < this.team.Count; ++i)
        {
            this.team[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < this.playerDataController.GetActiveMembersCount; ++i)
        {
            this.team[i].gameObject.SetActive(true);
            SetPlayerIcon(this.team[i], this.playerDataController.GetActiveMember(i));
        }

        // Small parties get bottom-pivoted, enlarged icons: one member scales by 1.2, and two by
        // 1.1 with the second moved 50 left and 50 up; both change the present scale and position
        // relative to their current values.
        if (this.playerDataController.GetActiveMembersCount == 1)
        {
            this.team[0].pivot = UIWidget.Pivot.Bottom;
            this.team[0].transform.localScale = this.team[0].transform.localScale * 1.2f;
        }
        else if (this.playerDataController.GetActiveMembersCount == 2)
        {
            this.team[0].pivot = UIWidget.Pivot.Bottom;
            this.team[0].transform.localScale = this.team[0].transform.localScale * 1.1f;
            this.team[1].transform.localPosition = new Vector3(this.team[1].transform.localPosition.x - 50, this.team[1].transform.localPosition.y + 50, 0);
            this.team[1].pivot = UIWidget.Pivot.Bottom;
            this.team[1].transform.localScale = this.team[1].transform.localScale * 1.1f;
        }

        // Without a current stage, stage 5 is used.
        Stage currentStage = StageListingData.instance.GetCurrentStage();
        if (currentStage == null)
        {
            currentStage = StageListingData.instance.GetStage(5);
        }

        // A leader stage puts the leader in slot 0 and list[1] and list[2] in slots 1 and 2;
        // otherwise list[0] to list[2] fill all three.
        if (currentStage.isLeader)
        {
            SetEnemyLeaderIcon(this.enemyTeam[0], currentStage.leaderPrefab);
            List<int> list = StaticUtilities.GetRandomNonRepeatingNumbers(1, 12, new int[0]);
            for (int i = 1; i < 3; ++i)
            {
                SetEnemyIcon(this.enemyTeam[i], list[i]);
            }
        }
        else
        {
            List<int> list = StaticUtilities.GetRandomNonRepeatingNumbers(1, 12, new int[0]);
            for (int i = 0; i < 3; ++i)
            {
                SetEnemyIcon(this.enemyTeam[i], list[i]);
            }
        }
    }

    /// <summary>
    /// Minions get a numbered silhouette; any other character loads a sprite named after its
    /// lower-cased first name at height 512 and may be mirrored by FlipBossSprite.
    /// </summary>
    private void SetPlayerIcon(UI2DSprite playerIcon, CharacterData cdata)
    {
        string name = CharacterListingData.instance.GetCharacterModelName(cdata);
        // The branch is chosen by the model name containing "Minion".
        if (name.Contains("Minion"))
        {
            // Shifted to one-based and kept within 1 to 12, e.g. index 5 gives 6 and index 20
            // gives 12.
            int minionIndex = Mathf.Clamp(cdata.index + 1, 1, 12);
            playerIcon.sprite2D = Resources.Load<Sprite>(ICON_PATH_MINION + minionIndex.ToString());
            // Free aspect lets MakePixelPerfect set the sprite's native size; switching to
            // BasedOnHeight before setting height 550 rescales the width to keep that ratio.
            playerIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            playerIcon.MakePixelPerfect();
            playerIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            playerIcon.height = 550;
            // Per-silhouette nudges to the right, with 4, 8 and 10 mirrored and 1 and 2 left in
            // place; e.g. silhouette 6 moves 65 units right.
            switch (minionIndex)
            {
                case 3:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 25f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 4:
                    playerIcon.transform.localScale = new Vector3(-1f, 1f, 1f);
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 30f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 5:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 15f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 6:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 65f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 7:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 45f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 8:
                    playerIcon.transform.localScale = new Vector3(-1f, 1f, 1f);
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 80f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 9:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 20f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 10:
                    playerIcon.transform.localScale = new Vector3(-1f, 1f, 1f);
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 30f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 11:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 30f, playerIcon.transform.localPosition.y, 0f);
                    break;
                case 12:
                    playerIcon.transform.localPosition = new Vector3(playerIcon.transform.localPosition.x + 15f, playerIcon.transform.localPosition.y, 0f);
                    break;
            }
        }
        else
        {
            string firstName = cdata.characterFirstName;
            playerIcon.sprite2D = Resources.Load<Sprite>(ICON_PATH + firstName.ToLower());
            playerIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            playerIcon.MakePixelPerfect();
            playerIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            playerIcon.height = 512;
            FlipBossSprite(playerIcon, firstName);
        }
    }

    /// <summary>
    /// Mirror image of the player minion branch: same sizing, but offsets go left and 6, 7 and 11
    /// are mirrored.
    /// </summary>
    private void SetEnemyIcon(UI2DSprite enemyIcon, int index)
    {
        enemyIcon.sprite2D = Resources.Load<Sprite>(ICON_PATH_MINION + index.ToString());
        enemyIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        enemyIcon.MakePixelPerfect();
        enemyIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        enemyIcon.height = 550;
        // E.g. index 8 moves 80 units left without mirroring, while 6 mirrors and moves 65 left.
        switch (index)
        {
            case 3:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 25f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 4:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 30f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 5:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 15f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 6:
                enemyIcon.transform.localScale = new Vector3(-1f, 1f, 1f);
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 65f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 7:
                enemyIcon.transform.localScale = new Vector3(-1f, 1f, 1f);
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 45f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 8:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 80f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 9:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 20f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 10:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 30f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 11:
                enemyIcon.transform.localScale = new Vector3(-1f, 1f, 1f);
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 30f, enemyIcon.transform.localPosition.y, 0f);
                break;
            case 12:
                enemyIcon.transform.localPosition = new Vector3(enemyIcon.transform.localPosition.x - 15f, enemyIcon.transform.localPosition.y, 0f);
                break;
        }
    }

    private void SetEnemyLeaderIcon(UI2DSprite enemyIcon, string leaderPrefab)
    {
        // The sprite name is the text after the last underscore, e.g. "Boss_Tyler" gives "Tyler";
        // a name without an underscore is used whole.
        string[] split = leaderPrefab.Split('_');
        string name = split[split.Length - 1];

        enemyIcon.sprite2D = Resources.Load<Sprite>(ICON_PATH + name.ToLower());
        enemyIcon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        enemyIcon.MakePixelPerfect();
        enemyIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        enemyIcon.height = 512;
        // FlipBossSprite negates x for its listed names and the next step negates it again, so
        // those leaders keep their facing while others end mirrored; e.g. x = 1 becomes -1 then 1
        // for "tyler", but ends at -1 for other names.
        FlipBossSprite(enemyIcon, name);

        // flip
        enemyIcon.transform.localScale = new Vector3(enemyIcon.transform.localScale.x * -1f, 1f, 1f);
    }
    #endregion

    /// <summary>
    /// Mirrors the icon horizontally for a fixed set of names, compared in lower case; other names
    /// leave it unchanged. The y and z scales are set to 1 as part of the flip.
    /// </summary>
    private void FlipBossSprite(UI2DSprite icon, string firstName)
    {
        firstName = firstName.ToLower();
        switch (firstName)
        {
            case "allie":
            case "jiro":
            case "joe":
            case "jollie":
            case "mother":
            case "ninja":
            case "oscar":
            case "tyler":
                // The pivot is Bottom only while x is negated and is then restored, so the widget
                // keeps its pivot setting.
                UIWidget.Pivot originalPivot = icon.pivot;
                icon.pivot = UIWidget.Pivot.Bottom;
                icon.transform.localScale = new Vector3(icon.transform.localScale.x * -1f, 1f, 1f);
                icon.pivot = originalPivot;
                break;
        }
    }
}
