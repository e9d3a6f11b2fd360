using UnityEngine;
using System.Collections;

/// <summary>
/// A flat NGUI playing card of the High/Low table. Values run 1 (ace) to 13 (king); cardFaces
/// holds the face sprites in that order.
/// </summary>
public class PlayingCard : MonoBehaviour
{
	public UI2DSprite cardSprite;
	public Sprite cardBack;
	public Sprite[] cardFaces = new Sprite[13];
	public float flipTime = 0.3f;

	int cardValue;
	bool isFaceUp;
	System.Action onFlipped;

	public void ResetCard()
	{
		StopCoroutine("FlipCoroutine");
		onFlipped = null;
		isFaceUp = false;
		cardValue = 0;
		transform.localRotation = Quaternion.identity;
		cardSprite.sprite2D = cardBack;
	}

	public void SetCardValue(int value)
	{
		cardValue = value;
		if(isFaceUp)
			cardSprite.sprite2D = cardFaces[cardValue - 1];
	}

	public int GetCardValue()
	{
		return cardValue;
	}

	/// <summary>
	/// Turns the card over; onFlipped (may be null) is called once the flip has ended.
	/// </summary>
	public void Flip(System.Action onFlipped)
	{
		this.onFlipped = onFlipped;
		StopCoroutine("FlipCoroutine");
		StartCoroutine("FlipCoroutine");
	}

	IEnumerator FlipCoroutine()
	{
		isFaceUp = !isFaceUp;

		// Edge-on at 90 degrees, the sprite swaps unseen, then the card turns back flat.
		TweenRotation.Begin(gameObject, flipTime / 2f, Quaternion.Euler(0f, 90f, 0f));
		yield return new WaitForSeconds(flipTime / 2f);
		cardSprite.sprite2D = isFaceUp ? cardFaces[cardValue - 1] : cardBack;
		TweenRotation.Begin(gameObject, flipTime / 2f, Quaternion.identity);
		yield return new WaitForSeconds(flipTime / 2f);

		if(onFlipped != null)
		{
			System.Action callback = onFlipped;
			onFlipped = null;
			callback();
		}
	}
}
