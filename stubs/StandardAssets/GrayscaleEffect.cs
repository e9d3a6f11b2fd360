// Stand-in for Unity Standard Assets' GrayscaleEffect image effect, written for this build from its callers: no Standard Assets here.
using UnityEngine;

// A camera component switched on and off through enabled; nothing is drawn.
public class GrayscaleEffect : MonoBehaviour { }
