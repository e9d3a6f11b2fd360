/*
 * Handles clicks on the exercise scene's buttons: each button's buttonID picks either leaving the
 * scene or clearing the cooldown of one of eight exercise slots through ExerciseManager.
 */
using UnityEngine;

/// <summary>
/// Exercise button script.
/// This controls the buttons in the Exercise scene.
/// </summary>
public class ExerciseButtonScript : MonoBehaviour {
	/// <summary>
	/// Set on each button; Null and StopExercise are not slot buttons, and One to Eight map to
	/// slots 0 to 7.
	/// </summary>
	public ExerciseButtonScript.Button buttonID;

    private ExerciseManager _exerciseManager;

    protected ExerciseManager exerciseManager { get { return _exerciseManager ?? (_exerciseManager = ExerciseManager.instance); } }

    public enum Button {
        Null, StopExercise, One, Two, Three, Four, Five, Six, Seven, Eight
    }

    /// <summary>
    /// Every click plays the button sound first. StopExercise saves progress before the scene
    /// change and returns before the ad call; any other ID, Null included, ends by showing an ad.
    /// </summary>
    void OnClick() {
        ExerciseSoundManager.instance.PlayButtonSound();
        if (buttonID == ExerciseButtonScript.Button.StopExercise) {
            exerciseManager.SaveProgress();
            AudioManager.instance.play_bgm("Audio/BGM/Gangster3");
            TransitionManager.instance.TransitionTo("stageselect");
            return;
        }

        // Each slot button clears its slot's cooldown; for example, Three calls RemoveCooldown(2),
        // which also saves progress.
        if (buttonID == ExerciseButtonScript.Button.One)
            exerciseManager.RemoveCooldown(0);
        else if (buttonID == ExerciseButtonScript.Button.Two)
            exerciseManager.RemoveCooldown(1);
        else if (buttonID == ExerciseButtonScript.Button.Three)
            exerciseManager.RemoveCooldown(2);
        else if (buttonID == ExerciseButtonScript.Button.Four)
            exerciseManager.RemoveCooldown(3);
        else if (buttonID == ExerciseButtonScript.Button.Five)
            exerciseManager.RemoveCooldown(4);
        else if (buttonID == ExerciseButtonScript.Button.Six)
            exerciseManager.RemoveCooldown(5);
        else if (buttonID == ExerciseButtonScript.Button.Seven)
            exerciseManager.RemoveCooldown(6);
        else if (buttonID == ExerciseButtonScript.Button.Eight)
            exerciseManager.RemoveCooldown(7);
        
        AdManager.Instance.ShowAds();
    }
}
