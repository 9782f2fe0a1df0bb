/*
 * Controls the lights game. Awake reads the difficulty and image category, turns the difficulty
 * into slice count, vertical limit and circle radius, picks the first picture and places the
 * boundary lines, so that Start can slice that picture. Pictures are drawn from the chosen
 * category without repeats until all have been used, after which the pool refills. NextImage,
 * started by the photo camera after a shot, slices a new picture, waits three seconds and then
 * restores the background, lines and player.
 */
using Control;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Lights
{
    public class LightsMain : AbstractGameController
    {


        [SerializeField] private SpriteRenderer backgroundImage;
        [SerializeField] private LightsImageSlicer imageSlicer;
        [SerializeField] private GameObject pressurePad;
        [SerializeField] private LightsPlayer playerScript;
        [SerializeField] private LightsPhotoCamera photoCamera;

        private int numOfSlices = 8;
        private float limitPosition = -1f;

        private string listName = "";

        private GameObject upperLine;
        private GameObject lowerLine;

        private bool[] alreadyShownPictures;

        private int unshownPictures;

        private float circleRadious;

        private List<string> chosenList;

        private Sprite picture;

        private void Awake()
        {
            // difficulty and setting2 must be read before the switch and SetImagePool below, which
            // depend on them.
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            setting2 = LocationPointer.scenarioLoader.GetCurrentSetting2();

            // Relies on the first two children being the upper and lower boundary lines.
            upperLine = transform.GetChild(0).gameObject;
            lowerLine = transform.GetChild(1).gameObject;

            switch (difficulty)
            {
                case Difficulty.Easy:
                    numOfSlices = 4;
                    limitPosition = 1.75f;
                    circleRadious = 0.05f;

                    break;
                case Difficulty.Medium:
                    numOfSlices = 8;
                    limitPosition = 1.75f;
                    circleRadious = 0.05f;
                    break;
                // Hard uses 12 slices, a narrower vertical band and a smaller circle.
                case Difficulty.Hard:
                    numOfSlices = 12;
                    limitPosition = 1.38f;
                    circleRadious = 0.03125f;
                    break;
                default:
                    Debug.LogError($"{difficulty.ToString()} isn't a valid difficulty.");
                    break;
            }

            // Sets picture, which Start needs, so it has to run in Awake.
            SetImagePool();
            SetLineLimits(limitPosition);

           

        }

        private void Start()
        {
            SetupGameUI();
            imageSlicer.SliceImage(numOfSlices, picture.texture, limitPosition, circleRadious, this);
        }

        private void SetImagePool()
        {

            // Each value 0 to 5 selects both a Resources folder prefix and the matching list of
            // file names.
            switch (setting2)
            {
                case 0:
                    listName = "Food_1080/";
                    chosenList = LocationPointer.resourceLoader.FoodImages;
                    break;
                case 1:
                    listName = "Places_1080/";
                    chosenList = LocationPointer.resourceLoader.PlacesImages;
                    break;
                case 2:
                    listName = "Machines_1080/";
                    chosenList = LocationPointer.resourceLoader.MachineImages;
                    break;
                case 3:
                    listName = "Nature_1080/";
                    chosenList = LocationPointer.resourceLoader.NatureImages;
                    break;
                case 4:
                    listName = "People_1080/";
                    chosenList = LocationPointer.resourceLoader.PeopleImages;
                    break;
                case 5:
                    listName = "Sports_1080/";
                    chosenList = LocationPointer.resourceLoader.SportsImages;
                    break;
                default:
                    Debug.LogError($"{setting2.ToString()} is not a correct value.");
                    break;

            }

            // The count of still-unused pictures and the flag array together drive
            // GetRandomPicture.
            unshownPictures = chosenList.Count;
            alreadyShownPictures = new bool[unshownPictures];

            picture = GetRandomPicture();
            backgroundImage.sprite = picture;
        }

        private Sprite GetRandomPicture()
        {



            // Once every picture has been used, all flags are cleared and the full count is
            // restored.
            if (unshownPictures <= 0)
            {
                unshownPictures = alreadyShownPictures.Length;

                alreadyShownPictures = new bool[unshownPictures];
            }

            // Picks the k-th still-unused entry. With flags [T, F, T, F] and 2 unused, k = 1 skips
            // index 1 and selects index 3.
            int avoidedPictures = Random.Range(0, unshownPictures);


            unshownPictures--;



            int activatedPicture = -1;

            for (int i = 0; i < alreadyShownPictures.Length; i++)
            {
                if (!alreadyShownPictures[i])
                {
                    if (avoidedPictures == 0)
                    {
                        alreadyShownPictures[i] = true;
                        activatedPicture = i;
                        break;
                    }
                    else
                    {
                        avoidedPictures--;
                    }
                }
            }

            if (activatedPicture == -1)
            {
                Debug.LogError("Image was not selected.");
            }

            return Resources.Load<Sprite>("Images/EquioPhotos/" + listName + chosenList[activatedPicture]);
        }

        public IEnumerator NextImage()
        {

            // A local that shadows the picture field.
            Sprite picture = GetRandomPicture();

            // The new picture is sliced right away while the old background is still shown; the
            // background only changes after the wait.
            imageSlicer.SliceImage(numOfSlices, picture.texture, limitPosition, circleRadious, this);

            yield return new WaitForSeconds(3f);

            // Hides the pad that the slicer enabled when the last segment was shown.
            pressurePad.SetActive(false);
            backgroundImage.sprite = picture;
            ShowLines();
            playerScript.Activate();
        }

        private void SetLineLimits(float position)
        {

            // A non-positive limit means no vertical band, so no clamping and no lines.
            if (position <= 0) return;

            // The player, the camera trigger and both lines share the same band, from -position to
            // +position.
            playerScript.AllowYmovement(position);
            photoCamera.SetYLimit(position);

            Vector3 position_t = upperLine.transform.position;
            upperLine.transform.position = new Vector3(position_t.x, position, position_t.z);

            position_t = lowerLine.transform.position;
            lowerLine.transform.position = new Vector3(position_t.x, -position, position_t.z);

            ShowLines();
        }

        public void ShowLines()
        {
            // Lines are shown only when a band exists; HideLines hides them regardless.
            if (limitPosition > 0)
            {
                upperLine.SetActive(true);
                lowerLine.SetActive(true);
            }

        }

        public void HideLines()
        {
            upperLine.SetActive(false);
            lowerLine.SetActive(false);
        }


    }
}
