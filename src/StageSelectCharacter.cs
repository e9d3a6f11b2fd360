/*
 * Sets up an enemy portrait on a stage-select map point: it picks the character to show and sizes
 * two glitch sprites to it. Awake takes the character from the player's stage arrangement at the
 * manager's current page. On first call, ShowDetails picks an opponent, then sets the name label
 * and sprite by the kind of point. The kind is judged by the grandparent object's name containing
 * Target, Daily, Match or Challenge.
 */
using UnityEngine;

public class StageSelectCharacter : MonoBehaviour {

	public int lineupIndex;
	[System.NonSerialized]
	public int characterIndex;
		
	public Sprite enemySprite;
	public GlitchPrefabScript glitchScript;
	public string targetStageName;

	private PlayerDataController _pdataController;
	protected PlayerDataController pdataController {
		get {
			return _pdataController ?? (_pdataController = PlayerDataController.instance);
		}
	}

	private bool isInitialized = false;

    CharacterData _characterData;

	void Awake(){
		// Needs the PlayerDataController and StageSelectScreenManagerV2 singletons to exist, with
		// dotIndex a valid index into stageArrangements.
		characterIndex = pdataController.stageArrangements[StageSelectScreenManagerV2.instance.dotIndex];
        _characterData = CharacterListingData.instance.GetCharacterByIndex(characterIndex);
		// Only lineup slot 4 of a Target point gets its sprite here, drawn at depth 5.
		if (lineupIndex == 4 && this.transform.parent.parent.gameObject.name.Contains("Target")) {
			enemySprite = StageSelectScreenManagerV2.instance.tempGlitchSprites[characterIndex];
			glitchScript.sprite1.sprite2D = enemySprite;
			glitchScript.sprite2.sprite2D = enemySprite;
			glitchScript.sprite1.depth = 5;
			glitchScript.sprite2.depth = 5;
			// Sprites up to 256 px tall are drawn at double size, so 128x200 becomes 256x400,
			// while a 300-tall sprite keeps its size.
			if ((int)enemySprite.rect.height <= 256) {
				glitchScript.sprite1.SetDimensions ((int)enemySprite.rect.width*2,(int) enemySprite.rect.height*2);
				glitchScript.sprite2.SetDimensions ((int)enemySprite.rect.width*2,(int) enemySprite.rect.height*2);
			}else{
				glitchScript.sprite1.SetDimensions ((int)enemySprite.rect.width,(int) enemySprite.rect.height);
				glitchScript.sprite2.SetDimensions ((int)enemySprite.rect.width,(int) enemySprite.rect.height);
			}
		}
	}

	void Start(){
	}

	public void UpdateCharacterIndex(int characterIndex){
		this.characterIndex = characterIndex;
	}

	public void ShowDetails(){
		if(!isInitialized){
			InitializePointDetails();
		}
		int targetIndex = 5;
		// With targetIndex 5, slots 0 to 3 of a Target point skip naming and keep their current
		// enemySprite. Slot 4 and non-Target points get a name and a sprite.
		if (lineupIndex < targetIndex-1 && this.transform.parent.parent.gameObject.name.Contains("Target")) {
		} else {
			if(this.transform.parent.parent.gameObject.name.Contains ("Daily")){
				this.transform.parent.parent.GetComponent<MapPoint>().lblName.text = PlayerDataController.instance.GetMainMember.userName;
				// Here opponentIndex is the player's gangIndex after initialization, except on
				// stage 0, where it equals characterIndex.
				enemySprite = StageSelectScreenManagerV2.instance.tempGlitchSprites[opponentIndex];
			}else{
				if(this.transform.parent.parent.GetComponent<MapPoint>().trueSStage.area == 8){
					this.transform.parent.parent.GetComponent<MapPoint>().lblName.text = "Kingpin";
				}else{
					this.transform.parent.parent.GetComponent<MapPoint>().lblName.text = StageSelectScreenManagerV2.instance.tempGlitchNames[characterIndex];
				}
				enemySprite = StageSelectScreenManagerV2.instance.tempGlitchSprites[characterIndex];
				}
			}
		glitchScript.sprite1.sprite2D = enemySprite;
		glitchScript.sprite2.sprite2D = enemySprite;
		if ((int)enemySprite.rect.height <= 256) {
			glitchScript.sprite1.SetDimensions ((int)enemySprite.rect.width*2,(int) enemySprite.rect.height*2);
			glitchScript.sprite2.SetDimensions ((int)enemySprite.rect.width*2,(int) enemySprite.rect.height*2);
		}else{
			glitchScript.sprite1.SetDimensions ((int)enemySprite.rect.width,(int) enemySprite.rect.height);
			glitchScript.sprite2.SetDimensions ((int)enemySprite.rect.width,(int) enemySprite.rect.height);
		}
	}

	int opponentIndex = -1;
	/// <summary>
	/// Runs once per instance. During stage 0 it exits early with opponentIndex at the point's own character.
	/// </summary>
	void InitializePointDetails(){
		// Set before the stage-0 early return, so later calls skip initialization on every path.
		isInitialized = true;
		if (pdataController.isStage0) {
			opponentIndex = characterIndex;
			return;
		}
		// Match, Daily and Challenge points draw a random index from 0 up to, but excluding, the
		// sprite count, and redraw while it equals gangIndex.
		if (this.transform.parent.parent.gameObject.name.Contains ("Match") || this.transform.parent.parent.gameObject.name.Contains ("Daily") || this.transform.parent.parent.gameObject.name.Contains ("Challenge")) {
			opponentIndex = Random.Range(0, StageSelectScreenManagerV2.instance.tempGlitchSprites.Count);
			while (opponentIndex == pdataController.gangIndex){
				opponentIndex = Random.Range(0,StageSelectScreenManagerV2.instance.tempGlitchSprites.Count);
			}
			// Daily points then replace the random pick with the player's own gang index.
			if(this.transform.parent.parent.gameObject.name.Contains ("Daily")){
				opponentIndex = pdataController.gangIndex;
			}
			// The chosen opponent becomes enemyBossIndex and also replaces characterIndex, so
			// ShowDetails looks up names and sprites with it.
			pdataController.enemyBossIndex = opponentIndex;
			characterIndex = opponentIndex;
		}else{
			opponentIndex = characterIndex;
		}
	}
}
