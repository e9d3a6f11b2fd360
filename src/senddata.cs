using UnityEngine;

public class senddata : MonoBehaviour {


	MaterialPropertyBlock block;
	// Use this for initialization
	void Start () {
	
		// Hue in [0, 1]. The saturation offset leans negative, and the value offset stays within
		// ±0.02.
		float hue = Random.value;
		float sat = Random.Range(-0.1f, 0.02f);
		float value = Random.Range(-0.02f, 0.02f);

		
		block = new MaterialPropertyBlock();
		// A property block changes this renderer only, without a new material. The shader must
		// read _HSVAAdjust.
		block.AddVector ("_HSVAAdjust",
		                 new Vector4(hue, sat, value, 0f));

		GetComponent<Renderer>().SetPropertyBlock(block);
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
