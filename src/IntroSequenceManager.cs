using UnityEngine;

/// <summary>
/// Marks the stage's intro sequence object ("Prefabs/UI/IntroSequenceObject"), which the battle
/// parents under its UI.
/// </summary>
public class IntroSequenceManager : MonoBehaviour
{
}
