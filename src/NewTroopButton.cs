/*
 * Plays a click sound, then sends a recruit or sell request to its linked troop, depending on
 * buttonID.
 */
using UnityEngine;

public class NewTroopButton : MonoBehaviour 
{
	public enum Buttons { RECRUIT, SELL }
	public Buttons buttonID;
	
	public NewTroop troop;
	
	void OnClick()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1.0f);
		
		if (buttonID == Buttons.RECRUIT)
		{
			troop.Recruit();
		}
		if (buttonID == Buttons.SELL)
		{
			troop.Sell();
		}
	}
}
