/*
 * Runs the name-entry login screen as a chain of coroutines. Start hides the buttons and launches
 * ShowLoginItemsCoroutine, which slides in the player's gang sprite, types out the header, slides
 * in the text box and buttons, and then waits for FillOutTextBoxCoroutine to type the placeholder.
 * Typing into the input while that placeholder animation runs stops both coroutines through
 * OnTextInputChange. HideLoginItems hides the screen and moves to the main menu. The gang sprite
 * and its stats come from PlayerDataController.gangIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginManager : MonoBehaviour {
	/// <summary>
	/// Only the first LoginManager to run Start is stored here. A later one does not replace it.
	/// Unity's bool conversion treats a destroyed instance as null.
	/// </summary>
	public static LoginManager instance;

	protected PlayerDataController pdataController {
		get {
			// Looks up PlayerDataController.instance on first use and caches it for every later
			// call.
			return _pdataController ?? (_pdataController = PlayerDataController.instance);
		}
	}
	private PlayerDataController _pdataController;

	
	public GameObject headerBlock;
	public UILabel headerLabel;
	public GameObject fbButton;
	public GameObject cancelButton;
	public GameObject orText;
	public UILabel textBox;
	public UIInput textInput;
	public GameObject textBoxBlock;
	public GameObject submitButton;
	public GameObject fbProfile;

	private Vector3 targetPosition;

	public List<GameObject> playerSprites = new List<GameObject>();

	/// <summary>
	/// The header block moves right by this many local units for each typed character.
	/// </summary>
	float headerBlockOffset = 17.5f;
	float textBoxBlockOffset = 17.5f;

	void Start(){

		if (!instance){
			instance = this;
		}

		textInput.onValidate += OnTextInputValidate;

		fbButton.GetComponent<UI2DSprite>().alpha = 0f;
		orText.GetComponent<UI2DSprite>().alpha = 0f;
		cancelButton.GetComponent<UI2DSprite>().alpha = 0f;
		submitButton.GetComponent<UI2DSprite>().alpha = 0f;
		// The handler is added to the onChange list, and OnTextInputChange clears that list, so it
		// fires at most once.
		textInput.onChange.Add(new EventDelegate(OnTextInputChange));

		// Both coroutines are started by name so that StopCoroutine(string) in OnTextInputChange
		// can stop them; Unity only stops by name the coroutines that were started by name.
		StartCoroutine("ShowLoginItemsCoroutine");
	}

	void  OnDestroy (){
		textInput.onValidate -= OnTextInputValidate;
	}

	/// <summary>
	/// Any character that is neither a letter, a digit nor whitespace is replaced by the null
	/// character, which UIInput treats as rejected. This means punctuation and symbols never reach
	/// the name.
	/// </summary>
	private char OnTextInputValidate(string text, int charIndex, char addedChar) {
		if (!char.IsLetterOrDigit(addedChar) && !char.IsWhiteSpace (addedChar))
			return '\0';

		return addedChar;
	}

	private bool _isFillOutAnimating = false;

	/// <summary>
	/// Only acts while the placeholder is being typed. Before FillOutTextBoxCoroutine sets the
	/// flag, input changes are ignored.
	/// </summary>
	void OnTextInputChange()
	{
		if (_isFillOutAnimating)
		{
			StopCoroutine ("ShowLoginItemsCoroutine");
			StopCoroutine ("FillOutTextBoxCoroutine");

			textBoxBlock.SetActive (false);

			textInput.UpdateLabel ();
			_isFillOutAnimating = false;

			textInput.GetComponent<BoxCollider> ().enabled = true;
			submitButton.GetComponent<BoxCollider> ().enabled = true;
			// Removes every onChange delegate, so later edits no longer interrupt anything.
			textInput.onChange.Clear ();
		}
	}

	IEnumerator ShowLoginItemsCoroutine(){

		int gangIndex = PlayerDataController.instance.gangIndex;
		MoveLeft(playerSprites[gangIndex], 0.2f, 0.3f);
		StartCoroutine ("DelayCoroutine", playerSprites [gangIndex].transform);

		yield return new WaitForEndOfFrame();
		headerBlock.SetActive(true);

		string defaultStr = "Sign-in";
		// The loop runs from 0 to Length inclusive, so the full word is shown. For "Sign-in", 8
		// steps of 0.075s move the block 8 × 17.5 = 140 units.
		for (int i = 0; i <= defaultStr.Length; i++) {
			headerLabel.text = defaultStr.Substring (0, i);
			AudioManager.instance.play_sfx("Audio/SFX/KeystrokeBeep", Vector3.zero, 1f);
			Vector3 hBlockPos = headerBlock.transform.localPosition;
			hBlockPos.x += headerBlockOffset;
			headerBlock.transform.localPosition = hBlockPos;
			yield return new WaitForSeconds(0.075f);
		}

		yield return new WaitForEndOfFrame();
		headerBlock.SetActive(false);
		MoveLeft(textBox.gameObject);
		MoveLeft(submitButton);

		
		// Waits about 0.25s by adding each frame's deltaTime until it reaches the limit.
		for(float t=0; t<0.25f; t+= Time.deltaTime){
			yield return new WaitForEndOfFrame();
		}

		MoveLeft(cancelButton);
		
		// Waiting on the nested coroutine keeps this coroutine alive until the placeholder has
		// finished.
		yield return StartCoroutine ("FillOutTextBoxCoroutine");
	}

	IEnumerator FillOutTextBoxCoroutine(){
		_isFillOutAnimating = true;

		yield return new WaitForSeconds(.5f);

		Vector3 blockPos = textBoxBlock.transform.localPosition;

		textInput.gameObject.SetActive (true);
		// Submit stays unclickable while the placeholder is typed. It is re-enabled at the end or
		// when the player types.
		submitButton.GetComponent<BoxCollider> ().enabled = false;

		textBoxBlock.SetActive (true);

		string defaultStr = "Type Your Name Here";
		// For "Type Your Name Here", 20 steps move the block 350 units over about 1.5s.
		for (int i = 0; i <= defaultStr.Length; i++) {
			textBox.text = defaultStr.Substring (0, i);
			AudioManager.instance.play_sfx("Audio/SFX/KeystrokeBeep", Vector3.zero, 1f);
			Vector3 tBlockPos = textBoxBlock.transform.localPosition;

			tBlockPos.x += textBoxBlockOffset;
			textBoxBlock.transform.localPosition = tBlockPos;
			yield return new WaitForSeconds(0.075f);
		}

		for(float t=0; t<.3f; t+= Time.deltaTime){
			yield return new WaitForEndOfFrame();
		}

		textBoxBlock.SetActive(false);
		submitButton.GetComponent<BoxCollider> ().enabled = true;
		_isFillOutAnimating = false;
	}

	/// <summary>
	/// Shifts the item 0.1 right, then tweens it back to its original spot over 0.1s, so it slides
	/// in leftwards. If it has a UI2DSprite, the sprite also fades up from its current alpha.
	/// </summary>
	void MoveLeft(GameObject item){
		Vector3 positionLeftOfItem = item.transform.position;
		item.transform.position = new Vector3(positionLeftOfItem.x + 0.1f, positionLeftOfItem.y, positionLeftOfItem.z);
		item.SetActive(true);
		if(item.GetComponent<UI2DSprite>() != null){
			StartCoroutine(MakeOpaqueCoroutine(item.GetComponent<UI2DSprite>()));
		}
		iTween.MoveTo(item, positionLeftOfItem, 0.1f);
	}

	void MoveRight(GameObject item){
		item.SetActive(true);
		iTween.MoveTo(item, new Vector3(item.transform.position.x + 0.1f, item.transform.position.y, item.transform.position.z), 0.4f);
	}

	void MoveLeft(GameObject item, float offset, float time){
		Vector3 positionLeftOfItem = item.transform.position;
		item.transform.position = new Vector3(positionLeftOfItem.x + offset, positionLeftOfItem.y, positionLeftOfItem.z);
		item.SetActive(true);
		iTween.MoveTo(item, positionLeftOfItem, time);
	}

	public void HideLoginItems(){
		StartCoroutine ("HideLoginItemsCoroutine");
	}

	IEnumerator HideLoginItemsCoroutine(){
		headerLabel.gameObject.SetActive(false);
		fbButton.SetActive(false);
		orText.SetActive(false);
		textBox.gameObject.SetActive(false);
		textInput.gameObject.SetActive(false);
		cancelButton.SetActive(false);

		// The sprite starts a 0.4s slide right but is deactivated after only 0.1s.
		MoveRight(playerSprites [pdataController.gangIndex]);

		yield return new WaitForSeconds(.1f);
		playerSprites [pdataController.gangIndex].SetActive(false);

		yield return new WaitForSeconds(.1f);
		submitButton.SetActive(false);


		TransitionManager.instance.TransitionTo("mainmenu");
	}

	IEnumerator MakeOpaqueCoroutine(UI2DSprite sprite){
		// Alpha rises by 5 × deltaTime per frame, which takes about 0.18s from 0. It then snaps to
		// 1.
		while (sprite.alpha < 0.9f) {
			sprite.alpha += Time.deltaTime * 5;
			yield return new WaitForEndOfFrame ();
		}
		if (sprite.alpha >= 0.9f) {
			sprite.alpha = 1;
		}
	}

	private Transform gstats;

	public UISlider[] playerStats;
	/// <summary>
	/// Fills the stats sliders and name label under the gang sprite's "Stats" and "Name" children.
	/// The sliders are read one frame later.
	/// </summary>
	IEnumerator DelayCoroutine(Transform t){
		gstats = t.FindChild ("Stats");

		yield return new WaitForEndOfFrame ();

		playerStats =  gstats.GetComponentsInChildren<UISlider> ();
		if (playerStats.Length > 0) {
			CharacterData cdata = pdataController.GetDefaultGangLeader();
			DisplayStats (cdata.GetCurrentLevelStatRatio (CharacterData.StatType.Attack), cdata.GetCurrentLevelStatRatio (CharacterData.StatType.Defence), cdata.GetCurrentLevelStatRatio (CharacterData.StatType.Health), cdata.GetCurrentLevelStatRatio (CharacterData.StatType.Stamina));
		}

		t.FindChild ("Name").GetComponent<UILabel> ().text = NameListingData.instance.GetTeamName(pdataController.gangIndex);

	}

	/// <summary>
	/// Slider order is attack, defense, health, stamina, as indices 0 to 3.
	/// </summary>
	void DisplayStats(float attack, float defense, float health, float stamina){
		playerStats [0].value = attack;
		playerStats [1].value = defense;
		playerStats [2].value = health;
		playerStats [3].value = stamina;
	}
}
