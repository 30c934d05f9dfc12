/*
 * Builds a short one-shot particle burst that sprays a single animation frame upward, arcs down
 * under gravity and fades out. The finished particle object destroys itself.
 */
using UnityEngine;

namespace ni.game.based
{
    public class ParticlesEffects
    {
        public ParticlesEffects()
        {
        }

        public static ParticlesObject upwardSpray(ni.utils.str.Str textureName, ni.utils.str.Str textureSequence)
        {
            ParticlesObject particles = BaseObject.createObject<ParticlesObject>();

            // The system is stopped before setup, because Unity allows the main module's duration
            // to change only while the system is not playing.
            particles.stop();
            // Particles leave along the system's local +Z. A -90 degree turn about X points that
            // axis up.
            particles.transform.localRotation = Quaternion.Euler(-90.0f, 90.0f, 0.0f);

            particles.setTextureFromMA(textureName, textureSequence, 0);

            ParticleSystem.MainModule main = particles.ParticleSystem.main;
            // At 100 per second for 0.1 s about 10 particles are emitted, which also matches the
            // maxParticles cap.
            main.duration = 0.1f;
            main.gravityModifier = 0.4f;
            main.loop = false;
            main.startLifetime = 1.1f;
            main.startSize = 0.1f;
            main.startSpeed = 2.0f;

            main.maxParticles = 10;

            // World simulation space keeps emitted particles in place if the object moves. The
            // Destroy stop action removes the object when the burst ends.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.stopAction = ParticleSystemStopAction.Destroy;

            ParticleSystem.EmissionModule emission = particles.ParticleSystem.emission;
            emission.rateOverTime = 100.0f;

            ParticleSystem.ShapeModule shape = particles.ParticleSystem.shape;
            shape.radius = 0.0001f;

            ParticleSystem.SizeOverLifetimeModule sizeOverLifetime = particles.ParticleSystem.sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            // A MinMaxCurve built from two constants scales each particle by a random factor
            // between 0.5 and 1.
            sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(0.5f, 1.0f);

            ParticleSystem.ColorOverLifetimeModule colorBySpeed = particles.ParticleSystem.colorOverLifetime;
            colorBySpeed.enabled = true;

            Gradient grad = new Gradient();
            // Each particle stays fully opaque until half its lifetime, then fades to transparent
            // by the end.
            grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f) },
                        new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) });
            colorBySpeed.color = grad;

            particles.play();

            return particles;
        }
    }
}
