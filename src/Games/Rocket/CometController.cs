using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat poruszania się komety z jednego przewidzianego miejsca do innego, prócz tego trzeba jeszcze w odpowiednich miejscach wstawić punkty spawnowania komet.
    /// </summary>
    public class CometController : MonoBehaviour
    {

        public Transform target;


        // Start is called before the first frame update
        void Start()
        {
            // Expects scene objects CometSpawner0 to CometSpawner9. The comet flies to the spawner
            // after the one it appeared within 5 units of, and 9 wraps to 0. If no spawner is
            // close, target stays unset.
            for (int i = 0; i <= 9; i++)
            {
                if (Vector3.Distance(transform.position, GameObject.Find("CometSpawner" + i.ToString()).transform.position) < 5f)
                {
                    target = GameObject.Find("CometSpawner" + ((i + 1) % 10).ToString()).transform;
                    return;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Movement is 0.035 units per frame, not per second, so comets fly faster at higher
            // frame rates.
            if (RocketLocationPointer.mainScript.gamePaused) return;
            if (Vector3.Distance(transform.position, target.position) < 1f)
            {
                Destroy(gameObject);
            }
            Vector3 dif = (target.position - transform.position);
            float angle = (Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg);
            // The 270 degree offset turns the sprite so it faces its direction of travel.
            transform.rotation = Quaternion.AngleAxis(angle - 270, Vector3.forward);
            transform.position = Vector3.MoveTowards(transform.position, target.position, 0.035f);
        }
    }
}
