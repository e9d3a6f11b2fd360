/*
 * Scores impacts between this ragdoll part and anything outside its own root hierarchy. Only
 * impacts with a relative speed above 4 count, worth 100 times the rounded speed. A speed of 6.4
 * gives 600. The score is added to mainScript.score, and a copy of its text template is shown one
 * unit above the part.
 */
using UnityEngine;

public class RagdollPartScript : MonoBehaviour
{
    public StairDismount mainScript;

    void Start()
    {
    }


	void OnCollisionEnter (Collision collision) {
        if(transform.root != collision.transform.root)
        {
            if(collision.relativeVelocity.magnitude > 4)
            {
                int score = 100 * Mathf.RoundToInt((collision.relativeVelocity.magnitude));
                print(this.gameObject.name + " collided with " + collision.gameObject.name + ", giving score " + score);


                mainScript.score += score;
                GameObject scoreText = Instantiate(mainScript.scoreTextTemplate);
                scoreText.GetComponent<TextMesh>().text = score.ToString();
                scoreText.transform.position = transform.position;
                scoreText.transform.Translate(0, 1, 0);
            }
        }
	}

    // Update is called once per frame
    void Update()
    {
    }
}
