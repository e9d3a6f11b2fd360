using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Brings the stage's enemies on in waves of at most maxActiveEnemies, the leader last behind the
/// boss warning, and tells when the stage is finished: every enemy dead, or the whole team down.
/// Lives on the CBattleManager's object.
/// </summary>
public class SpawnManager : MonoBehaviour
{
	/// <summary>True while the entrance or a boss warning plays; the controls wait meanwhile.</summary>
	public static bool isSomethingHappening;
	public static bool isEntranceTime;

	public BossWarning bossWarning;
	public StageEntrance stageEntrance;
	public CinematicBackground cinematicBackground;

	public Transform target;
	public int maxActiveEnemies = 2;
	public float entranceDuration = 1.5f;
	public float bossWarningDuration = 2f;

	private List<CAIEnemy> _waitingEnemies = new List<CAIEnemy>();
	private List<CAIEnemy> _activeEnemies = new List<CAIEnemy>();
	public List<CAIEnemy> activeEnemies{get{return _activeEnemies;}}
	private int _enemyCount;
	private int _deadCount;
	private bool _isRunning;
	private bool _didStartTutorial;

	private SpawnPoint[] _spawnPoints;
	protected SpawnPoint[] spawnPoints{get{return _spawnPoints ?? (_spawnPoints = FindObjectsOfType<SpawnPoint>());}}

	private CBattleManager _cbattleManager;
	protected CBattleManager cbattleManager{get{return _cbattleManager ?? (_cbattleManager = GetComponent<CBattleManager>());}}

	public bool isStageFinished
	{
		get
		{
			if(_enemyCount > 0 && _deadCount >= _enemyCount)
				return true;
			List<CBaseCharacterController> members = cbattleManager.GetFieldMembers();
			for(int a=0;a<members.Count;a++)
				if(members[a].isAlive)
					return false;
			return members.Count > 0;
		}
	}

	void OnDestroy()
	{
		isSomethingHappening = isEntranceTime = false;
	}

	/// <summary>Takes the stage's enemies: they wait, inactive, for their wave.</summary>
	public void Initialize(List<CAIEnemy> enemies)
	{
		_waitingEnemies = new List<CAIEnemy>(enemies);
		// The leader comes last.
		_waitingEnemies.Sort((a, b) => a.isLeader.CompareTo(b.isLeader));
		_activeEnemies.Clear();
		_enemyCount = enemies.Count;
		_deadCount = 0;
		for(int a=0;a<enemies.Count;a++)
		{
			cbattleManager.AddToEnemy(enemies[a]);
			enemies[a].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Starts the waves. On a tutorial save the first run teaches the game instead, and the
	/// tutorial's last popup runs this again.
	/// </summary>
	public void Run()
	{
		if(PlayerDataController.instance.isTutorial && !_didStartTutorial && TutorialManager.instance != null)
		{
			_didStartTutorial = true;
			TutorialManager.instance.SetSpawnManagerFromGameScene(this);
			TutorialManager.instance.ExplainHPBar();
			return;
		}
		if(_isRunning)
			return;
		_isRunning = true;
		StartCoroutine(RunCoroutine());
	}

	private IEnumerator RunCoroutine()
	{
		isSomethingHappening = isEntranceTime = true;
		if(stageEntrance != null)
		{
			stageEntrance.gameObject.SetActive(true);
			stageEntrance.StartTransitionIn();
		}
		for(float t = 0f; t < entranceDuration; t += Time.deltaTime)
			yield return null;
		isSomethingHappening = isEntranceTime = false;
		// The HUD the versus intro hid comes back with the fight.
		if(LifeDisplay.instance != null)
			LifeDisplay.instance.gameObject.SetActive(true);
		if(PauseManager.instance != null && PauseManager.instance.pauseButton != null)
			PauseManager.instance.pauseButton.SetActive(true);
		if(JoyStickController.instance != null)
			JoyStickController.instance.EnableAll(true);
		if(cbattleManager.activePlayer != null)
			cbattleManager.activePlayer.SetControllersEnabled(true);

		while(_waitingEnemies.Count > 0)
		{
			if(_activeEnemies.Count < maxActiveEnemies && (!_waitingEnemies[0].isLeader || _activeEnemies.Count == 0))
			{
				CAIEnemy enemy = _waitingEnemies[0];
				_waitingEnemies.RemoveAt(0);
				if(enemy.isLeader && bossWarning != null)
				{
					isSomethingHappening = true;
					bossWarning.gameObject.SetActive(true);
					bossWarning.StartAnimation(enemy.cdata != null ? enemy.cdata.userName : enemy.name);
					for(float t = 0f; t < bossWarningDuration; t += Time.deltaTime)
						yield return null;
					isSomethingHappening = false;
				}
				SpawnEnemy(enemy);
			}
			yield return null;
		}
	}

	private void SpawnEnemy(CAIEnemy enemy)
	{
		Vector3 point = target != null ? target.position + target.forward * 5f : transform.position;
		if(spawnPoints.Length > 0)
		{
			SpawnPoint spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
			point = spawnPoint.GetRandomPoints(1)[0];
		}
		_activeEnemies.Add(enemy);
		enemy.Spawn(point, target);
	}

	void Update()
	{
		CPController player = cbattleManager.activePlayer;
		if(player != null && player.gameObject.activeInHierarchy)
			player.UpdateEnemyIndicators(_activeEnemies);
		if(LifeDisplay.instance != null)
			LifeDisplay.instance.UpdateEnemies(_activeEnemies);
	}

	public void EnemyDead(CAIEnemy enemy)
	{
		if(_activeEnemies.Remove(enemy))
			_deadCount++;
	}

	/// <summary>The enemies turn on the member switched in.</summary>
	public void ChangeActivePlayer(CPController player)
	{
		target = player.transform;
		for(int a=0;a<_activeEnemies.Count;a++)
		{
			_activeEnemies[a].targetCharacter = target;
			player.AddPursuers(_activeEnemies[a]);
		}
	}

	public void SetActiveEnemiesSpecialAttackElementsLayer(int layer)
	{
		for(int a=0;a<_activeEnemies.Count;a++)
			_activeEnemies[a].SetSpecialAttackElementsLayer(layer);
	}
}
