/*
 * The player bar and the enemy bars are separate panels, with enemy bars paired to enemies by list
 * index. InitializePlayerHP fills the player bar and hides every enemy bar until UpdateEnemies
 * shows the ones in use. Update refreshes the player's health each frame, from the battle
 * manager's active member or, without one, the member last given to SetActivePlayer.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle's life bars: the active member's name, icon and health, and one bar for each enemy
/// on the field.
/// </summary>
public class LifeDisplay : MonoBehaviour
{
	public static LifeDisplay instance;

	public GameObject playerStats;
	public UILabel playerNameLabel;
	public UISlider playerHealthSlider;
	public UI2DSprite playerIcon;

	public List<GameObject> enemyStatsList = new List<GameObject>();
	public List<UISlider> enemyHealthSliders = new List<UISlider>();
	public List<UILabel> enemyNameLabels = new List<UILabel>();

	private CPController _activePlayer;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	public void InitializePlayerHP(string playerName)
	{
		playerStats.SetActive(true);
		playerNameLabel.text = playerName;
		playerHealthSlider.value = 1f;
		for(int a=0;a<enemyStatsList.Count;a++)
			enemyStatsList[a].SetActive(false);
	}

	public void SetActivePlayer(CPController player, Sprite icon)
	{
		_activePlayer = player;
		playerNameLabel.text = player.cdata.userName;
		if(playerIcon != null)
			playerIcon.sprite2D = icon;
		UpdatePlayerHealth(player.currentHealthRatio);
	}

	public void UpdatePlayerHealth(float ratio)
	{
		playerHealthSlider.value = ratio;
	}

	/// <summary>Shows a bar for each enemy on the field, hiding the bars left over.</summary>
	public void UpdateEnemies(List<CAIEnemy> enemies)
	{
		for(int a=0;a<enemyStatsList.Count;a++)
		{
			// With four bars and two enemies, bars 0 and 1 show and bars 2 and 3 hide.
			bool show = a < enemies.Count;
			// Only a change of state is applied.
			if(enemyStatsList[a].activeSelf != show)
				enemyStatsList[a].SetActive(show);
			if(!show)
				continue;
			// The slider and label lists may be shorter than the bar list; indexes past their end
			// are skipped.
			if(a < enemyHealthSliders.Count)
				enemyHealthSliders[a].value = enemies[a].currentHealthRatio;
			if(a < enemyNameLabels.Count && enemies[a].cdata != null)
				enemyNameLabels[a].text = enemies[a].cdata.userName;
		}
	}

	void Update()
	{
		CBattleManager manager = CBattleManager.GetInstance();
		CPController player = manager != null && manager.activePlayer != null ? manager.activePlayer : _activePlayer;
		if(player != null)
			UpdatePlayerHealth(player.currentHealthRatio);
	}
}
