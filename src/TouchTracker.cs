/*
 * Tracks one finger and decides what it means. Begin binds it by its start position; Update
 * follows it each frame and may turn an ACTION touch into ATTACK after a hold, or into a roll,
 * back jump or flying kick after a swipe; End settles an unresolved ACTION touch on release.
 */
using UnityEngine;


public enum BIND_TOUCH{NAVI = 0, ROTATION, ACTION, ATTACK,ROLL_RIGHT,ROLL_LEFT,BACK_JUMP,FLYING_KICK,ROLL, NONE};
public class TouchTracker {

	public int fingerId;
	public Touch touch;
	public Touch firstTouch;
	public float firstTime;
	public bool isDirty = false;
	public bool isNew = false;
	public float timePolled = 0f;
	public bool touchWillProcessed = false;
	public bool touchHasProcessed = false;
	public BIND_TOUCH touchBinding = BIND_TOUCH.NONE;
	/// <summary>
	/// touch is set before Update is called, so the first frame's movement is zero.
	/// </summary>
	public TouchTracker(Touch touch)
	{
		this.fingerId = touch.fingerId;
		firstTouch = touch;
		Begin();
		firstTime = Time.time;
		this.touch = touch;
		Update(firstTouch);
	}
	
	public void Update(Touch touch)
	{
		Vector2 dif = this.touch.position-touch.position;
		if(touchBinding == BIND_TOUCH.ACTION)
		{
			timePolled+=1f*Time.deltaTime;
		
			// ACTION touches accumulate hold time; past 0.3 s the touch becomes ATTACK and is
			// handed to TouchManager at once.
			if(timePolled > 0.3f)
			{
				touchBinding = BIND_TOUCH.ATTACK;
				TouchManager.instance.DoActionNow(this);
				touchWillProcessed = true;
			}
			else if(dif.sqrMagnitude > 2000f)
			{
				// A swipe needs more than about 44.7 px of movement in one frame (2000 is the
				// squared distance). Its direction is measured from the first touch, and ties
				// count as vertical.
				if(Mathf.Abs((touch.position - firstTouch.position).normalized.x) > Mathf.Abs((touch.position-firstTouch.position).normalized.y))
				{
					if(firstTouch.position.x > touch.position.x)
					{
						touchBinding = BIND_TOUCH.ROLL_LEFT;
					}else
					{
						touchBinding = BIND_TOUCH.ROLL_RIGHT;
					}
				}else
				{
					if(touch.position.y<firstTouch.position.y){
						touchBinding = BIND_TOUCH.BACK_JUMP;
					}else{
						touchBinding = BIND_TOUCH.FLYING_KICK;
					}
				}
				touchWillProcessed = true;
			}


		}
		this.touch = touch;
		isDirty = true;

	}

	public void Clean()
	{
		isDirty = false;
	}

	public void Begin()
	{
		// For example, on a 1000×800 screen, (200, 300) steers as NAVI and (600, 300) stays NONE;
		// the left strip above 45% height and the top 20% elsewhere become ACTION.
		if((firstTouch.position.x) < Screen.width*0.35f && (firstTouch.position.y) < Screen.height*0.45f)
		{
			touchBinding = BIND_TOUCH.NAVI;

		}else
		if(firstTouch.position.x > Screen.width*0.35f && (firstTouch.position.y) < Screen.height*0.8f)
		{
			return;

		}else{
			touchBinding = BIND_TOUCH.ACTION;
		}
	}
	
	public void End()
	{
		// Touches already resolved in Update keep their binding. Otherwise, an ACTION release more
		// than √2000 px from the start is a swipe, and anything shorter is a tap ATTACK.
		if(touchWillProcessed)
			return;
		if(touchBinding == BIND_TOUCH.ACTION)
		{
		  if((touch.position - firstTouch.position).sqrMagnitude>2000f)
		  {
				if(Mathf.Abs((touch.position - firstTouch.position).normalized.x) > Mathf.Abs((touch.position-firstTouch.position).normalized.y))
				{
					if(firstTouch.position.x > touch.position.x)
					{
						touchBinding = BIND_TOUCH.ROLL_LEFT;
					}else
					{
						touchBinding = BIND_TOUCH.ROLL_RIGHT;
					}
				}else
				{
					if(touch.position.y<firstTouch.position.y){
						touchBinding = BIND_TOUCH.BACK_JUMP;
					}else{
						touchBinding = BIND_TOUCH.FLYING_KICK;
					}
				}
		  }	
		  else
		  {
				touchBinding = BIND_TOUCH.ATTACK;
		  }
		}
	}
}
