/*
 * Starts every rigidbody on this object and its children as kinematic, so the Animator drives the
 * pose. Space hands them to physics and disables the Animator.
 */
using UnityEngine;

public class RagdollScript : MonoBehaviour
{
    void SetKinematic(bool newValue)
    {
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rb in bodies)
        {
            rb.isKinematic = newValue;
        }
    }
    void Start()
    {
        SetKinematic(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetKinematic(false);
            GetComponent<Animator>().enabled = false;
        }
    }
}
