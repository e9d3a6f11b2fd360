/*
 * Test driver for the particle pool. A plays a random effect here, and S plays one at a random
 * point. Random.Range(-1, 2) yields -1, 0 or 1, scaled to -0.5, 0 or 0.5, with height 0 or 0.5. Z
 * starts an endless stream every 0.2 s, and each further press adds another stream.
 */
using UnityEngine;
using System.Collections;

namespace ParticleMan
{
    public class ParticlePool : MonoBehaviour
    {
        ParticleMan particleMan;

        void Start()
        {
            particleMan = ParticleMan.instance;
        }

        // Update is called once per frame
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.A))
            {
                particleMan.PlayParticle(transform.position);
            }
            if(Input.GetKeyDown(KeyCode.S))
            {
                particleMan.PlayParticle(new Vector3(Random.Range(-1, 2), Random.Range(0, 2), Random.Range(-1, 2)) * 0.5f);
            }
            if (Input.GetKeyDown(KeyCode.Z))
            {
                StartCoroutine("PlayRandomParticles");
            }
        }

        IEnumerator PlayRandomParticles()
        {
            while(true)
            {
                particleMan.PlayParticle(new Vector3(Random.Range(-1, 2), Random.Range(0, 2), Random.Range(-1, 2)) * 0.5f);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }
}
