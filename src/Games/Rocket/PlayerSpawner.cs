using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat spawnowania rakiety gracza na środku sceny.
    /// </summary>
    public class PlayerSpawner : MonoBehaviour
    {

        public GameObject obj;

        // Start is called before the first frame update
        void Start()
        {
            Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity, transform);
        }
    }
}
