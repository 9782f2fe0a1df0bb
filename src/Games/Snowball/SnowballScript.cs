/*
 * Controls a thrown snowball. It grows slightly while flying and removes itself after five
 * seconds. On its first trigger contact it applies an effect chosen by the other object's tag:
 * scoring points, killing enemies and animals, toggling house lights or smoke, or playing a tree
 * animation. Scores go to SnowballLocationPointer.mainScript. Sounds play through separately
 * spawned emitters. Light and smoke bonuses share the static SnowballMain.bonusTimer.
 */
using UnityEngine;

namespace Games.Snowball
{
    public class SnowballScript : MonoBehaviour
    {
        public GameObject snowball_hit_prefab;
        public GameObject airAnimalHit;

        public GameObject soundEmitterPrefab;
        public AudioClip hit_soft;
        public AudioClip hit_hard;

        void Start()
        {
            Destroy(gameObject, 5.0f);
        }

        void Update()
        {
            // Each axis grows by 0.05 units per second, so over its five-second life the ball
            // gains about 0.25 in every scale component.
            transform.localScale = new Vector3(transform.localScale.x + Time.deltaTime * 0.05f, transform.localScale.y + Time.deltaTime * 0.05f, transform.localScale.z + Time.deltaTime * 0.05f);
        }

        /// <summary>
        /// Plays the clip on a new emitter object at the ball's position rather than on the ball,
        /// so the sound can outlast the snowball, which is destroyed in the same trigger call.
        /// </summary>
        private void PlayHitSound(AudioClip clip)
        {
            if (soundEmitterPrefab != null && clip != null)
            {
                GameObject emitter = Instantiate(soundEmitterPrefab, transform.position, Quaternion.identity);
                SoundEmitterScript script = emitter.GetComponent<SoundEmitterScript>();
                script.PlaySound(clip);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // Air animals get their own hit effect further down; every other contact spawns the
            // generic splash, removed after 1.5 seconds.
            if (!other.CompareTag("AirAnimal"))
                Destroy(Instantiate(snowball_hit_prefab, transform.position, other.transform.rotation), 1.5f);

            // Destroy takes effect at the end of the frame, so the tag handling below still runs
            // with this object intact.
            Destroy(gameObject);

            if (other.CompareTag("SnowballBooster"))
            {
                SnowballLocationPointer.mainScript.AddScore(25);
                Destroy(other.gameObject);
                PlayHitSound(hit_hard);
            }

            else if (other.CompareTag("Enemy"))
            {
                // The hit collider sits on a child, so state and animation are read from its
                // parent. The dead check stops a second snowball from scoring 10 again during the
                // two seconds before removal.
                if (!other.transform.parent.GetComponent<EnemyScript>().getDead())
                {
                    other.transform.parent.GetComponent<Animator>().SetBool("dead", true);
                    other.transform.parent.GetComponent<Animator>().SetTrigger("killed");
                    other.transform.parent.GetComponent<EnemyScript>().setWalk(false);
                    other.transform.parent.GetComponent<EnemyScript>().setDead();
                    Destroy(other.transform.parent.gameObject, 2f);
                    PlayHitSound(hit_hard);
                    SnowballLocationPointer.mainScript.AddScore(10);     
                }
            }

            else if (other.CompareTag("HatEnemy"))
            {
                // Scores 25 and runs the hat animation only when the parent's getHatOff returns
                // true, then calls setHatOff.
                if (other.transform.parent.GetComponent<EnemyScript>().getHatOff())
                {
                    SnowballLocationPointer.mainScript.AddScore(25);
                    other.transform.parent.GetComponent<Animator>().SetTrigger("shootedHat");
                    other.transform.parent.GetComponent<Animator>().SetBool("hasHat", false);
                    other.transform.parent.GetComponent<EnemyScript>().setHatOff();
                }
            }

            else if (other.CompareTag("HouseLight"))
            {
                other.GetComponent<Light>().enabled = !other.GetComponent<Light>().enabled;

                // The 50-point bonus is shared with HouseSmoke through one static timer. If the
                // last bonus was at 100 s, a hit at 115 s only toggles the light, while a hit at
                // 121 s scores and moves the timer to 121.
                if (Time.time - SnowballMain.bonusTimer > 20)
                {
                    SnowballMain.bonusTimer = Time.time;
                    SnowballLocationPointer.mainScript.AddScore(50);
                }

                PlayHitSound(hit_soft);
            }

            else if (other.CompareTag("HouseSmoke"))
            {
                // Toggling emission leaves existing particles alive; objects without a
                // ParticleSystem still get the bonus check and sound.
                ParticleSystem ps = other.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    var emission = ps.emission;
                    emission.enabled = !emission.enabled;
                }

                if (Time.time - SnowballMain.bonusTimer > 20)
                {
                    SnowballLocationPointer.mainScript.AddScore(50);
                    SnowballMain.bonusTimer = Time.time;
                }

                PlayHitSound(hit_soft);
            }

            else if (other.CompareTag("PineTree"))
            {
                other.GetComponent<Animation>().Play();
                PlayHitSound(hit_hard);
            }

            // As with enemies, an animal already hit scores nothing again during its 2-second death.
            else if (other.CompareTag("Animal") && !other.GetComponent<AnimalScript>().getDead())
            {
                SnowballLocationPointer.mainScript.AddScore(30);
                other.GetComponent<Animator>().SetTrigger("dead");
                other.GetComponent<AnimalScript>().setDead();
                Destroy(other.gameObject, 2f);
                PlayHitSound(hit_hard);
            }

            else if (other.CompareTag("AirAnimal"))
            {
                SnowballLocationPointer.mainScript.AddScore(100);

                Instantiate(airAnimalHit, other.transform.position + new Vector3(0f, 1f, 0f), Quaternion.identity);
                // The stardust trail is detached before the animal is destroyed, so it stops
                // emitting yet keeps its remaining particles visible for three seconds.
                Transform stardust = other.transform.Find("StardustParticleSystem");
                if (stardust)
                {
                    stardust.GetComponent<ParticleSystem>().Stop();
                    stardust.parent = null;
                    Destroy(stardust.gameObject, 3f);
                }

                Destroy(other.gameObject);

                PlayHitSound(hit_soft);
            }
        }
    }
}
