/*
 * Setting parentIndexToLookAt to n > 0 turns the object once toward its nth ancestor; 2 gives the
 * parent's parent. Zero or below applies rotation as world Euler angles instead.
 */
using UnityEngine;

public class AuraForceRotation : MonoBehaviour
{

  public Vector3 rotation;
  private int _parentIndexToLookAt;
  public int parentIndexToLookAt
  {
    get
    {
      return _parentIndexToLookAt;
    }
    set
    {
      _parentIndexToLookAt = value;
      if (_parentIndexToLookAt > 0)
      {
        Transform t = transform;
        for (int i = 0; i < _parentIndexToLookAt; i++)
        {
          t = t.parent;
        }
        transform.LookAt(t);
      }
      else
      {
        transform.eulerAngles = rotation;
      }
    }
  }

}
