using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest schemat spawnowania paczki, prócz tego w odpowiednim miejscu należy umieścić punkt, gdzie owa ma się zacząć pojawiać. 
    /// </summary>
    public class PackageSpawner : MonoBehaviour
    {


        public GameObject[] obj;

        private void Update()
        {

            try
            {
                // An existence test only: with no Package, the lookup throws and a new one is
                // spawned, keeping exactly one package in play.
                var pos = GameObject.FindGameObjectWithTag("Package").transform;
            }
            catch
            {
                spawnNewPackage();
            }

        }
        public void spawnNewPackage()
        {

            GameObject obj1 = obj[0];
            GameObject ob = Instantiate(obj1, GameObject.Find("PacketSpawner").transform.position, Quaternion.identity, transform);
            // Starts tiny so PackageController.increaseScale can grow it in.
            ob.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            ob.transform.eulerAngles = new Vector3(45f, 0, 0f);

        }
    }
}
