// Stand-in for Particle Playground's PlaygroundParticlesC component, written for this build from its callers: no Particle Playground here.
using UnityEngine;

namespace ParticlePlayground {
	// A particle system component; src only holds a field of this type. Nothing is emitted.
	public class PlaygroundParticlesC : MonoBehaviour { }
}
