/*
 * Each frame, turns a ground piece about its up axis by the spawn script's platformSpeed (degrees
 * per second, negated). Pieces not flagged first get a fixed extra orientation at start, and the
 * trees object is always activated.
 */
using UnityEngine;

namespace Games.Racer
{
    public class RacerGroundMovement : MonoBehaviour
    {
        public bool first;

        public GameObject Trees;

        RacerSpawnObjects spawn_script;

        // Start is called before the first frame update
        void Start()
        {
            spawn_script = RacerLocationPointer.mainScript.spawn_script;
            if (!first)
            {
                transform.Rotate(-90, 90, 180);
                transform.Rotate(0, 22.1f, 0);
            }
            Trees.SetActive(true);
        }
        // Update is called once per frame
        void Update()
        {
            // While the spawn script is null, the lookup is logged and retried every frame.
            if (spawn_script == null)
            {
                Debug.LogError($"{spawn_script} was null");
                spawn_script = RacerLocationPointer.mainScript.spawn_script;
            }

            transform.Rotate(Vector3.up, -spawn_script.platformSpeed * Time.deltaTime);
        }
    }
}
