/*
 * Runs a countdown shown as minutes, seconds and hundredths. At zero it stops the battle manager's
 * clock, starts the lose sequence and disables itself.
 */
using UnityEngine;
using System;
public class TimerScript : MonoBehaviour
{
	public static TimerScript instance;

	public UILabel timerLabel;
	[NonSerialized]
	public float time = 60 * 1;

	void Start ()
	{
		if (instance == null)
		{
			instance = this;
		}

	}

	void Update ()
	{
		if (Time.timeScale == 0)
		{
			return;
		}
		// Counts down in real time; any nonzero time scale counts at full speed.
		time-=Time.unscaledDeltaTime;
		TimeSpan timeSpan = TimeSpan.FromSeconds (time);
		// Milliseconds/10 gives hundredths, so 45.678 seconds shows "00 : 45 : 67".
		string timeText = string.Format ("{0:D2} : {1:D2} : {2:D2}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds/10);

		timerLabel.text = timeText;
		if (time <= 0)
		{
			timerLabel.text = "00 : 00 : 00";
			CBattleManager.GetInstance().activeTime = false;
			CBattleManager.GetInstance().time = 0;
			EndScreenManager.instance.StartLoseCoroutine();
			enabled = false;
		}
	}
}
