// Stand-in for Particle Playground's PlaygroundEventParticle, written for this build from its callers: no Particle Playground here.
namespace ParticlePlayground {
	// The particle an OnPlaygroundParticle event hands over; src only names the type.
	public class PlaygroundEventParticle { }
}
