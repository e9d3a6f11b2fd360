using UnityEngine;

/// <summary>
/// Two copies of one portrait: sprite1 stays put, sprite2 flashes in shifted sideways for a
/// moment at random intervals, which reads as a glitch.
/// </summary>
public class GlitchPrefabScript : MonoBehaviour
{
	public UI2DSprite sprite1;
	public UI2DSprite sprite2;

	public float maxOffset = 12f;
	public float glitchAlpha = 0.6f;

	Vector3 sprite2Pos;
	bool isGlitching;
	float nextChange;

	void Start()
	{
		sprite2Pos = sprite2.transform.localPosition;
		sprite2.alpha = 0f;
		nextChange = Time.time + Random.Range(0.3f, 1f);
	}

	void Update()
	{
		if(Time.time < nextChange)
			return;

		// Each cycle: the plain portrait for 0.3–1 s, then the shifted copy for 0.05–0.15 s.
		isGlitching = !isGlitching;
		if(isGlitching)
		{
			sprite2.transform.localPosition = sprite2Pos + new Vector3(Random.Range(-maxOffset, maxOffset), 0f, 0f);
			sprite2.alpha = glitchAlpha;
			nextChange = Time.time + Random.Range(0.05f, 0.15f);
		}
		else
		{
			sprite2.transform.localPosition = sprite2Pos;
			sprite2.alpha = 0f;
			nextChange = Time.time + Random.Range(0.3f, 1f);
		}
	}
}
