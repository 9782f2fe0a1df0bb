/*
 * Runs repeated rounds of a sorting game. Each round activates the basket set for the difficulty,
 * gives every basket a produce type, drops produce of those types at random heights and checks
 * every frame whether each piece reports sitting in its matching basket. When all pieces do,
 * FinalizeScene spawns two coin piles worth 100 points, waits, destroys coins and produce and sets
 * up the next round. The _gettingMoney flag keeps Update from starting a second finishing
 * coroutine while one is running.
 */
using Control;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Marketplace
{
    public class MarketplaceMain : AbstractGameController
    {
        [SerializeField] private GameObject[] _produceObjects;
        [SerializeField] private MarketplaceBasket[] _easyBaskets;
        [SerializeField] private MarketplaceBasket[] _mediumBaskets;
        [SerializeField] private MarketplaceBasket[] _hardBaskets;
        [SerializeField] private GameObject[] _coins;
        [SerializeField] private AudioSource _coinDropSound;
        [SerializeField] private AudioSource _correctDropSound;

        /// <summary>
        /// Every chosen produce type gets at least this many pieces before the rest are
        /// distributed.
        /// </summary>
        private int _minProduceNumebr = 2;

        /// <summary>
        /// Total pieces requested per difficulty; watermelons can make the spawned count smaller.
        /// </summary>
        private int _easyProduceNumber = 12;
        private int _mediumProduceNumber = 18;
        private int _hardProduceNumber = 24;

        private List<GameObject> _instantiatedProduce;
        private List<GameObject> _instantiatedMoney;

        private bool _gettingMoney;

        private void Awake()
        {
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
        }

        private void Start()
        {

            SetupGameUI();
            SetupScene();


        }


      
        private void Update()
        {

            // StartCoroutine runs FinalizeScene up to its first yield immediately, so
            // _gettingMoney is already true on the next frame.
            if (!_gettingMoney && _instantiatedProduce != null && FruitsSorted(_instantiatedProduce))
            {
                StartCoroutine(FinalizeScene());
            }

        }

        public void PlayCorrectDropSound()
        {
            if (_correctDropSound != null)
            {
                _correctDropSound.Play();
            }
        }


        /// <summary>
        /// Prepares the scene before it finishes.
        /// </summary>
        private IEnumerator FinalizeScene()
        {

            _gettingMoney = true;

         
            yield return new WaitForSeconds(1f);

            SpawnMoney();

            yield return new WaitForSeconds(5f);

            ResetScene();

           

        }


        /// <summary>
        /// Spawns money prefabs in a pile.
        /// </summary>
        private void SpawnMoney()
        {
            _instantiatedMoney = new List<GameObject>();

            // The integer overload of Random.Range excludes its maximum, so each pile holds 30 to
            // 49 coins, drawn from the first three entries of _coins.
            int firstCoinNumber = UnityEngine.Random.Range(30, 50);
            int secondCoinNumber = UnityEngine.Random.Range(30, 50);

            for (int i = 0; i < firstCoinNumber; i++)
            {
                // The two piles sit on opposite sides, x between -1.7 and -1.25 on the left and
                // between 1.11 and 1.8 on the right.
                Vector3 firstCoinPosition = new Vector3(UnityEngine.Random.Range(-1.7f, -1.25f), 0.7f, UnityEngine.Random.Range(-1f, 1f));

                _instantiatedMoney.Add(Instantiate(_coins[UnityEngine.Random.Range(0, 3)], firstCoinPosition, Quaternion.identity));
            }

            for (int i = 0; i < secondCoinNumber; i++)
            {
                Vector3 secondCoinPosition = new Vector3(UnityEngine.Random.Range(1.11f, 1.8f), 0.7f, UnityEngine.Random.Range(-1f, 1f));

                _instantiatedMoney.Add(Instantiate(_coins[UnityEngine.Random.Range(0,3)], secondCoinPosition, Quaternion.identity));
            }

            _coinDropSound.Play();


            AddScore(100);
        }

        /// <summary>
        /// Helper function to check if fruits have been sorted.
        /// </summary>
        /// <param name="produceList">List of produce in scene.</param>
        private static bool FruitsSorted(List<GameObject> produceList)
        {
            // Any single piece outside its basket fails the check; an empty list counts as sorted.
            foreach (GameObject go in produceList)
            {
                if (!go.GetComponent<MarketplaceObject>().inCorrectBasket)
                {
                    return false;
                }
            }




            return true;
        }

        /// <summary>
        /// Prepares the scene's baskets according to the difficulty.
        /// </summary>
        private void SetupScene()
        {



            // Easy is the default, so an unrecognized difficulty logs an error and still uses the
            // easy set.
            MarketplaceBasket[] basketsPool = _easyBaskets;
            int produceNumber = _easyProduceNumber;

            switch (difficulty)
            {

                case Difficulty.Medium:
                    basketsPool = _mediumBaskets;
                    produceNumber = _mediumProduceNumber;
                    break;
                case Difficulty.Hard:
                    basketsPool = _hardBaskets;
                    produceNumber = _hardProduceNumber;
                    break;
                case Difficulty.Easy:
                    break;
                default:
                    Debug.LogError($"{difficulty} is not defined.");
                    break;
            }

            basketsPool[0].transform.parent.gameObject.SetActive(true);

            // One produce index per basket; casting to ProduceType means each enum value also
            // serves as an index into _produceObjects.
            ProduceType[] spawnedProduceTypes = SelectProduce(basketsPool.Length, _produceObjects.Length);

            for (int i = 0; i < basketsPool.Length; i++)
            {
                basketsPool[i].SetProduceType(spawnedProduceTypes[i]);
            }



            SpawnFruits(spawnedProduceTypes, produceNumber);


        }

        /// <summary>
        /// Generates a pool of the produce that needs to be sorted.
        /// </summary>
        private static ProduceType[] SelectProduce(int produceNumber, int numberOfProduce)
        {

            ProduceType[] selection = new ProduceType[produceNumber];

            int[] currentRandomNumbers = EllevikMathf.NonRepeatingRandomGenerator(numberOfProduce, produceNumber);

            for (int i = 0; i < produceNumber; i++)
            {
                selection[i] = (ProduceType)currentRandomNumbers[i];
            }


            return selection;
        }

        /// <summary>
        /// Instantiates the fruits to be sorted.
        /// </summary>
        private void SpawnFruits(ProduceType[] produces, int numberPerProduce)
        {

            _instantiatedProduce = new List<GameObject>();
            int[] produceDistribution = GetProduceDistribution(produces.Length, numberPerProduce, _minProduceNumebr);

            for (int i = 0; i < produces.Length; i++)
            {
                for (int j = 0; j < produceDistribution[i]; j++)
                {
                    ProduceType currentProduce = produces[i];

                    // Watermelons are capped at three pieces (j = 0, 1, 2); further draws for them
                    // are skipped, not reassigned.
                    if (currentProduce == ProduceType.Watermelon && j > 2)
                    {
                        continue;
                    }

                    // Spawned as children of this controller.
                    GameObject item = Instantiate(_produceObjects[(int)currentProduce], GetRandomSpawnPosition(), Quaternion.identity, transform);

                    _instantiatedProduce.Add(item);

                    item.GetComponent<MarketplaceObject>().mainScript = this;
                }
            }




        }

        /// <summary>
        /// Generates a valid spawn position.
        /// </summary>
        private static Vector3 GetRandomSpawnPosition()
        {
            return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(2.0f, 3.5f), UnityEngine.Random.Range(-0.8f, 0.8f));
        }

        /// <summary>
        /// Destroys current produce before starting another round.
        /// </summary>
        private void ResetScene()
        {

            // Cleared at the start of ResetScene, since SetupScene below rebuilds the produce list
            // for the next round.
            _gettingMoney = false;

            for (int i = 0; i < _instantiatedMoney.Count; i++)
            {
                Destroy(_instantiatedMoney[i]);
            }

            for (int i = 0; i < _instantiatedProduce.Count; i++)
            {
                Destroy(_instantiatedProduce[i]);
            }

            _instantiatedProduce = null;

            SetupScene();
        }

        /// <summary>
        /// Generates an array that includes the distribution of produce.
        /// </summary>
        private static int[] GetProduceDistribution(int numberOfDifferentProduce, int totalProduceNumber, int minimumProduceNumebr)
        {
            int[] distribution = new int[numberOfDifferentProduce];
            for (int i = 0; i < distribution.Length; i++)
            {
                distribution[i] = minimumProduceNumebr;
            }

            for (int i = totalProduceNumber - minimumProduceNumebr * numberOfDifferentProduce; i > 0; i--)
            {
                distribution[UnityEngine.Random.Range(0, numberOfDifferentProduce)]++;
            }



            return distribution;
        }
    }
}
