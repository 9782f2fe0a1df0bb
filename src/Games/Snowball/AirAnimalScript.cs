using Control;
using UnityEngine;

namespace Games.Snowball
{
    /// <summary>
    /// A flying animal that drifts sideways at a constant speed and removes itself after 20
    /// seconds.
    /// </summary>
    public class AirAnimalScript : MonoBehaviour
    {
        public float speed = 0.0f;
        private bool isLeft = false;
        // Use this for initialization
        void Start()
        {
            Invoke("selfDestruct", 20);
        }

        // Update is called once per frame
        void Update()
        {
            if (isLeft)
            {
                transform.position += Vector3.right * speed * Time.deltaTime;//walk to the right
            }
            else
            {
                transform.position -= Vector3.right * speed * Time.deltaTime;//walk to the left
            }
        }

        public void selfDestruct()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// True moves it right, false moves it left. Left is the default until this is called.
        /// </summary>
        public void isLeftSide(bool spawn)
        {
            isLeft = spawn;
        }
    }
}
