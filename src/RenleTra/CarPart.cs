/*
 * Base for pluggable car parts: a holder calls Init, then UpdateForce each physics step with a
 * shared CarWorkParams, plus OnGUI for debug output; each method here is an empty virtual.
 */
using UnityEngine;

namespace RenleTra
{
    public class CarPart
    {
        /// <summary>
        /// One part's inputs; the caller rewrites input and raw_input between parts.
        /// </summary>
        public class CarWorkParams
        {
            public float input;
            public float raw_input;
            public float maxSpeed;
            public float curSpeed;
            public float smallSpeed;
            public float velocity;
            public Rigidbody2D body;
        }

        public virtual void Init()
        {
        }

        public virtual void StartWork()
        {

        }

        public virtual void StopWork()
        {

        }

        public virtual void UpdateForce(CarWorkParams parameters)
        {
        }

        public virtual void OnGUI()
        {
        }
    }
}
