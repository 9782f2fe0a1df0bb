/*
 * Moves a sprite in a straight line across the play area and removes it past the far edge. In
 * Start, the side it starts on sets one axis of motion at the given speed and turns it to face
 * that way. Update steps it along that axis with z held at 0 and destroys it once it passes
 * max_position on the opposite side.
 */
using UnityEngine;


namespace Games.Sar
{
    /// <summary>
    /// Tutaj nie trzeba wchodzić, klasa odpowiada tylko za poruszanie się tych niby bakterii w minigrze.
    /// </summary>
    public class SarPrefabMove : MonoBehaviour
    {
        public float max_position;
        public float speed;

        private float move_x = 1;
        private float move_y = 1;

        void Start()
        {
            // Beyond the right edge it moves left (turned 180). Beyond the left edge it moves
            // right, and below the bottom it moves up (turned 90). Any other position moves down
            // (turned 270). With max_position 10, a start at (12, 3) travels left.
            if (transform.position.x > max_position)
            {
                move_x = (-1.0f) * speed;
                move_y = (0.0f) * speed;
                transform.eulerAngles += 180 * Vector3.forward;
            }

            else if (transform.position.x < (-max_position))
            {
                move_x = (1.0f) * speed;
                move_y = (0.0f) * speed;
            }

            else if (transform.position.y < (-max_position))
            {
                move_x = (0.0f) * speed;
                move_y = (1.0f) * speed;
                transform.eulerAngles += 90 * Vector3.forward;
            }

            else
            {
                move_x = (0.0f) * speed;
                move_y = (-1.0f) * speed;
                transform.eulerAngles += 270 * Vector3.forward;
            }
        }

        void Update()
        {

            Vector3 temp_pos = new Vector3(transform.position.x + (move_x * Time.deltaTime), transform.position.y + (move_y * Time.deltaTime), 0.0f);

            // Caps travel at 3 units per second, so the effective speed is the smaller of speed
            // and 3.
            float step = 3.0f * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, temp_pos, step);


            // With speed 0 both moves are 0, and none of these checks ever fires.
            if (move_y == 0 && move_x > 0 && transform.position.x > max_position)
            {
                Destroy(gameObject);
            }
            if (move_y == 0 && move_x < 0 && transform.position.x < -max_position)
            {
                Destroy(gameObject);
            }

            if (move_x == 0 && move_y > 0 && transform.position.y > max_position)
            {
                Destroy(gameObject);
            }
            if (move_x == 0 && move_y < 0 && transform.position.y < -max_position)
            {
                Destroy(gameObject);
            }
        }
    }
}
