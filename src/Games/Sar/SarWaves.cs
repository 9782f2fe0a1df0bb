using UnityEngine;

namespace Games.Sar
{
    /// <summary>
    /// Tutaj nie trzeba wchodzić, klasa odpowiada tylko za poruszanie się tych niby bakterii w minigrze.
    /// </summary>
    public class SarWaves : MonoBehaviour
    {

        public float xAmp;
        public float yAmp;
        public float xSpeed;
        public float ySpeed;

        public float phase;

        private float time;

        // Start is called before the first frame update
        void Start()
        {
            time = phase;
        }

        // Update is called once per frame
        void Update()
        {
            // Starting time at phase offsets otherwise identical objects. Position is absolute, so
            // the object swings around the world origin within plus or minus xAmp and yAmp.
            time = time + Time.deltaTime;
            transform.position = new Vector3(xAmp * Mathf.Sin(time * xSpeed), yAmp * Mathf.Sin(time * ySpeed), transform.position.z);
        }
    }
}
