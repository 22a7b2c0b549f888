/*
 * On Awake, tints this object's renderer material with one colour picked at random from colors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{
    public class RandomSpriteColor : MonoBehaviour
    {
        public List<Color> colors;

        void Awake() {
            Material mat = GetComponent<Renderer>().material;
            if (colors != null) {
                // Integer Range excludes Count, giving an index from 0 to Count-1.
                int id = Random.Range(0,colors.Count);
                mat.color = colors[id];
            }
        }
    }
}
