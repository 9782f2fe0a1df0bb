using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat poruszania się prefabów konkretnych planet z jednego przewidzianego miejsca do innego, prócz tego trzeba jeszcze w odpowiednich miejscach wstawić punkty spawnowania oraz punkty docelowe.
    /// </summary>
    public class PlanetController : MonoBehaviour
    {

        GameObject toPoz;

        public bool theChosenOne;

        private bool autograsping;


        // Start is called before the first frame update
        void Start()
        {
            init();
            autograsping = !RocketLocationPointer.mainScript.forceEnabled;
        }

        void LateUpdate()
        {
            try
            {
                // Eases 10% of the remaining distance each frame toward the matching PlanetPoint.
                // If init found no spawner, toPoz is null and the throw is swallowed, so the
                // planet stays put.
                transform.position = Vector3.Lerp(transform.position, toPoz.transform.position, 0.1f);
            }
            catch { }
        }

        void init()
        {

            // Pairs PlanetSpawner1 to PlanetSpawner10 with PlanetPoint of the same number, matched
            // by a spawn distance under 1.8.
            for (int temp = 1; temp < 11; temp++)
            {
                if (Vector3.Distance(transform.position, GameObject.Find("PlanetSpawner" + temp.ToString()).transform.position) < 1.8f)
                {
                    toPoz = GameObject.Find("PlanetPoint" + temp.ToString());
                    return;
                }
            }
        }

        public void setTheChosenOne(bool decidion)
        {
            theChosenOne = decidion;
        }

        private void OnTriggerStay(Collider other)
        {
            if (other.tag == "Package")
            {
                // Only the highlighted planet accepts delivery.
                if (theChosenOne)
                {
                    GameObject.FindGameObjectWithTag("Package").GetComponent<PackageController>().startDestroying();
                }
            }
        }
    }
}
