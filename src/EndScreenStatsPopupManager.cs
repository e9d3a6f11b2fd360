/*
 * Plays the win sequence that gives the player one recruit from the battle and shows that
 * recruit's stats in an animated popup. StartStatsPopupAnimation flags the win and hides the
 * battle UI, then starts the ShowStatsPopupScreen coroutine. The coroutine lowers the ambience,
 * swaps the music, stops the AI and moves and fades the camera to the end screen before it chooses
 * the recruit. Outside the post-stage-0 flow, GetRandomCharacterFromEnemies draws the recruit and
 * may favour the stage leader through WillRecruitBoss; the recruit's level is then cut, its stats
 * re-rolled and the result saved. Last, the coroutine fills six stat labels and reveals the title,
 * silhouette, labels and proceed button in timed steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndScreenStatsPopupManager : MonoBehaviour {
    /// <summary>
    /// Set in Start by the first manager only; a later manager leaves it pointing at the first.
    /// </summary>
    public static EndScreenStatsPopupManager instance;
    public GameObject endScreenStatsPopup;
    public GameObject shadeSprite;
    public GameObject titleLabel;
    public GameObject statsLabel;
    public GameObject manSilhouetteSprite;
    public GameObject proceedButton;
    public GameObject proceedButtonLabel;
    /// <summary>
    /// The recruit chosen in ShowStatsPopupScreen; it stays null until that coroutine reaches the
    /// choice step.
    /// </summary>
    private CBaseCharacterController _characterAdded;
    private AudioManager _audioManager;
    private PlayerDataController _pdataController;
    private CharacterListingData _characterListingData;
    private GameAmbience _gameAmbience;
    private CBattleManager _cbattleManager;
    public List<UILabel> statLabels = new List<UILabel>();
    public List<UISlider> sliders = new List<UISlider>();

    /// <summary>
    /// Chance used by WillRecruitNewTroop: a Random.value below 0.1 gives roughly a one-in-ten
    /// recruit.
    /// </summary>
    static float RECRUIT_CHANCE = 0.1f;
    /// <summary>
    /// Chance used by WillRecruitBoss on leader stages, compared the same way.
    /// </summary>
    static float BOSS_RECRUIT_CHANCE = 0.1f;

    #region Properties
    public CBaseCharacterController characterAdded { get { return _characterAdded; } }

    /// <summary>
    /// Returns the recruit's data, or null before a recruit has been chosen, so an early read gives
    /// null instead of throwing.
    /// </summary>
    public CharacterData characterAddedData {
        get {
            if (characterAdded != null)
                return characterAdded.cdata;
            else
                return null;
        }
    }
    /// <summary>
    /// Each of these caches its singleton through ?? on first read, so the lookup runs again only
    /// while the cached field is null.
    /// </summary>
    public AudioManager audioManager { get { return _audioManager ?? (_audioManager = AudioManager.instance); } }
    protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }
    protected CharacterListingData characterListingData { get { return _characterListingData ?? (_characterListingData = CharacterListingData.instance); } }
    public GameAmbience gameAmbience { get { return _gameAmbience ?? (_gameAmbience = CBattleManager.GetInstance().gameAmbience); } }
    public CBattleManager cbattleManager { get { return _cbattleManager ?? (_cbattleManager = CBattleManager.GetInstance()); } }
    #endregion

    void Start() {
        if (!instance)
            instance = this;
    }

    #region EndScreen transitions
    void OnFinishEndingDialog() {
        StartCoroutine("ShowStatsPopupScreen");
    }

    /// <summary>
    /// Entry point for the win popup: it records the win on EndScreenManager and hides the arrow,
    /// the life display and the pause button, so they are gone during the popup, then starts the
    /// coroutine.
    /// </summary>
    public void StartStatsPopupAnimation() {
        EndScreenManager.instance.didWin = true;
        cbattleManager.HideArrowAndLifeDisplay();
        PauseManager.instance.pauseButton.SetActive(false);
        OnFinishEndingDialog();
    }

    IEnumerator ShowStatsPopupScreen() {
        gameAmbience.relativeVolume = 0.1f;
        audioManager.play_bgm("Audio/BGM/Gangster10", true, true);
        yield return new WaitForSeconds(0.3f);

        EndScreenManager.instance.isOnEndScreen = true;
        cbattleManager.StopAllAI();
        JoyStickController.instance.EnableJoyStickOnly(false);
        EndScreenManager.instance.MoveCameraForEndScreen();
        TransitionManager.instance.ControlFade(true);
        yield return new WaitForEndOfFrame();

        // Outside the post-stage-0 flow the recruit comes from the enemies and is scaled down. A
        // non-leader keeps 40% of its level, so level 7 gives RoundToInt(2.8) = 3, and a leader
        // keeps 60%, so level 7 gives 4. Max holds level 1 as the floor, because level 1 at 40%
        // would round to 0. Non-leaders get a random stat upgrade and leaders the fixed one.
        if (!cbattleManager.postStage0) {
            _characterAdded = GetRandomCharacterFromEnemies();
            // The as-cast expects the chosen enemy controller to be a CAIEnemy.
            if (!((characterAdded as CAIEnemy).isLeader)) {
                //Set Level
                characterAddedData.level = Mathf.Max(Mathf.RoundToInt(characterAddedData.level*0.4f), 1 );
                
                //Set Attributes
                characterListingData.SetCharacterRandomBaseStatUpgrade(characterAddedData,true);
            }
            else {
                //Set Level
                characterAddedData.level = Mathf.Max(Mathf.RoundToInt(characterAddedData.level*0.6f), 1);
                
                //Set Attributes
                characterListingData.SetCharacterBaseStatUpgrade(characterAddedData,true);
            }
            // The adjusted level and stats are saved with autoSave set before the labels below
            // read them.
            characterAddedData.autoSave = true;
            characterAddedData.Save();
        }
        else {
            // In the post-stage-0 flow the recruit is read from the stage-0 rewards under the
            // recruitedCharacter key and is not re-levelled or saved here.
            _characterAdded = cbattleManager.stage0Rewards["recruitedCharacter"] as CBaseCharacterController;
        }

        yield return new WaitForEndOfFrame();

        // Labels 0 to 5 show attack, defence, health, stamina, loyalty and bravery, each rounded
        // to an int, so statLabels needs at least six entries.
        statLabels[0].text = Mathf.RoundToInt(characterAddedData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Attack)).ToString();
        statLabels[1].text = Mathf.RoundToInt(characterAddedData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Defence)).ToString();
        statLabels[2].text = Mathf.RoundToInt(characterAddedData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Health)).ToString();
        statLabels[3].text = Mathf.RoundToInt(characterAddedData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Stamina)).ToString();
        statLabels[4].text = Mathf.RoundToInt(characterAddedData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Loyalty)).ToString();
        statLabels[5].text = Mathf.RoundToInt(characterAddedData.GetComputedBaseStatFromUserLevelWithGacha(CharacterData.StatType.Bravery)).ToString();

        endScreenStatsPopup.SetActive(true);
        shadeSprite.SetActive(true);
        audioManager.play_sfx("Audio/SFX2.0/New Recruit",false);

        yield return new WaitForSeconds(0.2f);
        titleLabel.GetComponent<UILabel>().text = "SOMEONE HAS DECIDED TO JOIN US";
        titleLabel.SetActive(true);
        iTween.ShakePosition(titleLabel, Vector3.up * 0.03f, 0.1f);

        yield return new WaitForSeconds(0.2f);
        manSilhouetteSprite.SetActive(true);
        iTween.ShakePosition(manSilhouetteSprite, Vector3.up * 0.03f, 0.1f);
        statsLabel.SetActive(true);
        iTween.ShakePosition(statsLabel, Vector3.up * 0.03f, 0.1f);

        yield return new WaitForSeconds(0.2f);
        // The looping Red Bar sound plays while the labels pop in and is stopped once the loop
        // ends.
        AudioSource aSource = audioManager.play_sfx("Audio/SFX2.0/Red Bar",true);

        // The count comes from sliders but the loop indexes statLabels, so statLabels must hold at
        // least as many entries as sliders; each label pops in 0.2 s after the one before it.
        for (int i = 0; i < sliders.Count; i++) {
            statLabels[i].gameObject.SetActive(true);
            iTween.PunchScale(statLabels[i].gameObject, Vector3.one * 0.7f, 0.4f);
            yield return new WaitForSeconds(0.2f);
        }
        aSource.Stop();

        // The button appears first; its label follows 0.3 s later with the proceed sound and a
        // punch.
        proceedButton.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        audioManager.play_sfx("Audio/SFX2.0/UI_Proceed",false);
        proceedButtonLabel.SetActive(true);
        iTween.PunchScale(proceedButtonLabel, Vector3.one * 0.5f, 0.5f);
    }

    /// <summary>
    /// Each of these six setters writes one slider's value, so slider n must exist for
    /// AnimateSlidern to run.
    /// </summary>
    void AnimateSlider0(float amount) {
        sliders[0].value = amount;
    }
    void AnimateSlider1(float amount) {
        sliders[1].value = amount;
    }
    void AnimateSlider2(float amount) {
        sliders[2].value = amount;
    }
    void AnimateSlider3(float amount) {
        sliders[3].value = amount;
    }
    void AnimateSlider4(float amount) {
        sliders[4].value = amount;
    }
    void AnimateSlider5(float amount) {
        sliders[5].value = amount;
    }

    #endregion


    #region Character Add Functions
    /// <summary>
    /// Returns the enemy to recruit. It looks for a leader when WillRecruitBoss succeeds, in the
    /// post-stage-0 flow or on stage 0, and otherwise picks any enemy. Both paths index into the
    /// enemy list, so it must not be empty.
    /// </summary>
    public CBaseCharacterController GetRandomCharacterFromEnemies() {
        List<CBaseCharacterController> enemies = cbattleManager.GetEnemies();
        CBaseCharacterController enemyCharacterController = null;
        if (WillRecruitBoss() || cbattleManager.postStage0 || pdataController.isStage0) {
            // Scans from the last enemy back, so when several enemies are leaders the one latest
            // in the list is taken; that leader's userName is replaced by its alterName.
            for (int i = enemies.Count - 1; i > -1; i--) {
                if (((enemies[i] as CAIEnemy).isLeader)) {
                    enemyCharacterController = enemies[i];
                    enemyCharacterController.cdata.userName = enemyCharacterController.cdata.alterName;
                    break;
                }
            }
            // With no leader present, an error naming the stage's index is logged and a random
            // enemy is used instead; the int form of Random.Range excludes its upper bound, so the
            // index stays inside the list.
            if (enemyCharacterController == null) {
                Debug.LogError("Leader not found, please check stage " + StageListingData.instance.GetCurrentStage().trueStageIndex + " for its leader");
                enemyCharacterController = enemies[Random.Range(0, enemies.Count)];
            }
        }
        else {
            enemyCharacterController = enemies[Random.Range(0, enemies.Count)];
            // Rerolls while the pick shares a model with the last active member and some enemy uses
            // another model; if every enemy uses that model, the first pick stays.
            while (pdataController.GetActiveMember(pdataController.GetActiveMembersCount - 1).modelName == enemyCharacterController.cdata.modelName && enemies.Exists(e => e.cdata.modelName != enemyCharacterController.cdata.modelName)) {
                enemyCharacterController = enemies[Random.Range(0, enemies.Count)];
            }
        }
        return enemyCharacterController;
    }

    /// <summary>
    /// GDAP mode never recruits and the post-stage-0 flow always does; otherwise a recruit happens
    /// when Random.value falls under RECRUIT_CHANCE.
    /// </summary>
    public bool WillRecruitNewTroop() {
        if (pdataController.isGDAPMode)
            return false;

        if (cbattleManager.postStage0)
            return true;
        return Random.value < RECRUIT_CHANCE;
    }

    /// <summary>
    /// Only leader stages can give a boss recruit, at BOSS_RECRUIT_CHANCE; on other stages no
    /// random number is drawn.
    /// </summary>
    public bool WillRecruitBoss() {
        if (StageListingData.instance.GetCurrentStage().isLeader) {
            return Random.value < BOSS_RECRUIT_CHANCE;
        }
        return false;
    }
    #endregion
}
