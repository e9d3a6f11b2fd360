using UnityEngine;

/// <summary>
/// The 3D card on the High/Low table: dealt from deckPosition to tablePosition (local), face down
/// at faceDownRotation, turned over about its length by Flip. cardFaces holds the face textures
/// for values 1 (ace) to 13 (king).
/// </summary>
public class PlayingCard3D : MonoBehaviour
{
	public Renderer faceRenderer;
	public Texture[] cardFaces = new Texture[13];
	public Vector3 deckPosition;
	public Vector3 tablePosition;
	public Vector3 faceDownRotation;
	public float dealTime = 0.3f;
	public float flipTime = 0.3f;

	bool isFaceUp;

	public void ResetCard()
	{
		UITweener[] tweens = GetComponents<UITweener>();
		for(int i = 0; i < tweens.Length; i++)
		{
			tweens[i].enabled = false;
		}
		isFaceUp = false;
		transform.localPosition = deckPosition;
		transform.localRotation = Quaternion.Euler(faceDownRotation);
	}

	public void SetCardValue(int value)
	{
		faceRenderer.material.mainTexture = cardFaces[value - 1];
	}

	public void Deal()
	{
		transform.localPosition = deckPosition;
		TweenPosition.Begin(gameObject, dealTime, tablePosition);
	}

	public void Undeal()
	{
		TweenPosition.Begin(gameObject, dealTime, deckPosition);
	}

	public void Flip()
	{
		isFaceUp = !isFaceUp;
		Quaternion faceDown = Quaternion.Euler(faceDownRotation);
		TweenRotation.Begin(gameObject, flipTime, isFaceUp ? faceDown * Quaternion.Euler(0f, 0f, 180f) : faceDown);
	}
}
