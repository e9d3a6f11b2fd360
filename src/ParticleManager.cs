/*
 * Gathers every child ParticleEmitter by name at Awake and replays them at requested positions; a
 * separate child named _sweat is played through its ParticleSystem.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    GameObject sweat;
    Dictionary<string, ParticleEmitter> particleSet = new Dictionary<string, ParticleEmitter>();

    public static ParticleManager instance = null;
	// Use this for initialization
	void Awake ()
    {
        instance = this;
        ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            // Dictionary.Add throws on a duplicate key, so two child emitters sharing a name stop
            // Awake here.
            particleSet.Add(emitter.name, emitter);
        }
        sweat = transform.FindChild("_sweat").gameObject;
    }
	
	public void PlayAt(string s, Vector3 p)
    {
        if (!particleSet.ContainsKey(s)) return;

        particleSet[s].transform.position = p;
        particleSet[s].Emit();
    }

    public void Play(Vector3 p)
    {
        sweat.transform.position = p;
        sweat.GetComponent<ParticleSystem>().Play();
    }
}
