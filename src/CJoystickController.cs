/*
 * Turns the steering touch's drag, or without it the Horizontal and Vertical axes, into a
 * direction and a 0–1 speed ratio each frame for the sibling CPController, showing the on-screen
 * stick when a move starts and fading it when input drops to zero. Update then runs the tutorial
 * step, which turns movement, blocking, attack and combo counts into progress reports for
 * TutorialManager.
 */
using UnityEngine;

/// <summary>
/// A member's movement control: the steering touch (or the Horizontal and Vertical axes) moves
/// the member through CPController.Move. During the tutorial it fills the move, attack, block and
/// combo counters from what the member does.
/// </summary>
public class CJoystickController : MonoBehaviour
{
	/// <summary>Pixels of stick travel for a full-speed walk.</summary>
	public float joystickRadius = 100f;
	public const float TUTORIAL_MOVE_TIME = 3f;
	public const float TUTORIAL_BLOCK_TIME = 2f;
	public const int TUTORIAL_ATTACK_COUNT = 9;
	public const int TUTORIAL_COMBO_COUNT = 9;

	private CPController _playerController;
	public CPController playerController{get{return _playerController ?? (_playerController = GetComponent<CPController>());}}

	private bool _isMoving;
	private float _tutorialMoveTime;
	private float _tutorialBlockTime;
	private int _tutorialAttackStart = -1;
	private int _tutorialComboStart = -1;

	void OnDisable()
	{
		if(_isMoving && playerController != null)
			playerController.StopMove();
		_isMoving = false;
	}

	void Update()
	{
		Vector2 delta;
		TouchTracker navi;
		if(TouchManager.instance != null && TouchManager.instance.touchBindingDictionary.TryGetValue(BIND_TOUCH.NAVI, out navi) && navi.touchBinding == BIND_TOUCH.NAVI)
			delta = (navi.touch.position - navi.firstTouch.position) / joystickRadius;
		else
			delta = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

		// Drag length over joystickRadius: a 50-pixel drag with radius 100 gives 0.5, a 250-pixel
		// drag clamps to 1, and a diagonal axis input of (1,1) clamps from about 1.41 to 1.
		float ratio = Mathf.Clamp01(delta.magnitude);
		if(ratio > 0f)
		{
			// The stick is shown only on the frame a move begins, while _isMoving is still false;
			// if Move returns false, the next frame counts as a new start.
			if(!_isMoving && JoyStickController.instance != null && JoyStickController.instance.gameObject.activeInHierarchy)
				JoyStickController.instance.ShowJoyStick();
			_isMoving = playerController.Move(delta.normalized, ratio);
		}
		else if(_isMoving)
		{
			_isMoving = false;
			playerController.StopMove();
			if(JoyStickController.instance != null)
				JoyStickController.instance.FadeJoyStick(0f);
		}

		UpdateTutorial();
	}

	private void UpdateTutorial()
	{
		TutorialManager tutorial = TutorialManager.instance;
		if(tutorial == null || !PlayerDataController.instance.isTutorial)
			return;

		if(tutorial.isControlTutorialOngoing)
		{
			// Attacks are counted from the controller's animation count at the first tutorial
			// frame, so earlier attacks don't count.
			if(_tutorialAttackStart < 0)
				_tutorialAttackStart = playerController.attackAnimationCount;
			// Each frame spent moving adds deltaTime, so 1.5 s of movement reports 50 of
			// TUTORIAL_MOVE_TIME's 100; blocking works the same over TUTORIAL_BLOCK_TIME.
			if(_isMoving)
				tutorial.UpdateMoveCount((_tutorialMoveTime += Time.deltaTime) / TUTORIAL_MOVE_TIME * 100f);
			if(playerController.onBlock)
				tutorial.UpdateBlockCount((_tutorialBlockTime += Time.deltaTime) / TUTORIAL_BLOCK_TIME * 100f);
			int attacks = playerController.attackAnimationCount - _tutorialAttackStart;
			// The manager is told only when the count rises, not every frame.
			if(attacks > _lastAttackCount)
				tutorial.UpdateAttackCount(attacks);
			_lastAttackCount = attacks;
			if(_tutorialMoveTime >= TUTORIAL_MOVE_TIME && _tutorialBlockTime >= TUTORIAL_BLOCK_TIME && attacks >= TUTORIAL_ATTACK_COUNT)
				tutorial.FinishControlsTutorial();
		}
		else if(tutorial.isComboTutorialOngoing)
		{
			if(_tutorialComboStart < 0)
				_tutorialComboStart = playerController.comboAttackCount;
			int combos = playerController.comboAttackCount - _tutorialComboStart;
			if(combos > _lastComboCount)
				tutorial.UpdateComboCount(combos);
			_lastComboCount = combos;
			if(combos >= TUTORIAL_COMBO_COUNT)
				tutorial.FinishComboTutorial();
		}
	}
	private int _lastAttackCount;
	private int _lastComboCount;
}
