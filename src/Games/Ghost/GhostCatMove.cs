/*
 * Animates the cat. It runs left from its start until it reaches x 0.01, then stops and swaps to
 * the second mouth. Later, CatGotoHouse makes Update glide it to a fixed house position and stop
 * there.
 */
using UnityEngine;

namespace Games.Ghost
{
	public class GhostCatMove : MonoBehaviour
	{	

		private float catSpeed = 1;
        private bool catMove;
        private bool catGotoHouse;

        public GameObject Mouth1;
        public GameObject Mouth2;

		// Use this for initialization
		void Start () {
            
			
            // The run animation plays at 2, twice the move speed of 1 unit/s.
            animCat.speed = 2 * catSpeed;
            animCat.SetTrigger("Run");
            catMove = true;

            Mouth1.SetActive(true);
            Mouth2.SetActive(false);
        
            
		}
		
		// Update is called once per frame
		void Update () {

            if(catMove)
            {
         		// Once x is at or below 0.01 the run ends for good, since catMove is set true only
         		// in Start.
         		if(transform.position.x > 0.01f) {
                    transform.Translate(- catSpeed * Time.deltaTime, 0, 0);
                }
                else {
                    animCat.speed = 1;
                    animCat.SetTrigger("Stop");
                    Mouth1.SetActive(false);
                    Mouth2.SetActive(true);
                    catMove = false;
                }
            }

            if(catGotoHouse)
            {
                Vector3 target = new Vector3(-1.45f, 0.25f, 0);
                float step = 1 * Time.deltaTime;

                transform.position = Vector3.MoveTowards(transform.position, target, step);

                // MoveTowards covers 1 unit/s and never overshoots, so the cat reaches the target
                // and this check ends the walk.
                if (Vector3.Distance(transform.position, target) < 0.001f)
                {
                    animCat.SetTrigger("Stop");
                    catGotoHouse = false;
                }
                
            }
            
                
		}

        public Animator animCat;
        
        public void CatGotoHouse()
        {
            catGotoHouse = true;
        }        

    }
}
