using UnityEngine;

/// <summary>
/// The battle camera's link to the member on the field: the camera rig follows whoever is set
/// here.
/// </summary>
public class MyCamera : MonoBehaviour
{
	public static MyCamera instance;

	private CPController _playerController;
	public CPController playerController
	{
		get{return _playerController;}
		set
		{
			_playerController = value;
			if(FixCameraFollow.instance != null && value != null)
				FixCameraFollow.instance.target = value.transform;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}
}
