/*
 * Holds one reserve troop's data and its row widgets, and passes recruit or sell requests to
 * NewTroopsManager's shared instance.
 */
using UnityEngine;

public class NewTroop : MonoBehaviour 
{
	public CharacterData cdata;
	public UI2DSprite smallIcon;
	public UILabel name;
	
	public void SetValues(string name, Sprite sprite)
	{
		this.name.text = name;
		smallIcon.sprite2D = sprite;
	}
	
	public void Recruit()
	{
		NewTroopsManager.instance.Recruit(this);
	}
	
	public void Sell()
	{
		NewTroopsManager.instance.SellTroop(this);
	}
}
