using UnityEngine;

/// <summary>
/// Drives the material's "_Amount" value upward over time and loops it back to zero.
/// </summary>
public class Timed : MonoBehaviour
{
    public Material m_Mat;
    public float m_fTime = 0.0f;
    public float m_fDestruktionSpeed = 0.1f;

    // Use this for initialization
    void Start()
    {
        // Reading .material gives this renderer its own material instance, so other objects
        // sharing the material are not affected.
        m_Mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // With speed 0.1, the value reaches 1.5 after 15 s and then wraps to 0.
        m_fTime += Time.deltaTime * m_fDestruktionSpeed;
        if (m_fTime >= 1.5) {
            m_fTime = 0.0f;
        }

        m_Mat.SetFloat("_Amount", m_fTime);
    }
}
