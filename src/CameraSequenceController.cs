/*
 * Loads camera shots and per-animation camera sequences from two CSV text assets under Resources
 * when the lazy singleton is first accessed. Shot rows become CameraSequenceData objects, and each
 * animation row lists shot ids that resolve to those same shared objects. SetTargetLookAt must be
 * called before GetSequenceAnimCamera, because the latter writes the stored target and look-at
 * transforms into every shot of the requested sequence.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One animation row: its id, the slash-separated time intervals and the shots in the order their
/// ids are listed.
/// </summary>
public class AnimCameraSequenceData {
	public string aID; /// Animation ID -- also the action name for this Animation
	public float[] timeInterval; //Intervals that will determine Where to go. 
	public List<CameraSequenceData> cameraSequence;
	public AnimCameraSequenceData(string _aID, List<CameraSequenceData> _cSD, float[] _tInterval) {
		aID = _aID;
		cameraSequence = _cSD;
		timeInterval = _tInterval;
	}
}

/// <summary>
/// One camera shot; target and targetLookAt stay null after loading until GetSequenceAnimCamera
/// fills them, and targetIndex selects the look-at transform from the array given to
/// SetTargetLookAt.
/// </summary>
public class CameraSequenceData {
	public int id;
	public int targetIndex;
	public Transform target;
	public Transform targetLookAt;
	public Vector3 targetPosition;
	public float timeScale;
	public float lerpSpeed;
	public bool withLerp;
	public CameraSequenceData(int _id, int _index, Transform _target, Transform _tLookAt, Vector3 _tPos, float _tScale, float _lSpeed, bool _wLerp) {
		id = _id;
		targetIndex =_index;
		target = _target;
		targetPosition = _tPos;
		targetLookAt = _tLookAt;
		timeScale = _tScale;
		lerpSpeed = _lSpeed;
		withLerp = _wLerp;
	}
}


public class CameraSequenceController{
	
	
	private Transform _target;
	private Transform[] _lookAt;

	private DataLoader csLoader;
	private DataLoader acsLoader;
	private Dictionary<string,AnimCameraSequenceData> ACSDataDict = new Dictionary<string, AnimCameraSequenceData>();
	private List<CameraSequenceData> CSList = new List<CameraSequenceData>();

	private static CameraSequenceController _instance = null;
	public static CameraSequenceController getInstance {
		get {
			if(_instance == null) {
				_instance = new CameraSequenceController();
			}
			return _instance;
		}

	}

	public CameraSequenceController() {
		InitializeCameraSequenceData();
	}
	
	private void InitializeCameraSequenceData() {
		// Shot columns are id, targetIndex, an x/y/z position, timeScale, lerpSpeed and withLerp;
		// floats parse with the invariant culture, so '.' is the decimal mark in any locale.
		csLoader = new DataLoader(Resources.Load("Data/camerasequencedata") as TextAsset);
		acsLoader = new DataLoader(Resources.Load("Data/animsequencedata") as TextAsset);
		for(int i = 0; i < csLoader.getDataList.Count; i++) {
			string[] dataString = csLoader.getDataList[i];
			CameraSequenceData csd = new CameraSequenceData(int.Parse(dataString[0]), int.Parse(dataString[1]), null, null, StringToVector(dataString[2]), float.Parse(dataString[3], CultureInfo.InvariantCulture), float.Parse(dataString[4], CultureInfo.InvariantCulture), bool.Parse(dataString[5]));
			CSList.Add(csd);
		}
		for(int i = 0; i < acsLoader.getDataList.Count; i++) {
			string[] dataString = acsLoader.getDataList[i];
			List<CameraSequenceData> tcsd = new List<CameraSequenceData>();
			// Fields from index 2 onward are shot ids, e.g. the row "punch,0.5/1.2,3,7" gives
			// intervals [0.5, 1.2] and the shots with id 3 and then id 7.
			for(int c = 0; c < dataString.Length-2; c++) {
				AddCSDataToList(tcsd, int.Parse(dataString[c+2]));
			}
			AnimCameraSequenceData acsd = new AnimCameraSequenceData(dataString[0], tcsd, TimeIntervals(dataString[1]));
			// Dictionary.Add throws on a repeated animation id, so each id may appear on only one
			// row.
			ACSDataDict.Add(acsd.aID, acsd);
		}
	}

	private float[] TimeIntervals(string t) {
		string[] data = t.Split('/');
		float[] dataFloat = new float[data.Length];
		for(int i = 0; i < data.Length; i++) {
			dataFloat[i] = float.Parse(data[i], CultureInfo.InvariantCulture);
		}
		return dataFloat;
	}
	
	public void SetTargetLookAt(Transform target, Transform[] lookAt) {
		_target = target;
		_lookAt = lookAt;
	}
	
	public AnimCameraSequenceData GetSequenceAnimCamera(string id) {
		if(ACSDataDict.ContainsKey(id)) {
			AnimCameraSequenceData r = ACSDataDict[id];
			// Shots are shared between every sequence that lists them, so these writes also change
			// the shots seen through other animation ids; both branches end with target equal to
			// _target and targetLookAt equal to _lookAt[targetIndex].
			for(int i = 0; i < r.cameraSequence.Count; i++) {
				if(r.cameraSequence[i].target == null) {
					r.cameraSequence[i].target = _target;
				}
				else if(_target != r.cameraSequence[i].target) {
					r.cameraSequence[i].target = _target;
				}
				if(r.cameraSequence[i].targetLookAt == null) {
					// _lookAt must already be set and hold an entry at every targetIndex used by
					// this sequence, or indexing throws.
					r.cameraSequence[i].targetLookAt = _lookAt[r.cameraSequence[i].targetIndex];
				}
				else if(_lookAt[r.cameraSequence[i].targetIndex] != r.cameraSequence[i].targetLookAt) {
					r.cameraSequence[i].targetLookAt = _lookAt[r.cameraSequence[i].targetIndex];
				}
			}
			return r;
		}
		return null;
	}

	/// <summary>
	/// Every shot whose id matches is appended, so a repeated id adds several shots and an unknown
	/// id adds none.
	/// </summary>
	private void AddCSDataToList(List<CameraSequenceData> list, int id) {
		for(int i = 0; i < CSList.Count; i++) {
			if(CSList[i].id == id ) {
				list.Add(CSList[i]);
			}
		}
	}

	/// <summary>
	/// Parses "x/y/z", e.g. "1.5/0/-2" gives (1.5, 0, -2); fewer than three parts throws.
	/// </summary>
	private Vector3 StringToVector(string s) {
		string[] pos = s.Split('/');
		return new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture) , float.Parse(pos[2], CultureInfo.InvariantCulture));
	}
	
}
