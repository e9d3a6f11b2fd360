using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Follows every finger with a TouchTracker and keeps the latest tracker of each binding; an
/// action touch that ends or is classified becomes an action of the player on the field. It drives
/// the left pad each frame.
/// </summary>
public class TouchManager : MonoBehaviour
{
	public static TouchManager instance;

	public CPController playerController;

	private Dictionary<int, TouchTracker> _trackers = new Dictionary<int, TouchTracker>();
	private Dictionary<BIND_TOUCH, TouchTracker> _touchBindingDictionary = new Dictionary<BIND_TOUCH, TouchTracker>();
	public Dictionary<BIND_TOUCH, TouchTracker> touchBindingDictionary{get{return _touchBindingDictionary;}}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	void Update()
	{
		HashSet<int> seen = new HashSet<int>();
		for(int a=0;a<Input.touchCount;a++)
		{
			Touch touch = Input.GetTouch(a);
			seen.Add(touch.fingerId);
			TouchTracker tracker;
			if(!_trackers.TryGetValue(touch.fingerId, out tracker))
			{
				tracker = new TouchTracker(touch);
				tracker.isNew = true;
				_trackers.Add(touch.fingerId, tracker);
			}
			else
			{
				tracker.isNew = false;
				tracker.Update(touch);
			}
			_touchBindingDictionary[tracker.touchBinding] = tracker;

			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				EndTouch(tracker);
		}
		// Fingers gone without an end phase end too.
		List<int> gone = new List<int>();
		foreach(int fingerId in _trackers.Keys)
			if(!seen.Contains(fingerId))
				gone.Add(fingerId);
		for(int a=0;a<gone.Count;a++)
			EndTouch(_trackers[gone[a]]);
		// The left pad reads the bindings once they are current.
		if(LeftPadController.instance != null)
			LeftPadController.instance.SelfUpdate();
	}

	private void EndTouch(TouchTracker tracker)
	{
		BIND_TOUCH binding = tracker.touchBinding;
		tracker.End();
		if(!tracker.touchWillProcessed)
			DoActionNow(tracker);
		_trackers.Remove(tracker.fingerId);
		if(_touchBindingDictionary.ContainsKey(binding) && _touchBindingDictionary[binding] == tracker)
			_touchBindingDictionary.Remove(binding);
		if(_touchBindingDictionary.ContainsKey(tracker.touchBinding) && _touchBindingDictionary[tracker.touchBinding] == tracker)
			_touchBindingDictionary.Remove(tracker.touchBinding);
	}

	void LateUpdate()
	{
		foreach(TouchTracker tracker in _trackers.Values)
			tracker.Clean();
	}

	/// <summary>An attack touch attacks; a roll swipe rolls.</summary>
	public void DoActionNow(TouchTracker tracker)
	{
		if(playerController == null || !playerController.isActiveAndEnabled)
			return;
		switch(tracker.touchBinding)
		{
			case BIND_TOUCH.ATTACK:
				playerController.AttackPattern();
				break;
			case BIND_TOUCH.ROLL_LEFT:
			case BIND_TOUCH.ROLL_RIGHT:
			case BIND_TOUCH.ROLL:
				playerController.OnRollAction();
				break;
		}
	}
}
