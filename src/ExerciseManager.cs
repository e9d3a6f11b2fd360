/*
 * Runs the exercise scene, where eight slots each hold an exercise with a rep target, earn cash
 * when the target is reached and then go on a one-hour cooldown. Awake loads cash, progress,
 * cooldowns and current exercises from PlayerDataController and builds a pool of cash pickups.
 * Callers feed reps through CheckExerciseConditions, which calls AddExercisePoint, or set them
 * through UpdateDistance. Reaching the target runs CompleteExercise, which pays out, flashes the
 * labels, starts the cooldown and swaps in the next exercise. FixedUpdate redraws the cash label
 * and timers, and SaveProgress writes the state back.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Exercise manager.
/// The script that is over the exercise scene.
/// </summary>
public class ExerciseManager : MonoBehaviour {
    /// <summary>
    /// Number of pooled copies made for each cash prefab; once every copy of a type is active,
    /// DropCash drops nothing.
    /// </summary>
    private const int MAX_CASH_COUNT = 50;
    private const string CASH_POOL_NAME = "Cash Pool";
    private const string CASH_PATH = "Prefabs/ExerciseItems";

    public static ExerciseManager instance;
    public List<UILabel> exerciseLabels = new List<UILabel>();
    public List<UILabel> repLabels = new List<UILabel>();
    public UILabel nameLabel;
    public UILabel cashLabel;
    private ExerciseListingData _exerciseListingData;
    private ExerciseDummyController _exerciseDummy;
    /// <summary>
    /// The exercise held in each slot, in slot order.
    /// </summary>
    private List<ExerciseData> exerciseList = new List<ExerciseData>();
    /// <summary>
    /// Completion counts, indexed by an exercise's pool index rather than by its slot.
    /// </summary>
    private List<int> exerciseProgressList = new List<int>();
    private PlayerDataController _pdataController;
    /// <summary>
    /// Reps done per slot; set to -99999999 while a slot's completion runs, so the point and label
    /// paths skip that slot.
    /// </summary>
    private List<int> exercisePoints = new List<int>();
    /// <summary>
    /// The time each slot's cooldown ends; a time at or before now means the slot is ready.
    /// </summary>
    private List<DateTime> exerciseCooldownList = new List<DateTime>();
    public List<GameObject> cooldownButtons = new List<GameObject>();
    private int currentCash;
    private DateTime loadTime;
    private DateTime nextLoginDate;
    private Color32 cooldownColor = new Color32(16, 178, 247, 255);
    private GameObject pool;
    private List<CashType> cashTypes = new List<CashType>(); 
    /// <summary>
    /// Per slot, false while CompleteExercise runs; this blocks a second completion and makes
    /// UpdateTimers treat the slot as ready.
    /// </summary>
    private List<bool> updateTimerFlags = new List<bool>();

    #region Properties
    protected ExerciseListingData exerciseListingData { get { return _exerciseListingData ?? (_exerciseListingData = ExerciseListingData.instance); } }
    protected ExerciseDummyController exerciseDummy { get { return _exerciseDummy ?? (_exerciseDummy = ExerciseDummyController.instance); } }
    protected PlayerDataController pdataController { get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }
    #endregion

    public enum ExerciseIndex {
        HIT, KNOCKBACK, CRITICAL_HIT, BLOCK, EVADE, JUMP, CROUCH, THROW
    }

    private class CashType {
        public string name;
        public GameObject cashItem;
        public List<GameObject> pList;
    }

    /// <summary>
    /// Reads the cash and the main member's name, restores the missions, then loads each prefab
    /// under CASH_PATH as one cash type and fills the pool. InitializeMissions must run before
    /// FixedUpdate, because UpdateTimers reads the lists it fills.
    /// </summary>
    void Awake() {
        if (instance == null)
            instance = this;
        currentCash = PlayerDataController.instance.cash;
        nameLabel.text = PlayerDataController.instance.GetMainMember.userName;
        InitializeMissions();

        foreach (GameObject g in Resources.LoadAll(CASH_PATH)) {
            CashType ct = new CashType();
            ct.name = g.name;
            ct.cashItem = g;
            cashTypes.Add(ct);
        }
        Debug.Log("CashCount: " + cashTypes.Count);
        InitCashPool();
    }

    public void InitCashPool() {
        // Returns early when an object named Cash Pool already exists, so the pools are built only
        // once.
        if (GameObject.Find(CASH_POOL_NAME) != null) { return; }
        pool = Instantiate(new GameObject());
        pool.name = CASH_POOL_NAME;
        foreach (CashType ct in cashTypes) {
            List<GameObject> copies = new List<GameObject>();
            // Each copy is inactive and parented to the pool until DropCash activates it.
            for (int i = 0; i < MAX_CASH_COUNT; i++) {
                GameObject copy = Instantiate(ct.cashItem);
                copy.transform.parent = pool.transform;
                copy.name = ct.name;
                copy.SetActive(false);
                copies.Add(copy);
            }
            ct.pList = copies;
        }
    }

    /// <summary>
    /// Activates a free copy of the named cash, places it 0.2 units back along z from the given
    /// point and pushes it with an impulse of (1, 5, 5). It does nothing when there are no cash
    /// types or no free copy, and the prefab needs a Rigidbody.
    /// </summary>
    public void DropCash(string name, Vector3 position) {
        if (cashTypes.Count <= 0) { return; }
        GameObject g = LookForCash(name);
        if (g == null) { return; }
        g.gameObject.SetActive(true);
        g.transform.position = position - Vector3.forward * 0.2f;
        g.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(1f,1f), 5, 5), ForceMode.Impulse);
    }

    /// <summary>
    /// Matches the first cash type whose name contains the given text and returns that type's first
    /// inactive copy. The search stops after that type, so a fully used type gives null even if
    /// another type also matches.
    /// </summary>
    private GameObject LookForCash(string name) {
        foreach (CashType ct in cashTypes) {
            if (!ct.name.Contains(name)) { continue; }
            foreach (GameObject g in ct.pList) {
                if (g.activeSelf) { continue; }
                return g;
            }
            break;
        }
        return null;
    }

    /// <summary>
    /// Both refreshes run on every physics step.
    /// </summary>
    void FixedUpdate() {
        UpdateCash();
        UpdateTimers();
    }

    public void UpdateCash() {
        // Positive cash gets group separators, so 1234567 becomes 1,234,567; zero and below use
        // plain ToString, because the # pattern would print zero as an empty string.
        cashLabel.text = currentCash <= 0 ? currentCash.ToString() : currentCash.ToString("###,###,###");
    }

    /// <summary>
    /// Refreshes the countdown of each of the eight slots, and clears a slot whose cooldown is over.
    /// </summary>
    public void UpdateTimers() {
        // Each span is the time left. Only Minutes and Seconds are shown, so 125 s left reads
        // 02:05 and any hour part is not printed.
        TimeSpan exercise0 = exerciseCooldownList[0] - DateTime.Now;
        TimeSpan exercise1 = exerciseCooldownList[1] - DateTime.Now;
        TimeSpan exercise2 = exerciseCooldownList[2] - DateTime.Now;
        TimeSpan exercise3 = exerciseCooldownList[3] - DateTime.Now;
        TimeSpan exercise4 = exerciseCooldownList[4] - DateTime.Now;
        TimeSpan exercise5 = exerciseCooldownList[5] - DateTime.Now;
        TimeSpan exercise6 = exerciseCooldownList[6] - DateTime.Now;
        TimeSpan exercise7 = exerciseCooldownList[7] - DateTime.Now;

        if (exercise0.TotalSeconds > 0 && updateTimerFlags[0]) {
            exerciseLabels[0].color = cooldownColor;
            repLabels[0].color = cooldownColor;
            exerciseLabels[0].text = "Cooldown:";
            repLabels[0].text = String.Format("{0:D2}:{1:D2}", exercise0.Minutes, exercise0.Seconds);
        } else {
            exerciseLabels[0].color = Color.white;
            repLabels[0].color = Color.white;
            RemoveCooldown(0);
        }
        if (exercise1.TotalSeconds > 0 && updateTimerFlags[1]) {
            exerciseLabels[1].color = cooldownColor;
            repLabels[1].color = cooldownColor;
            exerciseLabels[1].text = "Cooldown:";
            repLabels[1].text = String.Format("{0:D2}:{1:D2}", exercise1.Minutes, exercise1.Seconds);
        } else {
            exerciseLabels[1].color = Color.white;
            repLabels[1].color = Color.white;
            RemoveCooldown(1);
        }
        if (exercise2.TotalSeconds > 0 && updateTimerFlags[2]) {
            exerciseLabels[2].color = cooldownColor;
            repLabels[2].color = cooldownColor;
            exerciseLabels[2].text = "Cooldown:";
            repLabels[2].text = String.Format("{0:D2}:{1:D2}", exercise2.Minutes, exercise2.Seconds);
        } else {
            exerciseLabels[2].color = Color.white;
            repLabels[2].color = Color.white;
            RemoveCooldown(2);
        }
        if (exercise3.TotalSeconds > 0 && updateTimerFlags[3]) {
            exerciseLabels[3].color = cooldownColor;
            repLabels[3].color = cooldownColor;
            exerciseLabels[3].text = "Cooldown:";
            repLabels[3].text = String.Format("{0:D2}:{1:D2}", exercise3.Minutes, exercise3.Seconds);
        } else {
            exerciseLabels[3].color = Color.white;
            repLabels[3].color = Color.white;
            RemoveCooldown(3);
        }
        if (exercise4.TotalSeconds > 0 && updateTimerFlags[4]) {
            exerciseLabels[4].color = cooldownColor;
            repLabels[4].color = cooldownColor;
            exerciseLabels[4].text = "Cooldown:";
            repLabels[4].text = String.Format("{0:D2}:{1:D2}", exercise4.Minutes, exercise4.Seconds);
        } else {
            exerciseLabels[4].color = Color.white;
            repLabels[4].color = Color.white;
            RemoveCooldown(4);
        }
        if (exercise5.TotalSeconds > 0 && updateTimerFlags[5]) {
            exerciseLabels[5].color = cooldownColor;
            repLabels[5].color = cooldownColor;
            exerciseLabels[5].text = "Cooldown:";
            repLabels[5].text = String.Format("{0:D2}:{1:D2}", exercise5.Minutes, exercise5.Seconds);
        } else {
            exerciseLabels[5].color = Color.white;
            repLabels[5].color = Color.white;
            RemoveCooldown(5);
        }
        if (exercise6.TotalSeconds > 0 && updateTimerFlags[6]) {
            exerciseLabels[6].color = cooldownColor;
            repLabels[6].color = cooldownColor;
            exerciseLabels[6].text = "Cooldown:";
            repLabels[6].text = String.Format("{0:D2}:{1:D2}", exercise6.Minutes, exercise6.Seconds);
        } else {
            exerciseLabels[6].color = Color.white;
            repLabels[6].color = Color.white;
            RemoveCooldown(6);
        }
        if (exercise7.TotalSeconds > 0 && updateTimerFlags[7]) {
            exerciseLabels[7].color = cooldownColor;
            repLabels[7].color = cooldownColor;
            exerciseLabels[7].text = "Cooldown:";
            repLabels[7].text = String.Format("{0:D2}:{1:D2}", exercise7.Minutes, exercise7.Seconds);
        } else {
            exerciseLabels[7].color = Color.white;
            repLabels[7].color = Color.white;
            RemoveCooldown(7);
        }
    }

    #region Exercise Functions
    /// <summary>
    /// Changes only the local total, which reaches PlayerDataController when SaveProgress runs.
    /// </summary>
    public void IncreaseCash(int points) {
        currentCash += points;
    }

    /// <summary>
    /// Writes the cash, the progress list itself, each slot's exercise pool index and each cooldown
    /// as DateTime.ToString() text, which InitializeMissions reads back with Convert.ToDateTime.
    /// </summary>
    public void SaveProgress() {
        pdataController.cash = currentCash;
        pdataController.exerciseProgress = exerciseProgressList;
        List<int> tempIndexList = new List<int>();
        for(int i = 0; i < exerciseList.Count; i++) {
            tempIndexList.Add(exerciseList[i].index);
        }
        pdataController.currentExercises = tempIndexList;
        List<string> tempList = new List<string>();
        for (int i = 0; i < exerciseCooldownList.Count; i++) {
            tempList.Add(exerciseCooldownList[i].ToString());
        }
        pdataController.exerciseCooldowns = tempList;
    }

    public void InitializeMissions() {
        // With no saved progress, the list gets one zero per pool exercise; otherwise the saved
        // list is used directly.
        if (pdataController.exerciseProgress.Count == 0) {
            for (int i = 0; i < exerciseListingData.exercisePool.Count; i++) {
                exerciseProgressList.Add(0);
            }
        } else
            exerciseProgressList = pdataController.exerciseProgress;
        
        // Without saved cooldowns every slot starts ready; a saved end time still in the future
        // shows that slot's cooldown button again.
        if (pdataController.exerciseCooldowns.Count == 0) {
            for (int i = 0; i < exerciseListingData.exercisePool.Count; i++) {
                exerciseCooldownList.Add(DateTime.Now);
            }
        } else {
            for (int i = 0; i < pdataController.exerciseCooldowns.Count; i++) {
                exerciseCooldownList.Add(Convert.ToDateTime(pdataController.exerciseCooldowns[i]));
                if ((exerciseCooldownList[i] - DateTime.Now).TotalSeconds > 0) {
                    cooldownButtons[i].SetActive(true);
                }
            }
        }
                
                

        // With no saved exercises, slot i gets GetExercise(i); otherwise each saved pool index is
        // loaded again.
        if (pdataController.currentExercises.Count == 0) {
            for (int i = 0; i < exerciseLabels.Count; i++) {
                exerciseList.Add(exerciseListingData.GetExercise(i));
            }
        } else {
            for (int i = 0; i < pdataController.currentExercises.Count; i++) {
                exerciseList.Add(exerciseListingData.GetExercise(pdataController.currentExercises[i]));
            }
        }
            

        // Each label starts with zero points, an active timer flag and a fully transparent white
        // outline. The target is baseReps + progress * baseReps / 2, worked left to right in
        // integers: baseReps 10 and progress 3 give 10 + 30 / 2 = 25, and baseReps 5 with progress
        // 1 gives 5 + 5 / 2 = 7.
        for (int i = 0; i < exerciseLabels.Count; i++) {
            exercisePoints.Add(0);
            updateTimerFlags.Add(true);
            exerciseLabels[i].effectStyle = UILabel.Effect.Outline;
            exerciseLabels[i].effectColor = new Color32(255, 255, 255, 0);
            exerciseLabels[i].text = exerciseList[i].substr1;
            repLabels[i].effectStyle = UILabel.Effect.Outline;
            repLabels[i].effectColor = new Color32(255, 255, 255, 0);
            repLabels[i].text = exercisePoints[i] + "/" + (exerciseList[i].baseReps + exerciseProgressList[exerciseList[i].index] * exerciseList[i].baseReps/2);
        }
    }

    /// <summary>
    /// Ignores a slot in completion (negative points) or one already at target. Otherwise it adds
    /// one rep, clamped to the target, redraws the labels and starts CompleteExercise when the
    /// target is hit and no completion is running.
    /// </summary>
    public void AddExercisePoint(int index) {
        if (exercisePoints[index] < 0 || exercisePoints[index] >= exerciseList[index].baseReps + (exerciseProgressList[exerciseList[index].index] * exerciseList[index].baseReps/2))
            return;
        
        if (exercisePoints[index] < (exerciseList[index].baseReps + (exerciseProgressList[exerciseList[index].index]) * exerciseList[index].baseReps/2))
            exercisePoints[index] = Mathf.Clamp(exercisePoints[index] + 1, 0, exerciseList[index].baseReps + (exerciseProgressList[exerciseList[index].index]) * exerciseList[index].baseReps/2);
        
        UpdateExerciseDetails();
        if (exercisePoints[index] == exerciseList[index].baseReps + (exerciseProgressList[exerciseList[index].index]) * exerciseList[index].baseReps/2 && updateTimerFlags[index]) {
            StartCoroutine(CompleteExercise(index));
        }
    }

    /// <summary>
    /// Pays 1000 plus 100 per earlier completion, so progress 2 pays 1200, then flashes both
    /// labels' outlines. t grows by fixedDeltaTime once per rendered frame, so with a 0.02 s step
    /// alpha rises by 25 for about 13 frames, clamped at 255, and then falls by 50 until it reaches
    /// 0. Only after that are the flag restored, the cooldown set and the slot refilled.
    /// </summary>
    private IEnumerator CompleteExercise(int index) {
        updateTimerFlags[index] = false;
        IncreaseCash(1000 + exerciseProgressList[exerciseList[index].index] * 100);
        exercisePoints[index] = -99999999;
        exerciseLabels[index].text = "Complete!";
        repLabels[index].text = "+ $" + (1000 + exerciseProgressList[exerciseList[index].index] * 100);
        ExerciseSoundManager.instance.PlayExerciseCompleteSFX();
        int alpha = 0;
        float t = 0;
        while (t < 0.25f) {
            t += Time.fixedDeltaTime;
            alpha += 25;
            alpha = Mathf.Clamp(alpha, 0, 255);
            exerciseLabels[index].effectColor = new Color32(255, 255, 255, (byte)alpha);
            repLabels[index].effectColor = new Color32(255, 255, 255, (byte)alpha);
            yield return new WaitForEndOfFrame();
        }
        while (t < 0.5f) {
            t += Time.fixedDeltaTime;
            alpha -= 50;
            alpha = Mathf.Clamp(alpha, 0, 255);
            exerciseLabels[index].effectColor = new Color32(255, 255, 255, (byte)alpha);
            repLabels[index].effectColor = new Color32(255, 255, 255, (byte)alpha);
            yield return new WaitForEndOfFrame();
        }
        exerciseLabels[index].effectColor = new Color32(255, 255, 255, 0);
        repLabels[index].effectColor = new Color32(255, 255, 255, 0);
        updateTimerFlags[index] = true;
        SetExerciseCooldown(index);
        GetNextExercise(index);
    }

    /// <summary>
    /// Counts the finished exercise in its pool entry, so its next target is larger, and refills
    /// the slot by calling GetExercise with the slot number; the points go back to zero and the
    /// state is saved.
    /// </summary>
    private void GetNextExercise(int index) {
        exerciseProgressList[exerciseList[index].index]++;
        exerciseList.RemoveAt(index);
        exercisePoints[index] = 0;
        exerciseList.Insert(index, exerciseListingData.GetExercise(index));
        SaveProgress();
    }

    /// <summary>
    /// The cooldown ends one hour from now, and the slot's button becomes visible.
    /// </summary>
    private void SetExerciseCooldown(int index) {
        exerciseCooldownList[index] = DateTime.Now.AddHours(1);
        cooldownButtons[index].SetActive(true);
    }

    /// <summary>
    /// Redraws the name and rep text only for ready slots not in completion; other slots keep their
    /// cooldown or Complete! text.
    /// </summary>
    public void UpdateExerciseDetails() {
        for (int i = 0; i < exerciseLabels.Count; i++) {
            if ((exerciseCooldownList[i] - DateTime.Now).TotalSeconds <= 0 && exercisePoints[i] >= 0) {
                exerciseLabels[i].text = exerciseList[i].substr1;
                repLabels[i].text = exercisePoints[i] + "/" + (exerciseList[i].baseReps + exerciseProgressList[exerciseList[i].index] * exerciseList[i].baseReps/2);
            }
        }
    }

    /// <summary>
    /// Adds a point to each ready slot holding the given pool index, so the same exercise in two
    /// slots counts in both.
    /// </summary>
    public void CheckExerciseConditions(int questIndex) {
        for (int i = 0; i < exerciseList.Count; i++) {
            if (exerciseList[i].index == questIndex) {
                if ((exerciseCooldownList[i] - DateTime.Now).TotalSeconds <= 0) {
                    AddExercisePoint(i);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns true when any slot holds the given exercise.
    /// </summary>
    public bool TrackDistanceMoved(int questIndex){
        for(int i = 0; i < exerciseList.Count; i++){
            if (exerciseList[i].index == questIndex) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Sets points instead of adding them: the distance is cut to an int and clamped to the target,
    /// so 7.9 gives 7. On hitting the target it completes the slot and resets the dummy's travelled
    /// distance.
    /// </summary>
    public void UpdateDistance(int questIndex, float distance){
        for (int i = 0; i < exerciseList.Count; i++) {
            if (exerciseList[i].index == questIndex) {
                if ((exerciseCooldownList[i] - DateTime.Now).TotalSeconds <= 0 && exercisePoints[i] >= 0 && exercisePoints[i] < exerciseList[i].baseReps + exerciseProgressList[exerciseList[i].index] * exerciseList[i].baseReps/2) {
                    exercisePoints[i] = Mathf.Clamp((int)distance, 0, exerciseList[i].baseReps + exerciseProgressList[exerciseList[i].index] * exerciseList[i].baseReps/2);
                    UpdateExerciseDetails();
                    if (exercisePoints[i] == exerciseList[i].baseReps + exerciseProgressList[exerciseList[i].index] * exerciseList[i].baseReps/2) {
                        StartCoroutine(CompleteExercise(i));
                        exerciseDummy.ResetDistanceTravelled();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the current time in loadTime.
    /// </summary>
    private void InitTimer() {
        loadTime = DateTime.Now;
    }
    
    /// <summary>
    /// Makes the slot ready at once by setting its end time to now, then hides its button, redraws
    /// the labels and saves.
    /// </summary>
    public void RemoveCooldown(int index) {
        exerciseCooldownList[index] = DateTime.Now; 
        cooldownButtons[index].SetActive(false);
        UpdateExerciseDetails();
        SaveProgress();
    }

    #endregion
}
