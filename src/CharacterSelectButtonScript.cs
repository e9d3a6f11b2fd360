/*
 * Handles clicks on the character-select buttons by branching on the clicked GameObject's name. A
 * character_N button stores N as the gang index and has CharacterSelectManager hide the
 * placeholder and the outlines and details panels; it then shows its own outline and details. The
 * Select button plays one random attack clip with its sound and, when the clip ends, moves to the
 * login screen.
 */
using UnityEngine;

public class CharacterSelectButtonScript : MonoBehaviour {
	
	public GameObject characterDetails;
	public Animation anim;
	/// <summary>
	/// Clips the Select button may play; one is picked at random.
	/// </summary>
	public AnimationClip[] clips;

	/// <summary>
	/// Latches after the first Select click, so the clip, the sound and the scene change happen
	/// once.
	/// </summary>
	bool hasSelected = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick(){
		// The ten character_N cases run identical steps. A name outside the listed cases does
		// nothing.
		switch(name){
	
		case "character_0" :			
			// Only the last character of the name is parsed: character_7 gives "7", so gangIndex
			// becomes 7, and indices above 9 cannot be expressed.
			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			// Clearing comes first. Enabling the outline before it would let the manager's loop
			// switch it back off if this button is in its icon list.
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
			
			break;
		case "character_1" :	
		
			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
    			
			break;
		case "character_2" :	
		
			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
    			
			break;
		case "character_3" :	
		
			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
    			
			break;
		case "character_4" :	
		
			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
    			
			break;
		case "character_5" :	
			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
    			
			break;
		
		case "character_6" :	
		
		

			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
			
			
			break;
		case "character_7" :	
		
		

			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
			
			
			break;
		case "character_8" :	
		
		

			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
			
			
			break;
		case "character_9" :	
		
		

			PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length-1));
			
			CharacterSelectManager.instance.ClearDefaultDisplay();
			CharacterSelectManager.instance.ClearUnselectedCharacters();
			
			transform.FindChild("outline").gameObject.SetActive(true);
    		characterDetails.SetActive(true);
			
			
			break;
			
		case "Select": 
		
			if (!hasSelected) {
				hasSelected = true;
					// Random.Range with ints excludes the upper bound, so the index runs from 0 to
					// clips.Length - 1.
					int curr = Random.Range(0, clips.Length);
		// The clip is added to the Animation under its own name only when it is missing, so
		// CrossFade can find it by that name.
		if (anim[clips[curr].name] == null)
			anim.AddClip(clips[curr], clips[curr].name);
		
		anim.CrossFade(clips[curr].name, 0.3f);
		GetComponent<SoundController>().PlayAttackSound(clips[curr].name);
		// The scene change is scheduled for the clip's length, so it happens once the attack has
		// played.
		Invoke("GoToStageSelect", clips[curr].length);
			
				}
			break;
			
			
		}
	}
	
	void GoToStageSelect(){
		
		TransitionManager.instance.TransitionTo("loginscreen");
	}
}
