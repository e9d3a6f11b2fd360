/*
 * Runs the animated character-select screen. Start uses the device identifier to pick which
 * buttons fill the panels and parents each button into its panel. It then parks the panels and
 * stat bars 20 units left and hidden, after recording where they belong. Coroutines type the
 * header with a moving block cursor and then slide the panels and bars in. A card click later
 * hides the panels and loads the login screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSelectManagerV2 : MonoBehaviour
{
    public static CharacterSelectManagerV2 instance;

    public List<GameObject> characterButtons;
    public List<GameObject> characterPanels;
    public List<GameObject> statBars;

    public GameObject headerText;
    public UILabel characterSelectLabel;
    private int index = 0;

    public GameObject block;
    private float blockOffset;


    private int _indexOffset = 0;
    private List<Vector3> targetPanelPositions = new List<Vector3>();
    private List<Vector3> statBarPositions = new List<Vector3>();

	// Use this for initialization
	void Start ()
	{
		if (instance== null)
		{
			instance=this;
		}
        blockOffset = 19.0f;

        // Generate Character Data Index
        index = int.Parse(SystemInfo.deviceUniqueIdentifier.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        index += _indexOffset;

        // First pass
        for (int i = 0; i < characterPanels.Count; i++)
        {
            // localPosition is set under the old parent, and the parent assignment on the next
            // line keeps the resulting world position.
            characterButtons[(index + i) % 12].transform.localPosition = characterPanels[i].transform.localPosition;
            characterButtons[(index + i) % 12].transform.parent = characterPanels[i].transform;
            characterButtons[(index + i) % 12].SetActive(true);

            // statBars[i] matches the entry just added only when the list starts empty.
            statBars.Add(characterButtons[(index + i) % 12].transform.FindChild("Stats").gameObject);
            statBarPositions.Add(statBars[i].transform.position);

			statBars[i].transform.localPosition = new Vector3(statBars[i].transform.localPosition.x - 20.0f, statBars[i].transform.localPosition.y, statBars[i].transform.localPosition.z);
            statBars[i].SetActive(false);
        }

        // Second pass
        for (int i = 0; i < characterPanels.Count; i++)
        {
            // Panels shift only after every stat bar position was recorded, since the bars sit
            // inside the panels and would move with them.
            targetPanelPositions.Add(characterPanels[i].transform.position);

			characterPanels[i].transform.localPosition = new Vector3(characterPanels[i].transform.localPosition.x - 20.0f, characterPanels[i].transform.localPosition.y, characterPanels[i].transform.localPosition.z);
            characterPanels[i].SetActive(false);
        }

        StartCoroutine(TypeLabelCoroutine());
	}

    private IEnumerator TypeLabelCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        block.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        string defaultStr = "Choose Your Team";
        float t;
        float dur = 0.075f;
        // i runs to Length inclusive, so the full text shows last. The 16 letters make 17 steps of
        // about 0.075 s, each with a beep and the block moved 19 units right.
        for(int i = 0; i <= defaultStr.Length; i++)
        {
            characterSelectLabel.text = defaultStr.Substring(0, i);
            AudioManager.instance.play_sfx("Audio/SFX/KeystrokeBeep", Vector3.zero, 1.0f);

            Vector3 blockPos = block.transform.localPosition;
            blockPos.x += blockOffset;
            block.transform.localPosition = blockPos;
            t = 0.0f;
            while((t += Time.deltaTime) < dur)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        t = 0.0f;
        dur = 0.3f;
        while ((t += Time.deltaTime) < dur)
        {
            yield return new WaitForEndOfFrame();
        }
        block.SetActive(false);

        StartCoroutine(SlidePanelsCoroutine());
    }

    private IEnumerator SlidePanelsCoroutine()
    {

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < characterPanels.Count; i++)
        {
            characterPanels[i].SetActive(true);
        }

        for (int i = 0; i < characterPanels.Count; i++)
        {
            iTween.MoveTo(characterPanels[i], targetPanelPositions[i], 0.1f);
            // Panels start moving 0.05 s apart, and each stat bar appears and slides over 0.3 s
            // after its panel starts.
            yield return new WaitForSeconds(0.05f);

            statBars[i].SetActive(true);
            iTween.MoveTo(statBars[i], statBarPositions[i], 0.3f);

			AudioManager.instance.play_sfx("Audio/SFX/UISwoosh", Vector3.zero, 1.0f);
        }

    }

    public void TransitionToLoginScreenCoroutine()
    {
        StartCoroutine(TransitionToLoginScreen());
    }

    private IEnumerator TransitionToLoginScreen()
    {

        for (int i = 0; i < characterPanels.Count; i++)
        {
			iTween.MoveBy(characterPanels[i], Vector3.left, 2.0f);

            // Each panel is hidden 0.04 s after its move starts, and the scene loads once all of
            // them are hidden.
            yield return new WaitForSeconds(0.04f);
            characterPanels[i].SetActive(false);
        }

		Application.LoadLevel("loginscreen");

    }
}
