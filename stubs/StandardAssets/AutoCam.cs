// Stand-in for Unity Standard Assets' AutoCam camera rig component, written for this build from its callers: no Standard Assets here.
using UnityEngine;

// src only looks this component up on the camera rig's root; the rig does not follow anything here.
public class AutoCam : MonoBehaviour { }
