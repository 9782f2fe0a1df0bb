/*
 * Builds a grocery aisle for each level and runs a shopping list through it. SetLevel places item
 * groups on the shelves according to difficulty, marks some as list items and parks the cart. Each
 * list item is shown on the phone in turn, and Update moves on when that item lands in the cart or
 * on the floor. After the last item, the cart drives to the checkout and the in-cart items become
 * graspable again. A new layout is built once the checkout condition holds, and MoveCart stays
 * idle while doingSetup is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Control;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

namespace Games.Shop
{
    public class ShopMain : AbstractGameController
    {
        bool playbookActive;
        bool changedLevel;

        bool atCheckout;
        bool skipCheckout;
        bool startCheckout;

        public AudioClip gameComplete;
        public AudioClip phoneNotification;
        public AudioClip checkoutPhase;
        public AudioClip itemDropped;
        public AudioMixerGroup mainMixerGroup;

        AudioSource audioSource;

        //Prefabs 'n stuff
        public GameObject shopItems;
        public GameObject basketPrefab;
        public GameObject avocadoPrefab;
        public GameObject carrotPrefab;
        public GameObject eggplantPrefab;
        public GameObject gapplePrefab;
        public GameObject kakiPrefab;
        public GameObject paprikaPrefab;
        public GameObject peachPrefab;
        public GameObject pearPrefab;
        public GameObject potatoPrefab;
        public GameObject rapplePrefab;
        public GameObject tangerinePrefab;
        public GameObject tomatoPrefab;
        public GameObject watermelonPrefab;
        public GameObject zucchiniPrefab;
        public GameObject beansPrefab;
        public GameObject cerealPrefab;
        public GameObject eggsPrefab;
        public GameObject fluorPrefab;
        public GameObject jamPrefab;
        public GameObject juicePrefab;
        public GameObject milkPrefab;
        public GameObject pastaPrefab;
        public GameObject chipsPrefab;

        public Sprite[] phoneSprites;
        public Sprite phoneCheckout;

        /// <summary>
        /// sideXPos indexes the aisle side, shelfYPos the shelf height and shelfZPos the cart stop
        /// along the aisle. Stops 0–7 hold the generated slots, and stops 8–11 hold the filler
        /// shelves.
        /// </summary>
        float[] sideXPos = { -1.4f, 1.4f, -3.3f };
        float[] shelfYPos = { -0.981f, -0.4508f, 0.04f, 0.525f };
        float[] shelfZPos = { -6f, -5f, -4f, -3f, -1.5f, -0.5f, 0.5f, 1.5f, 3f, 4f, 5f, 6f };
        float deltaYBasket = 0.08f;
        int objectNumbers = 3; //objects per together
        //Whether object (or the one at index) is inside a basket
        bool[] objectInBasket = {true,true,true,true,true,true,true,true,true,true,true,true,true,true,false,false,false,false ,false ,false ,false ,false ,false};

        /// <summary>
        /// objectInBasket and both spacing arrays have one entry per prefab in prefabObject order.
        /// The first 14 entries (the produce prefabs) sit in a basket; Z is the gap between copies
        /// along the shelf, and Y is the height above the shelf.
        /// </summary>
        float[] objectDistanceZ = { 0.18f, 0.1f, 0.18f, 0.18f, 0.1f, 0.18f, 0.18f, 0.1f, 0.18f, 0.18f, 0.1f, 0.18f, 0.25f, 0.18f, 0.18f, 0.15f, 0.18f, 0.18f ,0.2f ,0.18f ,0.18f ,0.2f ,0.18f };
        float[] objectDistanceY = { 0.1f, 0.1f, 0.15f, 0.07f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.08f, 0.06f, 0.07f, 0.15f, 0.07f, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f, 0.00f, -0.02f };

        /// <summary>
        /// SetLevel replaces both starting values before they are used.
        /// </summary>
        int total_objects = 12 * 4 * 2; //last two shelves are always two and objects in baskets must be multiplicity of the same number as in objectNumbers 
        int playbook_total = 12 / 3;

        List<GameObject> Baskets = new List<GameObject>();
        List<GameObject> Objects = new List<GameObject>();
        List<GameObject> SceneObjects = new List<GameObject>();

        GameObject[] prefabObject;

        public GameObject cartObj;
        public GameObject phoneObj;
        public GameObject uniReleaseObj;

        /// <summary>
        /// List items still to be asked for, in placement order; _selectedGrocery is the item
        /// currently shown on the phone.
        /// </summary>
        private List<GroceryElement> _chosenGroceries;
        private GroceryElement _selectedGrocery;

        /// <summary>
        /// While this is true, MoveCart's Update does nothing; SetLevel sets it, and SetupDelay
        /// clears it 0.5 s later.
        /// </summary>
        [NonSerialized]
        public bool doingSetup;

        void Awake()
        {
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();

            audioSource = GetComponent<AudioSource>();

            // A source is added at runtime if none exists, so the PlayOneShot calls have one to
            // use.
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            audioSource.playOnAwake = false;

            if (mainMixerGroup != null)
            {
                audioSource.outputAudioMixerGroup = mainMixerGroup;
            }
            else
            {
                Debug.LogWarning("Main Mixer Group not assigned in the ShopMain Inspector.", this);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            SetupGameUI();
            changedLevel = false;
            playbookActive = true;

            // Order matters: a prefab's index here is the product number used to index
            // objectInBasket, the spacing arrays and phoneSprites.
            prefabObject = new GameObject[]{
            avocadoPrefab,carrotPrefab,eggplantPrefab,gapplePrefab,kakiPrefab,paprikaPrefab,peachPrefab,pearPrefab,potatoPrefab,rapplePrefab
            ,tangerinePrefab,tomatoPrefab,watermelonPrefab,zucchiniPrefab,beansPrefab ,cerealPrefab ,eggsPrefab ,fluorPrefab ,jamPrefab,juicePrefab,milkPrefab,pastaPrefab,chipsPrefab};

            cartObj.GetComponent<MoveCart>().SetReferencePos(shelfZPos[0]);

            SetLevel();
        }

        void Update()
        {
            if (playbookActive && _selectedGrocery != null)
            {
                // Either flag finishes the current item; ObjectScript sets them only while the
                // item is not grasped.
                if (_selectedGrocery.objectInstance.GetComponent<ObjectScript>().inCart || _selectedGrocery.objectInstance.GetComponent<ObjectScript>().onFloor)
                {
                    PickUpGroceries();
                }
            }

            // Checkout runs in two phases: PrepareCheckout waits for the cart to arrive, and once
            // startCheckout is set, HandleCheckout runs every frame.
            if (atCheckout && !startCheckout)
            {
                PrepareCheckout();
            }

            if (atCheckout && startCheckout)
            {
                HandleCheckout();
            }

            // The flags are cleared first so that none of the branches above run again, and the
            // new layout is built 0.5 s later.
            if (changedLevel)
            {
                changedLevel = false;
                playbookActive = false;
                atCheckout = false;
                startCheckout = false;

                DestroyObjects();
                Invoke("SetLevel", 0.5f);
            }
        }

        private void PickUpGroceries()
        {
            // onFloor is checked first, so an item flagged both ways counts as dropped and earns
            // nothing; only a landing in the cart scores 10.
            if (_selectedGrocery.objectInstance.GetComponent<ObjectScript>().onFloor)
            {
                if (audioSource != null && itemDropped != null)
                {
                    audioSource.PlayOneShot(itemDropped);
                }
            }
            else if (_selectedGrocery.objectInstance.GetComponent<ObjectScript>().inCart)
            {
                AddScore(10);
            }

            if (_chosenGroceries == null || _chosenGroceries.Count <= 0)
            {
                playbookActive = false;
                // Once the list is empty, stop 10 (z 5) becomes the cart's target and the phone
                // shows the checkout sprite.
                cartObj.GetComponent<MoveCart>().SetReferencePos(shelfZPos[10]);

                phoneObj.GetComponentInChildren<SpriteRenderer>().sprite = phoneCheckout;
                atCheckout = true;
            }
            else
            {
                ActivateNextGrocery(_chosenGroceries);
            }
        }

        private void PrepareCheckout()
        {

            // Waits until the cart is within 0.1 of stop 10; MoveCart keeps driving until it is
            // 0.01 short, so this check is met before the cart stops.
            if (cartObj.transform.position.z > (shelfZPos[10] - 0.1))
            {
                if (audioSource != null && checkoutPhase != null)
                {
                    audioSource.PlayOneShot(checkoutPhase);
                }

                for (int i = 0; i < Objects.Count; i++)
                {
                    if (Objects[i].GetComponent<ObjectScript>().inCart)
                    {
                        // Only items already in the cart become graspable again for the checkout
                        // phase.
                        Objects[i].GetComponent<ObjectScript>().canBeGrasped = true;
                    }
                }

                cartObj.GetComponent<MoveCart>().TurnOnCapsuleCollider();
                // For this phase the capsule collider is switched on and the release collider off;
                // SetLevel switches both back.
                uniReleaseObj.GetComponent<Collider>().enabled = false;
                startCheckout = true;
            }
        }

        void HandleCheckout()
        {
            int countToCheck = 0;
            for (int i = 0; i < Objects.Count; i++)
            {
                if (Objects[i].GetComponent<ObjectScript>().inCart)
                {
                    countToCheck++;
                }
            }

            // Because && binds tighter than ||, the level ends in one of two cases. Either no list
            // item is left in the cart and every one is on the checkout or the floor, or
            // skipCheckout is set and the cart is past z 4.9. SetLevel sets skipCheckout to true
            // each time.
            if (countToCheck == 0 || skipCheckout && cartObj.transform.position.z > 4.9)
            {
                int countChecked = 0;
                int countOnCheckout = 0;

                for (int i = 0; i < Objects.Count; i++)
                {
                    if (Objects[i].GetComponent<ObjectScript>().onCheckout || Objects[i].GetComponent<ObjectScript>().onFloor)
                    {
                        countChecked++;
                        if (Objects[i].GetComponent<ObjectScript>().onCheckout)
                        {
                            countOnCheckout++;
                        }
                    }
                }

                if (countChecked == Objects.Count || skipCheckout && cartObj.transform.position.z > 4.9)
                {
                    atCheckout = false;
                    startCheckout = false;

                    DestroyObjects();
                    Invoke("SetLevel", 2f);
                }
            }
        }

        void SetLevel()
        {
            doingSetup = true;

            DestroyObjects();
            DestroyStaticObjects();

            playbookActive = false;
            atCheckout = false;
            startCheckout = false;

            // The product for slot i is rand[i % 23], so slots 23 apart get the same product.
            int[] rand = EllevikMathf.NonRepeatingRandomGenerator(23, 23); //Náhodné radenie predmetov (Prefab "hodnoty" na indexe i bude prefab v Objects na mieste rand[i])

            int height;
            int side;
            int cartPosition;
            int product;

            // Easy uses 8 list items out of 16 slots, Medium 12 of 32, and Hard or any undefined
            // value 12 of 48.
            switch (difficulty)
            {
                case Difficulty.Easy:
                    playbook_total = 8;
                    total_objects = 16;
                    break;
                case Difficulty.Medium:
                    playbook_total = 12;
                    total_objects = 32;
                    break;
                case Difficulty.Hard:
                    playbook_total = 12;
                    total_objects = 48;
                    break;
                default:
                    playbook_total = 12;
                    total_objects = 48;
                    Debug.LogError($"Difficulty {difficulty} is not defined.");
                    break;
            }

            // Used as the set of slot numbers that become list items; IsItemSelected searches it
            // linearly.
            int[] randomItems = EllevikMathf.NonRepeatingRandomGenerator(total_objects, playbook_total);
            Array.Sort(randomItems);

            _chosenGroceries = new List<GroceryElement>();


            bool itemIsSelected;

            skipCheckout = true;

            SetLast2Shelves();

            for (int i = 0; i < total_objects; i++)
            {
                // As an example, slot 5 gives height 1, side 1 and stop 2 on Easy; side 0, height
                // 2 and stop 1 on Medium; and height 2, side 1 and stop 0 on Hard. The highest
                // stop is 7 (Easy 15/2, Medium 31/4, Hard 47/6), which leaves stops 8–11 to the
                // filler shelves.
                switch (difficulty)
                {
                    case Difficulty.Easy:
                        height = 1;
                        side = i % 2;
                        cartPosition = (i % 36) / 2;
                        product = rand[i % 23];
                        break;
                    case Difficulty.Medium:
                        side = i % 4 / 2;
                        height = i % 2 + 1;
                        cartPosition = (i % 36) / 4;
                        product = rand[i % 23];
                        break;
                    case Difficulty.Hard:
                        height = i % 3;
                        side = (i % 6) / 3;
                        cartPosition = (i % 48) / 6;
                        product = rand[i % 23];
                        break;
                    default:
                        height = i % 3;
                        side = (i % 6) / 3;
                        cartPosition = (i % 48) / 6;
                        product = rand[i % 23];
                        Debug.LogError($"Difficulty {difficulty} is not defined.");
                        break;
                }

                itemIsSelected = IsItemSelected(randomItems, i);

                // List items are added in slot order, and a slot's stop never decreases as the
                // slot number grows, so the cart only moves forward as the list is worked through.
                PlaceObjects(prefabObject[product], product, objectNumbers, objectDistanceZ[product], objectDistanceY[product], objectInBasket[product], side, height, cartPosition, itemIsSelected);

            }


            // The reset to z −6 must come before ActivateNextGrocery, which sets the first list
            // item's stop as the new target.
            cartObj.GetComponent<MoveCart>().ResetReferencePos();
            cartObj.GetComponent<MoveCart>().TurnOffCapsuleCollider();
            uniReleaseObj.GetComponent<Collider>().enabled = true;

            playbookActive = true;

            ActivateNextGrocery(_chosenGroceries);

            StartCoroutine(SetupDelay());
        }

        private bool IsItemSelected(int[] selectedProducts, int productIndex)
        {
            for (int i = 0; i < selectedProducts.Length; i++)
            {
                if (productIndex == selectedProducts[i])
                {
                    return true;
                }
            }

            return false;
        }

        void ActivateNextGrocery(List<GroceryElement> groceryElements)
        {
            if (groceryElements == null || groceryElements.Count == 0)
            {
                return;
            }

            // Items are taken from the front, so they come in slot order, and only the active one
            // is made graspable.
            _selectedGrocery = groceryElements[0];
            _selectedGrocery.objectInstance.GetComponent<ObjectScript>().canBeGrasped = true;
            groceryElements.RemoveAt(0);

            cartObj.GetComponent<MoveCart>().SetReferencePos(shelfZPos[_selectedGrocery.cartPosition]);

            phoneObj.GetComponentInChildren<SpriteRenderer>().sprite = _selectedGrocery.imageSprite;

            if (audioSource != null && phoneNotification != null)
            {
                audioSource.PlayOneShot(phoneNotification);
            }
        }

        void SetLast2Shelves()
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // The product is drawn from 0 to phoneSprites.Length − 1, which also indexes
                    // prefabObject and the per-prefab arrays, so phoneSprites must not be longer
                    // than prefabObject.
                    int productA = Random.Range(0, phoneSprites.Length);
                    int productB = Random.Range(0, phoneSprites.Length);

                    // Fills stops 8–11 (z 3 to 6) at all four heights on sides 2 and 1, giving 4 ×
                    // 4 × 2 = 32 static groups, none of them on the list.
                    PlaceObjects(prefabObject[productA], productA, objectNumbers, objectDistanceZ[productA], objectDistanceY[productA], objectInBasket[productA], 2, j, 8 + i, false);
                    PlaceObjects(prefabObject[productB], productB, objectNumbers, objectDistanceZ[productB], objectDistanceY[productB], objectInBasket[productB], 1, j, 8 + i, false);
                }
            }
        }

        void PlaceObjects(GameObject pref, int objekt, int number, float distZ, float distY, bool pl_basket, int side, int height, int cartpos, bool inPlaybook)
        {
            // Copies per group are clamped to 1–5, which matches the four extra positions in the
            // switch below.
            if (number > 5)
            {
                number = 5;
            }
            else if (number < 1)
            {
                number = 1;
            }

            if (pl_basket)
            {
                // The basket sits deltaYBasket (0.08) above the shelf, at the group's centre.
                Baskets.Add(Instantiate(basketPrefab, new Vector3(sideXPos[side], shelfYPos[height] + deltaYBasket, shelfZPos[cartpos]), basketPrefab.transform.rotation, shopItems.transform));
            }
            GameObject newObj = Instantiate(pref, new Vector3(sideXPos[side], shelfYPos[height] + distY, shelfZPos[cartpos]), pref.transform.rotation, shopItems.transform);
            newObj.GetComponent<ObjectScript>().objectType = objekt;

            // Only the first copy of a list group is tracked in Objects and can become the target.
            // All other copies and all non-list items are made kinematic with their colliders off,
            // so they stay as scenery.
            if (inPlaybook)
            {
                _chosenGroceries.Add(new GroceryElement(phoneSprites[objekt], newObj, cartpos));
                Objects.Add(newObj);
            }
            else
            {
                SceneObjects.Add(newObj);
                SceneObjects[SceneObjects.Count - 1].GetComponent<Rigidbody>().isKinematic = true;
                SceneObjects[SceneObjects.Count - 1].GetComponent<Collider>().enabled = false;

            }

            if (number > 1)
            {
                for (int i = 0; i < number - 1; i++)
                {
                    // The extra copies alternate around the first at −distZ, +distZ, −2·distZ and
                    // +2·distZ. With the default 3 copies and distZ 0.18 at stop 0 (z −6), they
                    // land at −6, −6.18 and −5.82.
                    Vector3 position = default(Vector3);
                    switch (i)
                    {
                        case 0:
                            position = new Vector3(sideXPos[side], shelfYPos[height] + distY, shelfZPos[cartpos] - distZ);
                            break;
                        case 1:
                            position = new Vector3(sideXPos[side], shelfYPos[height] + distY, shelfZPos[cartpos] + distZ);
                            break;
                        case 2:
                            position = new Vector3(sideXPos[side], shelfYPos[height] + distY, shelfZPos[cartpos] - (2 * distZ));
                            break;
                        case 3:
                            position = new Vector3(sideXPos[side], shelfYPos[height] + distY, shelfZPos[cartpos] + (2 * distZ));
                            break;
                    }

                    SceneObjects.Add(Instantiate(pref, position, pref.transform.rotation, shopItems.transform));
                    SceneObjects[SceneObjects.Count - 1].GetComponent<Rigidbody>().isKinematic = true;
                    SceneObjects[SceneObjects.Count - 1].GetComponent<Collider>().enabled = false;
                }
            }
        }

        void DestroyStaticObjects()
        {
            GameObject objek;
            int count = SceneObjects.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Removes from the front count times, which empties the list; Destroy takes
                    // effect at the end of the frame.
                    objek = SceneObjects[0];
                    SceneObjects.Remove(objek);
                    Destroy(objek);
                }
            }

            count = Baskets.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    objek = Baskets[0];
                    Baskets.Remove(objek);
                    Destroy(objek);
                }
            }
        }

        void DestroyObjects()
        {
            // Destroys only the tracked list items; the scenery stays until DestroyStaticObjects
            // runs.
            int count = Objects.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject p = Objects[0];
                Objects.Remove(p);
                Destroy(p);
            }
        }

        public void PlayGameCompleteSound()
        {
            if (audioSource != null && gameComplete != null)
            {
                audioSource.PlayOneShot(gameComplete);
            }
        }

        private IEnumerator SetupDelay()
        {
            yield return new WaitForSeconds(0.5f);
            doingSetup = false;
        }
    }
}
