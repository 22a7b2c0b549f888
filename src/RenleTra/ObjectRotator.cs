/*
 * Rotates the object each frame by speeds degrees per second about each axis, and disables itself
 * while its renderer is off-screen.
 */
using UnityEngine;

namespace RenleTra
{
  	public class ObjectRotator : MonoBehaviour
    {
        public Vector3 speeds;
        
        Transform _tr;
 
        void Awake()
        {
        	_tr = transform;
        }
 
        void Update()
        {
            _tr.Rotate(speeds.x * Time.deltaTime, speeds.y * Time.deltaTime, speeds.z * Time.deltaTime);
        }
        
        void OnBecameVisible()
        {
            enabled = true;
        }
        
        void OnBecameInvisible()
        {
           	enabled = false;
        }
    }
}
