/*
 * One horizontal band of fog that the player clears by hovering inside it. The spawner sets its
 * sprite, particle sizes, trigger radius and lens scale, then activates it when chosen. When the
 * nearly still drone is inside the active trigger, the segment plays a sound and hides its lens.
 * It then blows the particles away for a second, fades its image and asks the spawner for the next
 * slice. ShowSegment runs the refill cycle for a new round and reports back through FogShown.
 */
using System.Collections;
using UnityEngine;

namespace Games.Fog
{
    public class FogSegment : MonoBehaviour
    {
        [SerializeField]
        private GameObject lens;

        [SerializeField]
        private SpriteRenderer childRenderer;

        [SerializeField]
        private CircleCollider2D circleCollider2D;

        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AudioSource simpleAudioSource;

        [SerializeField]
        private ParticleSystem fogParticleSystem;

        [SerializeField]
        private ParticleSystemForceField forceField;

        private float limitPosition;

        private FogSpawner fogSpawnerScript;

        private FogPlayer playerScript;

        private ParticleSystem.ExternalForcesModule externalForces;

        private ParticleSystem.MainModule mainModule;

        private ParticleSystem.ShapeModule shapeModule;

        private void Awake()
        {
            this.audioSource.volume = this.audioSource.volume * 1f;
            this.simpleAudioSource.volume = this.audioSource.volume * 1f;
            // Particle system modules are struct handles to the live system, so setting properties
            // on these stored copies still changes the particles.
            this.externalForces = this.fogParticleSystem.externalForces;
            this.mainModule = this.fogParticleSystem.main;
            this.shapeModule = this.fogParticleSystem.shape;
        }

        public void InitializeObject(
            Sprite sprite,
            FogSpawner fogSpawnerScript,
            float forceSize,
            float lifetime,
            float startSize,
            int cycleNumber,
            float limitPosition,
            FogPlayer playerScipt,
            float circleRadious,
            Difficulty difficulty)
        {

            this.circleCollider2D.radius = circleRadious;
            this.playerScript = playerScipt;
            this.childRenderer.sprite = sprite;
            this.fogSpawnerScript = fogSpawnerScript;
            this.limitPosition = limitPosition;
            // forceSize stretches both the force field's y scale and the emitter shape's z scale,
            // keeping the push area and the emission area matched.
            this.forceField.transform.localScale = new Vector3(this.forceField.transform.localScale.x, forceSize, this.forceField.transform.localScale.z);
            this.shapeModule.scale = new Vector3(this.shapeModule.scale.x, this.shapeModule.scale.y, forceSize);
            this.mainModule.startLifetime = lifetime;
            this.mainModule.startSize = startSize;
            // Clearing and then simulating whole cycles pre-forms the fog; for example, a 5 s
            // duration with 3 cycles simulates 15 s before Play.
            this.fogParticleSystem.Clear();
            this.fogParticleSystem.Simulate(cycleNumber * this.mainModule.duration);
            this.fogParticleSystem.Play();

            // The lens is larger on easier levels; any other value keeps the prefab's scale.
            switch (difficulty)
            {
                case Difficulty.Easy:
                    this.lens.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                    break;
                case Difficulty.Medium:
                    this.lens.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                    break;
                case Difficulty.Hard:
                    this.lens.transform.localScale = new Vector3(0.68f, 0.68f, 1f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The collider and lens are turned on only here, so a segment cannot be cleared until the
        /// spawner picks it.
        /// </summary>
        public void ActivateSegment()
        {
            this.circleCollider2D.enabled = true;
            this.lens.SetActive(true);
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            // The hit counts only when FogPlayer's sampled speed is under 0.02 units per second,
            // so passing through without stopping does nothing.
            if (this.playerScript.droneVelocity.magnitude >= 0.02f)
            {
                return;
            }

            this.audioSource.Play();
            // The collider is disabled first, so repeated stay events cannot restart the sound or
            // the dispersal.
            this.circleCollider2D.enabled = false;
            this.lens.SetActive(false);
            this.StartCoroutine(this.DisperseFog());
        }

        /// <summary>
        /// Lowers alpha by 0.05 every tenth of a second until it is 0.4 or less; from the 0.6 left
        /// by ActivateFog, that takes about four steps.
        /// </summary>
        private IEnumerator DecreaseFogImage()
        {
            while (this.childRenderer.color.a > 0.4f)
            {
                this.childRenderer.color = new Color(this.childRenderer.color.r, this.childRenderer.color.g, this.childRenderer.color.b, this.childRenderer.color.a - 0.05f);
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator DisperseFog()
        {
            // The force field acts for one second. Stop ends emission but lets existing particles
            // live on, so they visibly drift away.
            this.externalForces.enabled = true;
            this.fogParticleSystem.Stop();
            this.StartCoroutine(this.DecreaseFogImage());
            // The spawner adds its own half second, so the next segment appears about 1.5 s after
            // this one is cleared.
            this.StartCoroutine(this.fogSpawnerScript.ShowNextSlice(1f));

            yield return new WaitForSeconds(1f);

            this.externalForces.enabled = false;
        }

        /// <summary>
        /// Fades the image out in 0.01 steps, each waiting at least a frame, which is about 100
        /// waits from full. It then stays hidden for 3 s and restarts the particles at full speed.
        /// Next it fades in by 0.05 every 0.2 s and reports to the spawner. Finally it slows the
        /// particles to a fifth and fades back down to 0.6.
        /// </summary>
        private IEnumerator ActivateFog()
        {
            while (this.childRenderer.color.a > 0f)
            {
                this.childRenderer.color = new Color(this.childRenderer.color.r, this.childRenderer.color.g, this.childRenderer.color.b, this.childRenderer.color.a - 0.01f);
                yield return new WaitForSeconds(0.01f);
            }

            yield return new WaitForSeconds(3f);

            this.mainModule.simulationSpeed = 1f;
            this.fogParticleSystem.Play();
            while (this.childRenderer.color.a < 1f)
            {
                this.childRenderer.color = new Color(this.childRenderer.color.r, this.childRenderer.color.g, this.childRenderer.color.b, this.childRenderer.color.a + 0.05f);
                yield return new WaitForSeconds(0.2f);
            }

            // Each segment reports once per refill; the spawner moves on only after all of them
            // have reported.
            this.fogSpawnerScript.FogShown();
            this.mainModule.simulationSpeed = 0.2f;

            while (this.childRenderer.color.a > 0.6f)
            {
                this.childRenderer.color = new Color(this.childRenderer.color.r, this.childRenderer.color.g, this.childRenderer.color.b, this.childRenderer.color.a - 0.05f);
                yield return new WaitForSeconds(0.2f);
            }
        }

        public void ShowSegment()
        {
            this.StartCoroutine(this.ActivateFog());
        }
    }
}
