/*
 * Destroys the GameObject carrying this component whenever ButtonDestroy is called.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    public void ButtonDestroy()
    {
        Destroy(this.gameObject);
    }
}
