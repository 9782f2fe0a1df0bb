/*
 * Runs a photo game in which a random picture sits under fog. On wake it reads the difficulty and
 * the picture category, shows a first picture from that category, sets optional side boundary
 * lines and asks FogSpawner to cover the picture with fog. Difficulty sets the fog parameters and
 * the horizontal limit, which is passed to the player, the photo camera and the lines. Pictures
 * are drawn without repeats until the whole category has been shown. Each round, SpawnFog chooses
 * the next picture and re-spawns fog, and NextImage later puts that picture on the background, so
 * SpawnFog must run before NextImage for the picture to change.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Games.Fog {
    public class FogMainScript : AbstractGameController {
        
        [SerializeField] private SpriteRenderer backgroundImage;
        [SerializeField] private FogSpawner fogSpawner;
        [SerializeField] private FogPhotoCamera photoCamera;
        [SerializeField] private GameObject pressurePad;
        [SerializeField] private FogPlayer player;
 
        /// <summary>
        /// Starting values that Awake replaces for each known difficulty; they last only through
        /// the error branch of its switch.
        /// </summary>
        private int numOfSlices = 4;
        private float forceSize = 1f;
        private float lifetime = 3f;
        private float startSize = 1f;
        private int prewarmCycles = 10;
        /// <summary>
        /// Zero or below means no horizontal limit, and SetLineLimits then leaves the player, the
        /// camera and the lines untouched.
        /// </summary>
        private float limitPosition = -1f;
        private string listName = "";
 
        //Random content
        private List<string> chosenList;
        /// <summary>
        /// One flag per entry of chosenList, set once that picture has been picked; unshownPictures
        /// counts the flags that are still false.
        /// </summary>
        private bool[] alreadyShownPictures;
        private int unshownPictures;
        private float circleRadious;
        private Sprite picture;
 
        private GameObject leftLine, rightLine;
        private Color32 simpleLineColor =
            new Color32(238, 238, 238, 255); //EEEEEE in hexadecimal, can be seen in Assets/Images/Lines Material
 
        /// <summary>
        /// difficulty and setting2 are read first because both the settings switch and SetImagePool
        /// depend on them.
        /// </summary>
        private void Awake() {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            setting2 = Control.LocationPointer.scenarioLoader.GetCurrentSetting2(); //Loads category of pictures
            
            // The first two children of this object are taken as the left and right boundary
            // lines, so they must stay first in the child order.
            leftLine = transform.GetChild(0).gameObject;
            rightLine = transform.GetChild(1).gameObject;
            
            //Game settings
            switch (difficulty) {
                // Easy uses no side limit (-1), so its lines never show. Medium and Hard raise the
                // slice count and lifetime, lower the force, start size and circle radius, and
                // narrow the play area to 2.1 and then 1.9.
                case Difficulty.Easy:
                    numOfSlices = 4;
                    forceSize = 1f;
                    lifetime = 3f;
                    startSize = 4f;
                    prewarmCycles = 30;
                    
                    limitPosition = -1f;
                    circleRadious = 0.0625f;
                    break;
                case Difficulty.Medium:
                    numOfSlices = 8;
                    forceSize = 0.5f;
                    lifetime = 4f;
                    startSize = 3f;
                    prewarmCycles = 30;
                    
                    limitPosition = 2.1f;
                    circleRadious = 0.05f;
                    break;
                case Difficulty.Hard:
                    numOfSlices = 12;
                    forceSize = 0.25f;
                    lifetime = 4.5f;
                    startSize = 2f;
                    prewarmCycles = 30;
                    
                    limitPosition = 1.9f;
                    circleRadious = 0.03125f;
                    break;
                default: UnityEngine.Debug.LogError(difficulty.ToString() + " value isn't a valid difficulty.");
                    break;
            }
            
            SetImagePool();
            SetLineLimits(limitPosition);
            // This first fog covers the picture that SetImagePool has already put on the
            // background.
            fogSpawner.SpawnFog(numOfSlices, forceSize, lifetime, startSize, prewarmCycles, 
                limitPosition, circleRadious);
            
            SetupGameUI();
        }

        /// <summary>
        /// In joint device mode the lines placed in Awake are hidden and the limit is cleared, so
        /// later ShowLines calls do nothing and later SpawnFog rounds pass -1 to the spawner; the
        /// limits already given to the player and camera in Awake are not undone here.
        /// </summary>
        private void Start() {
            Debug.Log(Control.LocationPointer.handMovementScript.deviceModeValue);
            if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode) {
                HideLines();
                limitPosition = -1f;
            }
        }
 
        /// <summary>
        /// setting2 chooses the category by setting both the Resources subfolder prefix and the
        /// list of file names from that folder; the no-repeat tracking is then sized to the new
        /// list and a first picture is shown.
        /// </summary>
        private void SetImagePool() {
            switch (setting2) {
                case 0: //Food
                    listName = "Food_1080/";
                    chosenList = Control.LocationPointer.resourceLoader.FoodImages;

                    break;
                
                case 1: //Places
                    listName = "Places_1080/";
                    chosenList = Control.LocationPointer.resourceLoader.PlacesImages;

                    break;
                
                case 2: //Machines
                    listName = "Machines_1080/";
                    chosenList = Control.LocationPointer.resourceLoader.MachineImages;

                    break;

                case 3: //Nature
                    listName = "Nature_1080/";
                    chosenList = Control.LocationPointer.resourceLoader.NatureImages;
                    
                    break;

                case 4: //People
                    listName = "People_1080/";
                    chosenList = Control.LocationPointer.resourceLoader.PeopleImages;
                    
                    break;

                case 5: //Sports
                    listName = "Sports_1080/";
                    chosenList = Control.LocationPointer.resourceLoader.SportsImages;
                    
                    break;

                default: Debug.LogError(setting2 + " is not a correct value.");
                    break;
            }
            
            unshownPictures = chosenList.Count;
            alreadyShownPictures = new bool[unshownPictures];
            
            picture = GetRandomPicture();
            backgroundImage.sprite = picture;
        }
        
        private void SetLineLimits(float position) {
 
            // Example: Medium passes 2.1, which moves the left line to x = 2.1 and the right line
            // to x = -2.1, keeping their y and z; Easy passes -1 and returns here.
            if (position <= 0f) {
                return;
            }

            player.AllowXmovement(position);
            photoCamera.SetXLimit(position);
 
            Vector3 temp = leftLine.transform.position;
            leftLine.transform.position = new Vector3(position, temp.y, temp.z);
            temp = rightLine.transform.position;
            rightLine.transform.position = new Vector3(-position, temp.y, temp.z);
            ShowLines();
        }

        /// <summary>
        /// Does nothing unless a positive limit is active, so once Start clears the limit in joint
        /// mode the lines stay hidden.
        /// </summary>
        public void ShowLines() {
            if (limitPosition > 0f) {
                leftLine.SetActive(true);
                rightLine.SetActive(true);
            }
        }

        public void HideLines() {
            leftLine.SetActive(false);
            rightLine.SetActive(false);
        }
 
        /// <summary>
        /// Picks uniformly among the pictures not yet shown: r is a rank among the unshown entries,
        /// and the loop walks the flags, counting only false ones, until it reaches that rank.
        /// Example with four pictures and flags [false, true, false, false]: unshownPictures is 3,
        /// and r = 1 skips index 0, passes the shown index 1 and picks index 2.
        /// </summary>
        private Sprite GetRandomPicture() {

            // When every picture has been shown, all flags are cleared and a new cycle starts over
            // the full list.
            if (unshownPictures <= 0) {
                unshownPictures = alreadyShownPictures.Length;
                alreadyShownPictures = new bool[unshownPictures];
            }
            
            int r = UnityEngine.Random.Range(0, unshownPictures);
            unshownPictures--;
 
            int i = -1;
            for (int j = 0; j < alreadyShownPictures.Length; j++) {
                if (!alreadyShownPictures[j]) {
                    if (r == 0) {
                        alreadyShownPictures[j] = true;
                        i = j;
                        break;
                    }
 
                    r--;
                }
            }
 
            if (i == -1) {
                UnityEngine.Debug.LogError("Image was not selected.");
            }
            
            // The Resources path is Images/EquioPhotos, then the category folder from listName,
            // then the chosen file name.
            return Resources.Load<Sprite>("Images/EquioPhotos/" + listName + chosenList[i]);
        }
 
        /// <summary>
        /// Only stores the next picture; the background changes when NextImage is called. After
        /// clipLength seconds the pressure pad object is deactivated.
        /// </summary>
        public System.Collections.IEnumerator SpawnFog(float clipLength) {
            //Replace the picture under the fog
            picture = GetRandomPicture();
            
            //Place the fog
            fogSpawner.SpawnFog(numOfSlices, forceSize, lifetime, startSize, prewarmCycles, 
                limitPosition, circleRadious);

            //Wait until the current photo is spawned
            yield return new WaitForSeconds(clipLength);
            pressurePad.SetActive(false);
        }
        
        /// <summary>
        /// Shows the picture chosen by the last SpawnFog or SetImagePool call and starts the
        /// player's Activate coroutine on this component.
        /// </summary>
        public void NextImage() {
            backgroundImage.sprite = picture;
            StartCoroutine(player.Activate());
        }
    }
}
