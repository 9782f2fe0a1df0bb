/*
 * Steers the player car sideways and handles what it hits. Each frame MoveRacer takes a target x,
 * updated only while grounded, from the keyboard axis or the hand-tracking device. It smooths the
 * car's offset from that target with a ten-sample moving average, moves toward it, and leans and
 * animates the car by the smoothed offset. Collisions land the car and remove obstacles and coins
 * through spawn_script. Ramp triggers score, launch the car and clear grounded until the ground is
 * touched again, and camera triggers are passed to RacerCameraMovement.
 */
using System;
using Control;
using UnityEngine;

namespace Games.Racer
{
    public class RacerPlayerMovement : MonoBehaviour
    {
        private bool startLanding = true;
        [SerializeField] private float _gainMultiplier = 13.5f;
        [SerializeField] private AudioClip crash_sound;
        [SerializeField] private AudioClip coin_sound;
        [SerializeField] private AudioClip jumpSound;

        public RacerSpawnObjects spawn_script;
        public GameObject mainCamera;
        public GameObject[] boomClouds;
        public GameObject MainScript;
        [SerializeField] private bool grounded;
        [SerializeField] private Animator anim;

        private AudioSource audio1;
        private float jumpForce;
        /// <summary>
        /// Wheel height recorded on the first landing and reused for every later landing.
        /// </summary>
        private float stationizedWheelsY = 0f;
        private GameObject currentBoomCloud;
        private float x_max_speed = 25;
        private float currentXPos = 0f;
        private float deltaPos = 0f;
        private float f_deltaPos = 0f;
        private float deltaAngle = 0f;
        private float currentYPos = 0f;
        
        // filter variables
        private int sizeFilter = 10;
        private float[] filter;
        float filterSum = 0.0f;
        int posFilter = 0, qSamples = 0;

        [SerializeField] private GameObject frontWheels, backWheels;

        private bool _keyboardMode = false;

        private void Awake()
        {
            audio1 = GetComponent<AudioSource>();
            // Wheels start 0.4 lower, matching the drop on a ramp jump; SetGrounded lifts them on
            // landing.
            frontWheels.transform.position -= new Vector3(0, 0.4f, 0);
            backWheels.transform.position -= new Vector3(0, 0.4f, 0);
            jumpForce = 10;
        }

        private void Update()
        {
            MoveCloud();
            MoveRacer();
        }

        private void MoveCloud()
        {
            if (currentBoomCloud != null)
            {
                // Pushes the cloud back 0.5 units per frame until its timed destruction.
                currentBoomCloud.transform.position -= new Vector3(0, 0, 0.5f);
            }
        }

