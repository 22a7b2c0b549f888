/*
 * Base class for motors. Init binds the motor to its parent transform. StartMotor and StopMotor
 * show or hide the sprite, start or fade the looping music, and open or close the gate on
 * FixedUpdateRunner. Each run clears activeEngine, calls the subclass FixedUpdateRun, and plays
 * the engine clip only if that step set activeEngine again.
 */
using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// Subclasses override FixedUpdateRun. FixedUpdateRunner calls it only after Init and between
    /// StartMotor and StopMotor.
    /// </summary>
    public class Motor : MonoBehaviour
    {

        public float speed;

        public GameObject sprite;
        public AudioSource egingineSource;
        public AudioClip engineSound;

        public AudioSource musicSource;
        public AudioClip musicSound;

        /// <summary>
        /// The transform that subclasses move and rotate; Init defaults it to the parent.
        /// </summary>
        [HideInInspector]
        public Transform controllerObj;
        [HideInInspector]
        public float angle;
        [HideInInspector]
        public bool activeEngine;
        private bool bInit;
        private bool bCanRun;

        public void PlayEngine()
        {
            if (egingineSource != null && engineSound != null)
                egingineSource.PlayClip(engineSound);
        }

        public void PlayMusic()
        {
            if (musicSource != null && musicSound != null)
            {
                musicSource.clip = musicSound;
                musicSource.loop = true;
                musicSource.Play();
            }
        }

        public void StopMusic()
        {
            if (musicSource != null && musicSound != null)
            {
                // Fades the music out through a coroutine on this motor rather than stopping it at
                // once.
                StartCoroutine(musicSource.FadeOut(1, null));
            }
        }

        public virtual void Init()
        {
            activeEngine = false;

            // Keeps any controllerObj assigned earlier and falls back to the parent only when none
            // is set.
            if (controllerObj == null)
                controllerObj = this.transform.parent;

            bInit = true;
        }

        public virtual void StartMotor()
        {
            sprite.SetActive(true);
            PlayMusic();

            bCanRun = true;
        }

        public virtual void StopMotor()
        {
            sprite.SetActive(false);

            StopMusic();

            bCanRun = false;
        }

        /// <summary>
        /// Clearing the flag before every step means the engine clip plays only on steps where
        /// FixedUpdateRun sets activeEngine.
        /// </summary>
        public virtual void BeforeRun()
        {
            activeEngine = false;


        }

        public virtual void AfterRun()
        {
            if (activeEngine)
            {
                PlayEngine();
            }
        }

        public virtual void FixedUpdateRunner()
        {

            if (!bInit)
                return;

            if (!bCanRun)
            {
                return;
            }
            
            BeforeRun();


            FixedUpdateRun();

            AfterRun();
        }

        public virtual void FixedUpdateRun()
        {

        }

        public virtual void UpdateRun()
        {

        }


        /// <summary>
        /// Init can run both here and from Hero_Controller.Start. Running it again only clears
        /// activeEngine and keeps controllerObj.
        /// </summary>
        void Start()
        {
            Init();
        }
    }

}
