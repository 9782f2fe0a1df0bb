/*
 * Drives one spawned dog. InitializeBeagle picks a random disguise and speed, and Update moves the
 * dog sideways according to a status code. Trigger contacts switch it to fleeing when the ghost
 * touches it, or to howling when it reaches a trunk. The GhostMain found on MainScript is told
 * about scares, howls and escapes, and it calls RunToRight when the scene scrolls. The x scale is
 * flipped whenever the direction reverses, so the sprite faces where it goes, and the object
 * destroys itself once it passes |x| 3.2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;


namespace Games.Ghost
{
    public class GhostBeagleMove : MonoBehaviour
    {
        public GameObject Eyes1;
                public GameObject Eyes2;
        public GameObject Howl;
        public GameObject Cap;
        public GameObject Glasses;
        public GameObject Skate;
        public GameObject Leaves;
        public GameObject Leaves2;
        public GameObject Bush;
        /// <summary>
        /// Found by name in Start; it receives score reports.
        /// </summary>
        GhostMain main_script;
        float howlTime;

        /// <summary>
        /// World units per second, scaled by the status multipliers in Update and reset whenever
        /// the cover or state changes.
        /// </summary>
        float beagleSpeed = 0.25f;
        Vector3 initScale = new Vector3(0,0,0);
        

        /// <summary>
        /// Movement state, one of the constants below; it stays -1 until InitializeBeagle runs.
        /// </summary>
        private int beagleStatus = -1;
        private int FOLLOW = 1;
        private int HOWL = 2;
        private int RUN = 3;
        private int SKATING = 4;
        private int SKATINGRUN = 5;
        
        /// <summary>
        /// Disguise chosen at spawn. SKATE changes speeds and animations; the other covers only
        /// show props.
        /// </summary>
        private int beagleCover = -1;
        private int NOCOVER = 0;
        private int CAP = 1;
        private int LEAVES = 2;
        private int SKATE = 3;
        private int GLASSES = 4;
        private int BUSH = 5;

        /// <summary>
        /// was_scared blocks the escape report. hawled marks that the howl has finished and stops
        /// every later trigger reaction.
        /// </summary>
        private bool was_scared;
        private bool hawled;

        /// <summary>
        /// -1 when spawned left of centre, 1 otherwise. FOLLOW and SKATING move by -side, toward
        /// the centre at first, while RUN and SKATINGRUN move by +side.
        /// </summary>
        private int side = 1;

        /// <summary>
        /// RunToRight clears this, so dogs sent off during a scroll are not reported as escaped.
        /// </summary>
        private bool can_escape = true;

        public Animator animBeagle;

        AudioSource audio1;

        public AudioClip howlClip, barkClip, meowClip;
        public AudioMixerGroup mainMixerGroup;

        void Start()
        {
             
            // Reference scale captured before InitializeBeagle uses it to set the facing.
            initScale = transform.lossyScale;
            InitializeBeagle();
            
            howlTime = 0;

            audio1 = GetComponent<AudioSource>();

            audio1.outputAudioMixerGroup = mainMixerGroup;
            // Needs a GhostMain on an object named MainScript.
            main_script = GameObject.Find("MainScript").GetComponent<GhostMain>();
            
        }

        void Update()
        {
             
            // For example, FOLLOW at 0.25 moves 0.25 units/s, SKATING at 0.5 moves 0.7 units/s,
            // and RUN moves at three times beagleSpeed.
            if(beagleStatus == FOLLOW)
                transform.Translate(- beagleSpeed * Time.deltaTime * side, 0, 0);
            else if(beagleStatus == RUN)
                transform.Translate(3 * beagleSpeed * Time.deltaTime * side, 0, 0);
            else if (beagleStatus == SKATING)
                transform.Translate(-1.4f * beagleSpeed * Time.deltaTime * side, 0, 0);
            else if(beagleStatus == SKATINGRUN)
                transform.Translate(3 * beagleSpeed * Time.deltaTime * side, 0, 0);


            if(beagleStatus == HOWL)
            {
                
                howlTime += Time.deltaTime;
                // After 4.5 s of howling the dog turns back the way it came. hawled is set here,
                // so neither the trunk nor the ghost affects it from then on.
                if(howlTime > 4.5f){
                    
                    hawled = true;
                    // Flipping side reverses FOLLOW and SKATING motion, and the scale flip keeps
                    // the sprite facing the new direction.
                    side *= -1;
                    transform.localScale = new Vector3(-1 * transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    Howl.SetActive(false);

                    if(beagleCover == SKATE)
                    {
                        // A skating dog leaves faster than it arrived: 0.75 instead of 0.5.
                        beagleSpeed = 0.75f;

                        animBeagle.speed = beagleSpeed * 3;
                        ResetTriggers();
                        animBeagle.SetTrigger("Skate");
                        beagleStatus = SKATING;
                    }
                    else
                    {
                        beagleSpeed = 0.25f;

                        animBeagle.speed = beagleSpeed * 6;
                        ResetTriggers();
                        animBeagle.SetTrigger("Follow");
                        beagleStatus = FOLLOW;
                    }
                }
            }

            // Past |x| 3.2 the dog is off screen. It is reported as escaped only if it was never
            // scared and not sent off by RunToRight. It is then destroyed, and GhostMain later
            // purges it from its list.
            if(transform.position.x > 3.2 || transform.position.x < -3.2){
                if (can_escape && !was_scared) {
                    main_script.DogEscaped();
                }
                Destroy(gameObject);
            }
                
        }

        /// <summary>
        /// Toggles between the two eye objects; it is used for the startled look when the dog is
        /// scared.
        /// </summary>
        void SwitchEyes()
        {
            if(Eyes1.activeInHierarchy){
                Eyes1.SetActive(false);
                Eyes2.SetActive(true);
            }
            else{
                Eyes1.SetActive(true);
                Eyes2.SetActive(false);
            }

            
        }

        void OnTriggerEnter2D(Collider2D other)
        {   
            // Fleeing dogs and dogs that have finished howling ignore every trigger. A dog still
            // howling can be scared, because hawled is only set when the howl ends.
            if((beagleStatus != RUN) && (beagleStatus != SKATINGRUN) && !hawled) {
                // stylo na honom
                if(other.gameObject.tag == "Ghost")
                {
                    was_scared = true;
                    // The scare is reported first. Disabling the collider then stops any further
                    // trigger contacts from this dog.
                    main_script.UpdateScore(was_scared);
                    gameObject.GetComponent<BoxCollider2D>().enabled = false;
                    
                    Howl.SetActive(false);

                    SwitchEyes();
                    // Only the scale flips here. RUN moves by +side, so the reversal comes from
                    // the new status, not from side.
                    transform.localScale = new Vector3(-1 * transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    audio1.PlayOneShot(barkClip, 0.4f);
                    
                    // beagleSpeed is kept as it is: the skater uses it in SKATINGRUN, and the
                    // walker moves at three times it in RUN.
                    if(beagleCover == SKATE)
                    {
                        animBeagle.speed = beagleSpeed * 3;
                        ResetTriggers();
                        animBeagle.SetTrigger("Skate");
                        beagleStatus = SKATINGRUN;
                    }
                    else
                    {  
                        animBeagle.speed = beagleSpeed * 4;
                        ResetTriggers();
                        animBeagle.SetTrigger("Run");
                        beagleStatus = RUN;
                    }
                    
                }

                // stylo na strome
                if(other.gameObject.tag == "Trunk")
                {      
                    // On a Trunk contact the dog stops, since HOWL has no movement branch, and it
                    // counts up howlTime until it turns back.
                    animBeagle.speed = 0.5f;
                    ResetTriggers();
                    animBeagle.SetTrigger("Hawl");
                    Howl.SetActive(true);
                    beagleStatus = HOWL;
                    audio1.PlayOneShot(howlClip, 0.7f);
                    audio1.PlayOneShot(meowClip, 1f);

                    main_script.DogHowled();

                }

            }

            

        }

        /// <summary>
        /// Called by GhostMain at a stage change. It sends the dog off to the right at three times
        /// its current speed and disables the escape report.
        /// </summary>
        public void RunToRight(){

            can_escape = false;

            // For example, a walker at 0.25 becomes 0.75 and, in RUN, moves 2.25 units/s.
            beagleSpeed = 3 * beagleSpeed;

            side = 1;

            // Faces right whatever the previous facing was, since side is forced to 1.
            transform.localScale = new Vector3(-1 * initScale.x, transform.localScale.y, transform.localScale.z);
            
            if(beagleCover == SKATE)
            {
                animBeagle.speed = beagleSpeed * 3;
                ResetTriggers();
                animBeagle.SetTrigger("Skate");
                beagleStatus = SKATINGRUN;
            }
            else
            {
                animBeagle.speed = beagleSpeed * 2;
                ResetTriggers();
                animBeagle.SetTrigger("Run");
                beagleStatus = RUN;
            }

            

        }

        void InitializeBeagle()
        {

            // side takes the sign of the spawn x, so FOLLOW's -side motion heads toward the
            // centre.
            if(transform.position.x < 0)
                side = -1;
            else
                side = 1;

            transform.localScale = new Vector3(initScale.x * side, transform.localScale.y, transform.localScale.z);

            Eyes1.SetActive(true);
            Eyes2.SetActive(false);

            Howl.SetActive(false);

            gameObject.GetComponent<BoxCollider2D>().enabled = true;


            
            // Range(0, 7) on ints returns 0 to 6. Both 0 and 1 give NOCOVER, so no cover has a 2
            // in 7 chance and each other cover has 1 in 7.
            switch(Random.Range(0,7))
            {
                    case 1:
                        beagleCover = NOCOVER;
                        break;
                    case 2:
                        beagleCover = CAP;
                        break;
                    case 3:
                        beagleCover = LEAVES;
                        break;
                    case 4:
                        beagleCover = SKATE;
                        break;
                    case 5:
                        beagleCover = BUSH;
                        break;
                    case 6:
                        beagleCover = GLASSES;
                        break;
                    default:
                        beagleCover = NOCOVER;
                        break;
            }

            
            // Every prop is hidden before the chosen one is shown.
            Cap.SetActive(false);
            Glasses.SetActive(false);
            Skate.SetActive(false);
            Leaves.SetActive(false);
            Leaves2.SetActive(false);
            Bush.SetActive(false);

            
            // Skaters start at 0.5, twice a walker's 0.25. Every other cover walks at 0.25 with
            // the Follow animation.
            if(beagleCover == SKATE)
            {
                Skate.SetActive(true);

                beagleSpeed = 0.5f;

                animBeagle.speed = beagleSpeed * 3;
                ResetTriggers();
                animBeagle.SetTrigger("Skate");
                beagleStatus = SKATING;
            }
            else if(beagleCover == CAP)
            {
                Cap.SetActive(true);

                beagleSpeed = 0.25f;

                animBeagle.speed = beagleSpeed * 6;
                ResetTriggers();
                animBeagle.SetTrigger("Follow");
                beagleStatus = FOLLOW;
            }
            else if(beagleCover == GLASSES)
            {
                Glasses.SetActive(true);

                beagleSpeed = 0.25f;

                animBeagle.speed = beagleSpeed * 6;
                ResetTriggers();
                animBeagle.SetTrigger("Follow");
                beagleStatus = FOLLOW;
            }
            else if(beagleCover == LEAVES)
            {
                Leaves.SetActive(true);
                Leaves2.SetActive(true);

                beagleSpeed = 0.25f;

                animBeagle.speed = beagleSpeed * 6;
                ResetTriggers();
                animBeagle.SetTrigger("Follow");
                beagleStatus = FOLLOW;
            }
            else if(beagleCover == BUSH)
            {
                Bush.SetActive(true);

                beagleSpeed = 0.25f;

                animBeagle.speed = beagleSpeed * 6;
                ResetTriggers();
                animBeagle.SetTrigger("Follow");
                beagleStatus = FOLLOW;
            }                               
            else
            {
                beagleSpeed = 0.25f;

                animBeagle.speed = beagleSpeed * 6;
                ResetTriggers();
                animBeagle.SetTrigger("Follow");
                beagleStatus = FOLLOW;
            }

        }

        /// <summary>
        /// Clears every trigger so that a pending one cannot fire after the next SetTrigger picks a
        /// new state.
        /// </summary>
        void ResetTriggers()
        {
            animBeagle.ResetTrigger("Idle");
            animBeagle.ResetTrigger("Follow");
            animBeagle.ResetTrigger("Run");
            animBeagle.ResetTrigger("Skate");
            animBeagle.ResetTrigger("Hawl");
        }


    }
}
