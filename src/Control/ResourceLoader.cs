/*
 * Fills name lists for music tracks and images in Awake and registers the loader through
 * LocationPointer, so other components can pick resources by category without scanning for them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Control
{
    public class ResourceLoader : MonoBehaviour
    {
        [System.NonSerialized] public List<string> FolkSongNames = new List<string>();
        [System.NonSerialized] public List<string> JazzSongNames = new List<string>();
        [System.NonSerialized] public List<string> LatinSongNames = new List<string>();
        [System.NonSerialized] public List<string> RockSongNames = new List<string>();

        [System.NonSerialized] public List<string> FoodImages = new List<string>();
        [System.NonSerialized] public List<string> PlacesImages = new List<string>();
        [System.NonSerialized] public List<string> MachineImages = new List<string>();
        [System.NonSerialized] public List<string> NatureImages = new List<string>();
        [System.NonSerialized] public List<string> PeopleImages = new List<string>();
        [System.NonSerialized] public List<string> SportsImages = new List<string>();

        private void Awake()
        {
            LocationPointer.resourceLoader = this;
            PrepareMusic();
            PerparImages();
        }

        /// <summary>
        /// The loop bounds are inclusive and start at 0, so the lists hold 10 folk, 12 jazz, 8
        /// latin and 9 rock names, for example Folk_0 to Folk_9.
        /// </summary>
        private void PrepareMusic()
        {
            for (int i = 0; i <= 9; i++)
            {
                FolkSongNames.Add("Folk_" + i.ToString());
            }
            for (int i = 0; i <= 11; i++)
            {
                JazzSongNames.Add("Jazz_" + i.ToString());
            }
            for (int i = 0; i <= 7; i++)
            {
                LatinSongNames.Add("Latin_" + i.ToString());
            }
            for (int i = 0; i <= 8; i++)
            {
                RockSongNames.Add("Rock_" + i.ToString());
            }
        }

        /// <summary>
        /// Each of the six image categories gets 25 names, numbered from 1.
        /// </summary>
        private void PerparImages()
        {
            for (int i = 1; i <= 25; i++)
            {
                // The "_0" is prepended to every number, so names run Food_01 to Food_09 and then
                // Food_010 to Food_025.
                FoodImages.Add("Food_0" + i.ToString());
                PlacesImages.Add("Places_0" + i.ToString());
                MachineImages.Add("Machines_0" + i.ToString());
                NatureImages.Add("Nature_0" + i.ToString());
                PeopleImages.Add("People_0" + i.ToString());
                SportsImages.Add("Sports_0" + i.ToString());
            }
        }
    }
}
