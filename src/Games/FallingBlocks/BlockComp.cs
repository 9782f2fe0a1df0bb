/*
 * Gives each block a two-element integer position array, allocated when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace Games.FallingBlocks
{
    public class BlockComp : MonoBehaviour
    {
        public int[] position;

        void Awake()
        {
            position = new int[2];
        }
    }
}