        private void MoveRacer()
        {
            // The target x is only updated on the ground, so during a jump the car keeps heading
            // for the last target.
            if (grounded)
            {
                if (_keyboardMode)
                {
                    // The axis value is added every frame, so holding a key keeps sliding the
                    // target, which is kept within ±13.5.
                    currentXPos += InputHelper.GetAxis("Horizontal");
                    if (currentXPos > 13.5f)
                    {
                        currentXPos = 13.5f;
                    }

                    if (currentXPos < -13.5f)
                    {
                        currentXPos = -13.5f;
                    }
                }
                else
                {
                    float v = 0.0f;
                    if (LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
                    {
                        v = LocationPointer.handMovementScript.GetHorizontalRotation();
                    }
                    else
                    {
                        v = LocationPointer.handMovementScript.filteredPosition.x;
                    }
                    // The device value is scaled by the gain, e.g. 0.5 × 13.5 = 6.75; unlike
                    // keyboard mode, it is not clamped here.
                    currentXPos = v * _gainMultiplier;
                }
            }

            // Positive when the car's x exceeds the target, so the car then moves toward lower x,
            // and the reverse when negative.
            deltaPos = transform.position.x - currentXPos;

            f_deltaPos = MovAverage(deltaPos);

            // A ±0.02 dead band on the smoothed offset stops jitter, and the position checks stop
            // further outward movement beyond ±13.5.
            if ((f_deltaPos < -0.02f && transform.position.x <= 13.5f) || (f_deltaPos > 0.02f && transform.position.x >= -13.5f))
            {
                // Caps sideways speed at 25 units per second.
                float move_gain = x_max_speed * Time.deltaTime;

                transform.position = Vector3.MoveTowards(transform.position, new Vector3(currentXPos, transform.position.y, transform.position.z),move_gain);
            }

            RotateCar();

            // Called every frame so the spawner keeps easing platform speed back toward its
            // average.
            spawn_script.SetSpeed(currentYPos);

            if (transform.position.y < 1.6f)
            {
                transform.position = new Vector3(transform.position.x, 1.6f, transform.position.z);
            }
        }

        private void RotateCar()
        {
            // The lean is 30 per unit of smoothed offset, clamped to ±15 degrees: an offset of 0.3
            // gives 9, a yaw of −99, and the DrivesLeft animation, since 9 exceeds 4.
            deltaAngle = f_deltaPos * 30f;
            if (deltaAngle > 15)
            {
                deltaAngle = 15;
            }
            else if (deltaAngle < -15)
            {
                deltaAngle = -15;
            }
            transform.rotation = Quaternion.Euler(0, -90 - deltaAngle, 0);

            if (deltaAngle > 4)
            {
                anim.SetBool("DrivesRight", false);
                anim.SetBool("DrivesLeft", true);
            }
            else if (deltaAngle < -4)
            {
                anim.SetBool("DrivesRight", true);
                anim.SetBool("DrivesLeft", false);
            }
            else
            {
                anim.SetBool("DrivesLeft", false);
                anim.SetBool("DrivesRight", false);
            }
        }


        private void OnCollisionEnter(Collision coll)
        {
            switch (coll.gameObject.tag)
            {
                case "Ground":
                    if (!grounded)
                    {
                        SetGrounded();
                    }
                    break;

                case "Obstacle":
                    ObjectCollision(coll);
                    break;

                case "Coin":
                    PickUpCoin(coll);
                    break;

                default:
                    Debug.Log($"Object with tag {coll.gameObject.tag} was hit.");
                    break;
            }
        }

        private void PickUpCoin(Collision coll)
        {
            Destroy(coll.gameObject);
            spawn_script.CoinPickedUp();
            audio1.PlayOneShot(coin_sound, 1f);
        }

        private void ObjectCollision(Collision coll)
        {
            Destroy(coll.gameObject);
            spawn_script.TemporaryReduceSpeed();
            // The cloud is chosen at random, placed 4 up and 5 ahead in z, turned −90 about x, and
            // destroyed after 0.7 s.
            currentBoomCloud = Instantiate(boomClouds[UnityEngine.Random.Range(0, boomClouds.Length)],
                transform.position + new Vector3(0f, 4f, 5f),
                Quaternion.identity * Quaternion.Euler(-90f, 0.0f, 0.0f));

            Destroy(currentBoomCloud, 0.7f);
            audio1.PlayOneShot(crash_sound, 1f);
        }

        private void SetGrounded()
        {
            grounded = true;

            // Only the first landing records the wheel height, 0.25 above where the wheels are at
            // that moment.
            if (startLanding)
            {
                stationizedWheelsY = frontWheels.transform.position.y + 0.25f;
                startLanding = false;
            }
            frontWheels.transform.position = new Vector3(frontWheels.transform.position.x, stationizedWheelsY, frontWheels.transform.position.z);
            backWheels.transform.position = new Vector3(backWheels.transform.position.x, stationizedWheelsY, backWheels.transform.position.z);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "LowerCamera")
            {
                mainCamera.GetComponent<RacerCameraMovement>().LowerCamera();
            }
            else if (other.gameObject.tag == "NormalizeCamera")
            {
                mainCamera.GetComponent<RacerCameraMovement>().NormalizeCamera();
            }
            else if (other.gameObject.tag == "RaiseCamera")
            {
                mainCamera.GetComponent<RacerCameraMovement>().RaiseCamera();
            }
            else if (other.gameObject.tag == "Ramp" && grounded)
            {
                RacerLocationPointer.mainScript.AddScore(100);
                // The force is divided by fixedDeltaTime so that one physics step's push adds up
                // to an impulse of jumpForce.
                Vector3 forceDirectionAdjustment = transform.up * jumpForce / Time.fixedDeltaTime;
                GetComponent<Rigidbody>().AddForce(forceDirectionAdjustment);
                frontWheels.transform.position -= new Vector3(0, 0.4f, 0);
                backWheels.transform.position -= new Vector3(0, 0.4f, 0);
                // Cleared so the ramp cannot fire again and steering stays frozen until the ground
                // is hit.
                grounded = false;
                audio1.PlayOneShot(jumpSound, 1f);
            }
        }

        private void OnCollisionExit(Collision coll)
        {
            if (coll.gameObject.name == "Ground")
            {
                grounded = false;
            }
        }

        /// <summary>
        /// Running mean over up to sizeFilter samples: filterSum drops the value being overwritten,
        /// and qSamples counts filled slots up to 10. Samples 2 then 4 give 2 and then 6/2 = 3;
        /// from the eleventh sample on, the oldest one falls out.
        /// </summary>
        private float MovAverage(float sample)
        {
            if (qSamples == 0)
            {
                filter = new float[sizeFilter];
            }
            filterSum += sample - filter[posFilter];
            filter[posFilter++] = sample;
            if (posFilter > qSamples)
            {
                qSamples = posFilter;
            }
            posFilter = posFilter % sizeFilter;
            return filterSum / qSamples;
        }
    }
}
