/*
 * Once an enemy snowball passes behind z = -15, it triggers the player's hit effect and destroys
 * itself.
 */
using Control;
using UnityEngine;

namespace Games.Snowball
{
    public class EnemySnowball : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {
            if (transform.position.z < -15)
            {
                SnowballLocationPointer.playerScript.EnemyBallHit();
                Destroy(gameObject);
            }
        }
    }
}
