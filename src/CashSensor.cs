/*
 * A collectable cash drop. Each time it is enabled, it plays a drop sound on its first collision
 * and collects itself five seconds later unless PickUp is called sooner. PickUp credits the
 * amount, shows it as floating text, hides the object and plays a pickup sound.
 */
using UnityEngine;


public class CashSensor : MonoBehaviour 
{
	/// <summary>
	/// Each member's numeric value is the cash credited, and PickUp reads it by casting to int.
	/// </summary>
	public enum CashAmount
	{
		TEN = 10,
		FIFTY = 50,
		ONE_HUNDRED = 100,
		FIVE_HUNDRED = 500
	}
	
	public CashAmount amount ;

    private DamageManager _damageManager;

    public DamageManager damageManager
    {
        get { return _damageManager ?? (_damageManager = DamageManager.instance); }
    }

    private ExerciseManager _exerciseManager;

    protected ExerciseManager exerciseManager
    {
        get { return _exerciseManager ?? (_exerciseManager = ExerciseManager.instance); }
    }

    private bool _didAutoPick = true;
    private float _t = 5.0f;
    private float _autoPickupDuration = 5.0f;

    private bool hasSound;

    void OnEnable()
    {
        hasSound = true; 
        // Re-arms the timer and the drop sound each time the object is enabled.
        _didAutoPick = false;
        _t = 0.0f;
    }

    void OnCollisionEnter()
    {
        if(hasSound)
        {
            ExerciseSoundManager.instance.PlayDropCashSound(transform.position);
            hasSound = false;
        }
    }

    void Update()
    {
        //auto-pickup logic
        if (!_didAutoPick)
        {
            if ((_t += Time.deltaTime) >= _autoPickupDuration)
            {
                PickUp();
                _didAutoPick = true;
            }
        }
    }

	public void PickUp()
	{
		exerciseManager.IncreaseCash((int)amount);
        damageManager.ShowCashAmount((int)amount, transform.position, Color.white, false, true);
		gameObject.SetActive(false);
        ExerciseSoundManager.instance.PlayPickUpCashSound((int)amount, transform.position);
    }

}
