using UnityEngine;

/// <summary>
/// Makes the sprite on this object a horizontal fill that grows from its left edge, so a fill
/// amount shows as a bar anchored on the left.
/// </summary>
public class FilledSpriteControllerLeftAlign : MonoBehaviour
{
	void Awake()
	{
		UIBasicSprite sprite = GetComponent<UIBasicSprite>();
		sprite.type = UIBasicSprite.Type.Filled;
		sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
		sprite.invert = false;
	}
}
