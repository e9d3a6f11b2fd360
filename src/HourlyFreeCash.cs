using System;
using UnityEngine;

/// <summary>
/// Grants cash once per hour of real time, counting time while the app was closed via a saved quit
/// timestamp plus saved elapsed seconds.
/// </summary>
public class HourlyFreeCash : MonoBehaviour
{
    private const int BASE_FREE_CASH = 100;

    public static HourlyFreeCash instance;
    [SerializeField] private UILabel timeLabel;

    bool canCollectCash;

    int regenTimeInSecs = 3600;

    bool isFirstTimeClicking = true;

    DateTime loadTime;
    DateTime quitTime;

    float elapsedTime;

    PlayerDataController _playerDataController;

    protected PlayerDataController playerDataController
    {
        get { return _playerDataController ?? (_playerDataController = PlayerDataController.instance); }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        InitTimer();
    }

    void OnDestroy()
    {
        instance = null;

        SaveQuitTime();
        SaveElapsedTime();
    }

    void Update()
    {
        if(canCollectCash)
        {
            return;
        }
        else
        {
            // Keeps counting after the hour is up is not needed; once collectable the timer
            // freezes until collection.
            elapsedTime += Time.deltaTime;

            if (elapsedTime < regenTimeInSecs)
            {
                //Remaining seconds
                float remainingTime = regenTimeInSecs - elapsedTime;
                //Calculate the seconds
                float seconds = remainingTime % 60;
                //Calculate the minutes
                float minutes = remainingTime / 60;
                //Format the string and send it to the label
                SetTimeLabel("COLLECT IN "
                    + string.Format("{0:00}", Mathf.FloorToInt(minutes)) + ":"
                    + string.Format("{0:00}", Mathf.FloorToInt(seconds)), Color.gray);
            }
            else
            {
                canCollectCash = true;
                SetTimeLabel("COLLECT NOW", Color.white);
            }
        }

#if UNITY_EDITOR
        // Editor-only test key: collect now.
        if (Input.GetKeyDown(KeyCode.E))
        {
            canCollectCash = true;
            OnClickFreeCash();
        }
#endif
    }

    void InitTimer()
    {
        elapsedTime = GetElapsedTime();

        loadTime = DateTime.Now;
        // On first run there is no saved time, so GetQuitTime falls back to loadTime and the gap
        // is zero. The default saved elapsed time of 3600 makes cash collectable immediately.
        quitTime = DateTime.FromBinary(Convert.ToInt64(GetQuitTime()));
        TimeSpan diff = loadTime.Subtract(quitTime);

        elapsedTime = (float)diff.TotalSeconds + elapsedTime;
    }

    void OnApplicationQuit()
    {
        SaveQuitTime();
        SaveElapsedTime();
    }

    /// <summary>
    /// Mobile apps are often killed while paused without OnApplicationQuit, so state is saved on
    /// pause and the timer rebuilt on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveQuitTime();
            SaveElapsedTime();
        }
        else
        {
            InitTimer();
        }
    }

    public void OnClickFreeCash()
    {
        if (canCollectCash)
        {
            canCollectCash = false;
            elapsedTime = 0;

            int reward = ComputeFreeCash();

            playerDataController.cash += reward;
            HeaderScript.instance.UpdateCash();

            GenericPopupManager.instance.ShowExtortionPopup("your clan collected $" + reward + "\n" +
            "from the districts you control");

            AudioManager.instance.play_sfx("Audio/SFX2.0/Extort", Vector3.zero, 1f);
        }
    }

    int ComputeFreeCash()
    {
        // Integer division grows the reward every five stage levels, e.g. stage 12 gives
        // (12/5+1)*100 = 300.
        return ((playerDataController.stageLevel / 5) + 1) * BASE_FREE_CASH;
    }

    public void SetTimeLabel(string text, Color color)
    {
        timeLabel.text = text;
        timeLabel.color = color;
    }

    public void SaveElapsedTime()
    {
        SaveData.instance.SetFloat("ELAPSEDTIME", elapsedTime);
    }

    public float GetElapsedTime()
    {
        return SaveData.instance.GetFloat("ELAPSEDTIME", regenTimeInSecs);
    }

    public void SaveQuitTime()
    {
        SaveData.instance.SetString("QUITTIME", DateTime.Now.ToBinary().ToString());
    }

    public string GetQuitTime()
    {
        string quitTime = SaveData.instance.GetString("QUITTIME");

        if (quitTime == string.Empty)
        {
            quitTime = loadTime.ToBinary().ToString();
        }

        return quitTime;
    }
}
