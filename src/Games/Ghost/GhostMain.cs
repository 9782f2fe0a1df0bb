/*
 * Runs the ghost game. Each frame it places a crosshair from hand tracking or keyboard axes,
 * glides the ghost toward it, spawns dogs on a timer, and moves through three scenario stages.
 * Every LEVEL_TIME seconds LevelTimerUpdate moves to the next stage. That starts a background
 * scroll and sends every live dog running right, and spawning pauses until the scroll snaps into
 * place. Dogs report back through UpdateScore, DogHowled and DogEscaped, and only scared dogs earn
 * points. Near the end of the set time in stage three, the cat is sent home once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

namespace Games.Ghost
{
	public class GhostMain : AbstractGameController
    {
        public GameObject Background;
        public GameObject Crosshair;
        public GameObject Ghost;

        public GameObject Beagle;

        public Animator animCat;
        public Animator animGhost;

        public GhostCatMove cat_script;

        /// <summary>
        /// Scale from the filtered hand position to world units; for example, a hand x of 0.8 maps
        /// to 2.0 before clamping.
        /// </summary>
        private float _gainMultiplier = 2.5f;
        // Clamping constats for normal mode
        private float _limitX = 2.5f;
        /// <summary>
        /// Fallback clamp limits; SetUpLimits replaces both when a main camera exists.
        /// </summary>
        private float _limitY = 1.4f;

        /// <summary>
        /// Spawned dogs. An entry becomes null once its dog destroys itself, and such entries are
        /// purged before each spawn check.
        /// </summary>
        private List<GameObject> Beagles = new List<GameObject>();
        /// <summary>
        /// Countdown in seconds to the next spawn check, reset to 1.5 after each check.
        /// </summary>
        private float beagle_delta_time = 1.5f;

        private Vector2 ghostDelta = new Vector2(0,0);
        private Vector2 ghostTranslate = new Vector2(0,0);
        private Vector3 ghostInitScale = new Vector3(0,0,0);

        private float ghostSpeed = 0.4f;
        private float cursor_max_speed = 5;

        private float level_timer;
        /// <summary>
        /// Seconds per scenario stage; SetSettings derives it from the session length.
        /// </summary>
        private float LEVEL_TIME = 20f;

        private float background_speed = 1.5f;
        private int background_image = 1;

        private bool moving_background;

        private bool game_finished;



        /// <summary>
        /// Most dogs alive at once, set from the difficulty in SetDifficulty.
        /// </summary>
        private int MAX_NUMBER_OF_DOGS = 2;
        /// <summary>
        /// Scenario stage, from 1 to 3. Stage 3 lowers the spawn height on the left and enables the
        /// closing cat walk.
        /// </summary>
        private int _scenarioLevel = 1;

        private int all_dogs;
        private int scared_dogs;
        private int dogs_howled;
        private int missed_dogs;

        private bool _keyboardMode;

        private float _elapsedTime;

        private void Awake()
        {
            // Read in Awake so the difficulty is known before Start calls SetDifficulty.
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
        }
        public override void SetSettings(int duration, Control.ScenarioLoader loader)
        {

            base.SetSettings(duration, loader);

            // Each of the three stages gets a third of the session, with a 30 second floor. A
            // setTime of 120 gives 40; one of 60 gives 20, which is raised to 30.
            LEVEL_TIME = setTime/3;

            if (LEVEL_TIME < 30)
                LEVEL_TIME = 30;

        }

        void Start()
        {

           
            SetupGameUI();
            _scenarioLevel = 1;

            SetDifficulty();
            // Uses the crosshair's current z and sprite to compute clamps at the screen edges.
            SetUpLimits();

            // Reference scale; the ghost is flipped by negating its x.
            ghostInitScale = Ghost.transform.lossyScale;


            animGhost.SetBool("Eyes", false);
        }

        void Update()
		{
            _elapsedTime += Time.deltaTime;

            // Stage switching runs before movement, so a scroll started in this frame also blocks
            // spawning in this frame.
            LevelTimerUpdate();

            // POHYB CIEüA
            if (_keyboardMode)
            {
                // The target sits 1.2 units along the input axes. MoveTowards caps travel at
                // cursor_max_speed units per second, so the crosshair glides rather than jumps.
                Vector3 target = Crosshair.transform.position + new Vector3(1.2f * InputHelper.GetAxis("Horizontal"), 1.2f * InputHelper.GetAxis("Vertical"), 0);

                // Determine the maximum distance the crosshair can move towards the target in one frame
                float maxDistance = cursor_max_speed * Time.deltaTime;

                // Move the crosshair towards the target
                Crosshair.transform.position = Vector3.MoveTowards(Crosshair.transform.position, target, maxDistance);
            }
            else
            {
                // Mapping the hand position to the crosshair position
                float posX = Control.LocationPointer.handMovementScript.filteredPosition.x * _gainMultiplier;
                float posY = Control.LocationPointer.handMovementScript.filteredPosition.y * _gainMultiplier;


                // Clamping
                if (posX > _limitX)
                {
                    // For example, a hand x of 1.2 gives 3.0, which is cut to a limit of 2.5.
                    posX = _limitX;
                }
                else if (posX < -_limitX)
                {
                    posX = -_limitX;
                }

                if (posY > _limitY)
                {
                    posY = _limitY;
                }
                else if (posY < -_limitY)
                {
                    posY = -_limitY;
                }


                // Update the crosshair position
                Crosshair.transform.position = new Vector3(posX, posY, Crosshair.transform.position.z);
            }


            // POHYB DUCHA
            ghostDelta = new Vector2(Crosshair.transform.position.x - Ghost.transform.position.x, Crosshair.transform.position.y - Ghost.transform.position.y);

            // Unit vector toward the crosshair. It is used only when the distance exceeds 0.05, so
            // the ghost stops within 0.05 units of the crosshair.
            ghostTranslate = ghostDelta / ghostDelta.magnitude;

            if(ghostDelta.magnitude > 0.05f)
            {
                // Moves ghostSpeed units per second, which is 1 after SetDifficulty.
                ghostTranslate *= ghostSpeed * Time.deltaTime;
                        
                Ghost.transform.Translate(ghostTranslate.x, ghostTranslate.y, 0);

                // Faces the direction of horizontal travel by setting the sign of the x scale from
                // the stored initial scale.
                if(ghostTranslate.x > 0)
                   Ghost.transform.localScale = new Vector3(ghostInitScale.x, Ghost.transform.localScale.y, Ghost.transform.localScale.z);
                else
                   Ghost.transform.localScale = new Vector3(-1 * ghostInitScale.x, Ghost.transform.localScale.y, Ghost.transform.localScale.z);                 
            }


            // POHYB PSÍKOV
            beagle_delta_time -= Time.deltaTime;
            // No dogs spawn while the background scrolls between stages.
            if(beagle_delta_time < 0 && !moving_background)
            {
                
                // Test for any beagles that have been destroyed...
                for (int b = Beagles.Count - 1; b >= 0; b--)
                {
                    // A destroyed Unity object compares equal to null, so this finds dogs that
                    // have left the screen. Looping backwards keeps the indices valid while
                    // removing.
                    if(Beagles[b] == null)
                    {
                        Beagles.RemoveAt(b);
                    }
                }

                // At most one dog is added per 1.5 s check, until MAX_NUMBER_OF_DOGS are alive.
                if(Beagles.Count < MAX_NUMBER_OF_DOGS)
                    NewBeagle();
                
                
                beagle_delta_time = 1.5f;

            }
                

            // Scrolls right at 1.5 units/s until the next stop, then snaps exactly to it and lets
            // the cat stop.
            if(moving_background)
            {
                Background.transform.Translate(background_speed * Time.deltaTime, 0, 0);


                // The stage 2 stop is x = 0 and the stage 3 stop is x = 5.4; background_image
                // records which stop comes next.
                if(background_image == 1 && Background.transform.position.x > 0 )
                {
                    Background.transform.position = new Vector3(0f, 0, 0);
                    moving_background = false;
                    animCat.SetTrigger("Stop");
                    background_image = 2;
                }
                    
                else if (background_image == 2 && Background.transform.position.x > 5.4f)
                {
                    Background.transform.position = new Vector3(5.4f, 0, 0);
                    moving_background = false;
                    animCat.SetTrigger("Stop");
                    background_image = 3;
                }
                    
                
            }
            

            // Three seconds before the session ends in stage 3, the cat is sent home;
            // game_finished makes this fire only once.
            if(_elapsedTime > setTime - 3 && _scenarioLevel == 3 && !game_finished)
            {
                cat_script.CatGotoHouse();
                animCat.SetTrigger("Run");
                game_finished = true;
            }

        }

        private void NewBeagle()
        {
            // Range(0, 2) on ints returns 0 or 1, so side ends as -1 or 1.
            int side = UnityEngine.Random.Range(0, 2);
            if(side == 0)
                side = -1;
            else if(side > 1)
                side = 1;
            
            Vector3 position;
            // Dogs spawn at x = ±3, inside the ±3.2 bound where they destroy themselves. In stage
            // 3, dogs on the left spawn only in the lower half, with y from -1 to 0.
            if(_scenarioLevel == 3 && side == -1)
                position = new Vector3(3*side, UnityEngine.Random.Range(-1.0f, 0.0f), 0);
            else
                position = new Vector3(3*side, UnityEngine.Random.Range(-1.0f, 1.0f), 0);

            // Each dog is parented under this controller's transform.
            Beagles.Add(Instantiate(Beagle, position, Quaternion.identity, gameObject.transform));
        }

        private void SetUpLimits()
        {
            // Get main camera
            Camera cam = Camera.main;

            // Without a main camera the fallback limits stay in place.
            if (cam == null)
            {
                return;
            }

            // This z-position of the crosshair from table camera
            float zPosition = Crosshair.transform.position.z - cam.transform.position.z;

            // The size of the crosshair
            Vector2 crosshairSize = Vector2.zero;
            SpriteRenderer crosshairSpriteRenderer = Crosshair.GetComponentInChildren<SpriteRenderer>();
            if (Crosshair != null && crosshairSpriteRenderer != null)
            {
                // Half-size of the crosshair sprite, subtracted below so that the whole sprite
                // stays inside the view.
                crosshairSize = crosshairSpriteRenderer.bounds.extents;
            }

            // Absolute limits of the screen
            Vector3 cornerLimitsScreenSpace = cam.ViewportToWorldPoint(new Vector3(1f, 1f, zPosition));

            // Limits for normal mode
            _limitX = Mathf.Abs(cornerLimitsScreenSpace.x) - crosshairSize.x;
            // Both limits are symmetric about the origin. They come from the top-right viewport
            // corner at the crosshair's depth, minus the sprite's half-size.
            _limitY = Mathf.Abs(cornerLimitsScreenSpace.y) - crosshairSize.y;
            

        }



        /// <summary>
        /// Every reported dog is counted in all_dogs; only a scare adds points, 30 each.
        /// </summary>
        public void UpdateScore(bool scared)
        {

            all_dogs += 1;

            if(scared)
                scared_dogs += 1;

            if(scared)
                AddScore(30);

        }

        /// <summary>
        /// A dog that reached a trunk counts as a reported dog, with no points.
        /// </summary>
        public void DogHowled()
        {

            dogs_howled += 1;

            UpdateScore(false);

        }

        /// <summary>
        /// Called by a dog that leaves the screen unscared while its escape still counts; it earns
        /// no points.
        /// </summary>
        public void DogEscaped()
        {

            missed_dogs += 1;

            UpdateScore(false);
            
        }



        private void SetDifficulty()
        {

            // Ghost speed is 1 unit/s at every difficulty. Only the dog cap changes: 2 for Easy, 3
            // for Medium, 4 for Hard.
            ghostSpeed = 1f;
            
            if (difficulty == Difficulty.Easy)
            {
                MAX_NUMBER_OF_DOGS = 2;
            }
            else if (difficulty == Difficulty.Medium)
            {
                MAX_NUMBER_OF_DOGS = 3;
            }
            else if (difficulty == Difficulty.Hard)
            {
                MAX_NUMBER_OF_DOGS = 4;
            }
            
        }




        /// <summary>
        /// Advances the stage each time level_timer passes LEVEL_TIME. After stage 3 the timer
        /// keeps resetting but nothing else changes.
        /// </summary>
        private void LevelTimerUpdate()
        {
            bool switching_scenario = false;
            level_timer += Time.deltaTime;

            if(level_timer > LEVEL_TIME)
            {
                level_timer = 0;
                
                

                if(_scenarioLevel < 3)
                {
                    _scenarioLevel++;
                    switching_scenario = true;
                }
            
                
            }

             
            if(switching_scenario)
            {

                MoveBackground();
            }


        }

        /// <summary>
        /// Starts a stage change: the background scroll in Update, the cat's run animation, and
        /// every live dog running right. RunToRight also stops those dogs from counting as escaped.
        /// </summary>
        private void MoveBackground()
        {
            

            moving_background = true;

            // ZMENA ZVIERAT
            animCat.SetTrigger("Run");

            for (int b = Beagles.Count - 1; b >= 0; b--)
            {
                if(Beagles[b] != null)
                {
                    Beagles[b].GetComponent<GhostBeagleMove>().RunToRight();
                }
            
            }

        }

    }
}
