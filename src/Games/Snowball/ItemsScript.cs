using Control;
using UnityEngine;

namespace Games.Snowball
{
    public class ItemsScript : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            Destroy(gameObject, 7.0f);//disappears after a fixed amount of time.
        }
    }
}
