/*
 * Makes a background virus sprite pulse and spin. Each frame its x and y scale swing on a sine
 * wave around the scale it had at Start, and it turns about z at z_rotation degrees per second.
 */
using UnityEngine;

namespace Games.GermBuster
{
	public class GermBusterBackVirus : MonoBehaviour

	{	public float x_amp;
		public float y_amp;
		public float x_speed;
		public float y_speed;

		public float z_rotation;

		private float timer;
		private float init_scale_x;
		private float init_scale_y;



		// Use this for initialization
		void Start () {
			timer = 0;
			init_scale_x = transform.localScale.x;
			init_scale_y = transform.localScale.y;
							}
		
		// Update is called once per frame
		void Update () {
			timer += Time.deltaTime;

			// For example, with a starting scale of 1 and x_amp of 0.2, x swings between 0.8 and
			// 1.2 once every 2π/x_speed seconds.
			float new_x_scale = init_scale_x + x_amp * Mathf.Sin(x_speed * timer);
			float new_y_scale = init_scale_y + y_amp * Mathf.Sin(y_speed * timer);

			transform.localScale = new Vector3(new_x_scale, new_y_scale, transform.localScale.z);
			transform.Rotate(Vector3.forward * z_rotation * Time.deltaTime);

		}

		

	}
}
