/*
 * Pairs up to three field members from the battle manager with icon slots after a short delay,
 * then swaps the active character on request. SwitchMember refuses during certain game states or
 * cooldowns, while SwitchMemberPersistent skips those checks. Both end in
 * SwitchCharacterCoroutine, which waits for the old character to leave and copies its state. It
 * then rewires the battle manager, spawn manager, life display and joystick, and waits for the new
 * character to arrive, with isSwitching true throughout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TeamMemberSwitchController : MonoBehaviour {

	public static TeamMemberSwitchController instance;

	[SerializeField]
	private List<TeamMemberIcon> teamMembersIcon = new List<TeamMemberIcon>();

	private List<TeamMemberIcon> teamMembers = new List<TeamMemberIcon>();
	
	private bool _isSwitching;
	public bool isSwitching{get{return _isSwitching;}}

	private TeamMemberIcon activeTeamMemberIcon;

	private ParticleSystem switchParticle;

	protected CPController activePlayer{
		get{return activeTeamMemberIcon.playerController;}
	}

	private CBattleManager _battleManager;
	private CBattleManager battleManager{get{return _battleManager ?? (_battleManager = CBattleManager.GetInstance());}}

	private LifeDisplay _lifeDisplay;
	public LifeDisplay lifeDisplay{get{return _lifeDisplay ?? (_lifeDisplay = LifeDisplay.instance);}}

	void Start(){
		instance = this;
		// Assignment runs one second after Start, and teamMembers stays empty until then.
		Invoke("AssignMembers", 1f);
	}

	void OnDestroy(){
		instance = null;
	}

	private void AssignMembers(){
		// Icons are filled in field-member order, at most three, and each controller is cast to
		// CPController. At least one field member is expected, since the first entry is read after
		// the loop.
		for(int i=0 ; i < Mathf.Min(battleManager.GetFieldMembers().Count, 3) ; i++){
			teamMembers.Add(teamMembersIcon[i]);
			teamMembers[i].playerController = (CPController)battleManager.GetFieldMembers()[i];
			teamMembers[i].gameObject.SetActive(true);
			
			CharacterData cdata = battleManager.GetFieldMembers()[i].cdata;
			teamMembers[i].SetMemberName(cdata.userName);
			
			teamMembers[i].SetIcon(cdata);
			
			
		}
		// The first member starts on the field, and SetMemberAsActivePlayer(true) hides its icon.
		battleManager.activePlayer = teamMembers[0].playerController;
		activeTeamMemberIcon = teamMembers[0];
		lifeDisplay.SetActivePlayer(battleManager.activePlayer, teamMembers[0].GetIcon());

		teamMembers[0].SetMemberAsActivePlayer(true);
	}

	public void SwitchMember(){
		if(isSwitching)
			return;

		int index = teamMembers.IndexOf(activeTeamMemberIcon);

		// Tries the following members in order, wrapping around, until one switch is accepted.
		// With three members and the second active, it tries the third and then the first.
		for(int i = 0; i < teamMembers.Count - 1; i++){
			if(SwitchMember((index = (index + 1) % teamMembers.Count)))
				break;
		}
	}
	public bool SwitchMember(int index){
		// Asking for the member already on the field returns false.
		if(activeTeamMemberIcon != teamMembers[index])
			return SwitchMember(teamMembers[index]);

		return false;
	}
	public bool SwitchMember(CPController player){
		for(int i = 0; i < teamMembers.Count; i++){
			if(teamMembers[i].playerController == player){
				return SwitchMember(teamMembers[i]);
			}
		}
		return false;
	}
	public bool SwitchMember(TeamMemberIcon incomingTeamMemberIcon){
		// Refuses while the active character is grounded, during the entrance or versus intro,
		// while the target is cooling down, during a running switch, or during a special attack
		// pattern.
		if(
			activePlayer.isLegitlyGrounded ||
			SpawnManager.isEntranceTime ||
			VersusIntro.onVSIntro ||
			incomingTeamMemberIcon.onCoolDown ||
			isSwitching ||
			activePlayer.onSpecialAttackPattern
		)
			return false;
		
		return SwitchMemberPersistent(incomingTeamMemberIcon);
	}

	public void SwitchMemberPersistent(){
		if(isSwitching)
			return;

		int index = teamMembers.IndexOf(activeTeamMemberIcon);

		for(int i = 0; i < teamMembers.Count - 1; i++){
			if(SwitchMemberPersistent((index = (index + 1) % teamMembers.Count)))
				break;
		}
	}
	public bool SwitchMemberPersistent(CPController player){
		for(int i = 0; i < teamMembers.Count; i++){
			if(teamMembers[i].playerController == player){
				return SwitchMemberPersistent(teamMembers[i]);
			}
		}
		return false;
	}
	public bool SwitchMemberPersistent(int index){
		if(activeTeamMemberIcon != teamMembers[index])
			return SwitchMemberPersistent(teamMembers[index]);
		return false;
	}
	public bool SwitchMemberPersistent(TeamMemberIcon incomingTeamMemberIcon){
		// Nothing is checked here, not even isSwitching. A running switch is stopped and replaced,
		// and the call always returns true.
		StopCoroutine("SwitchCharacterCoroutine");
		StartCoroutine("SwitchCharacterCoroutine", incomingTeamMemberIcon);
		return true;
	}

	private IEnumerator SwitchCharacterCoroutine(TeamMemberIcon incomingTeamMemberIcon){
		_isSwitching = true;

		// The outgoing character is read from the battle manager, which AssignMembers and this
		// coroutine keep equal to the active icon's controller.
		CPController fromPlayer = battleManager.activePlayer;
		CPController toPlayer = incomingTeamMemberIcon.playerController;
		// Saved before switching out, so the incoming character enters where the outgoing one
		// stood.
		Vector3 fromPlayerOrigPos = fromPlayer.position;
		
		//trigger incoming switch from current player
		fromPlayer.SwitchCharacter(toPlayer);
		
		//wait until incoming switch finishes for data copy from this version to array version
		while(fromPlayer.isSwitchingOut){
			// Re-checks every frame until the outgoing animation ends, because the state copy must
			// come after it.
			yield return fromPlayer.isSwitchingOut;
		}
		
		//copy data from active player to next player
		toPlayer.CopyPlayer(fromPlayer);

		//switch player form to next player
		this.activeTeamMemberIcon.SetMemberAsActivePlayer(false);

		// The outgoing member's cooldown has just restarted, and both sliders now show the ratios
		// after the copy.
		this.activeTeamMemberIcon.SetHealthSlider(fromPlayer.currentHealthRatio, false);
		incomingTeamMemberIcon.SetHealthSlider(toPlayer.currentHealthRatio, false);
		incomingTeamMemberIcon.SetMemberAsActivePlayer(true);
		// The outgoing icon takes the slot of the incoming icon, which is hidden from now on, so
		// the visible icons keep their layout.
		this.activeTeamMemberIcon.transform.localPosition = incomingTeamMemberIcon.transform.localPosition;

		this.activeTeamMemberIcon = incomingTeamMemberIcon;
		
		// Deactivate fromPlayer
		fromPlayer.gameObject.SetActive(false);
		
		//Modify battle manager and other objects to work with new player
		battleManager.activePlayer = toPlayer;
		// The life display and joystick below are handed battleManager.activePlayer, so it must
		// already point at the new character.
		battleManager.ChangeSpawnManagerActivePlayer();
		lifeDisplay.SetActivePlayer(battleManager.activePlayer, incomingTeamMemberIcon.GetIcon());
		
		
		//modify how game controller connects its events to work with new active player
		JoyStickController.instance.SetPlayerController(battleManager.activePlayer);
		
		//activate next player
		toPlayer.DisableNavMesh();
		// The incoming character is placed at the saved position before its object is activated.
		toPlayer.ToSwitchCharacter(fromPlayerOrigPos);

		StaticUtilities.SetGameObjectActive(toPlayer, true);

		// isSwitching clears only after the incoming animation ends, checked at the end of each
		// frame.
		while(toPlayer.isSwitchingIn){
			yield return new WaitForEndOfFrame();
		}

		_isSwitching = false;
	}

	public void DisableMemberIconsCollider(){
		// Only assigned icons are affected, and unused slots keep their colliders.
		for(int i = 0; i < teamMembers.Count; i++)
			teamMembers[i].GetComponent<BoxCollider>().enabled = false;
	}
}
