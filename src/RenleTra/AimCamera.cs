/*
 * Moves a camera in the XY plane between the hero and the mouse cursor. Start waits for the
 * hero-start-position event, checking every 0.1 s. When it fires, Start centres the camera on the
 * hero and enables Update. Each frame, Update then chooses a target from how far the cursor is
 * from the hero and steps toward it at moveSpeed.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{
    public class AimCamera : MonoBehaviour
    {
        /// <summary>
        /// Radii are in world units and are squared before being compared with HeroDist.
        /// </summary>
        public float inRadius;
        public float outRadius;
        public float moveSpeed;

        GameObject hero;

        Vector3 _aimPos;
        bool _canUpdate;
        bool _setHeroPos;
        Transform _tr;

        void Awake()
        {
            _tr = transform;
        }

        /// <summary>
        /// Squared distance from the cursor's world point to the hero, so no square root is needed;
        /// a cursor 2 units away gives 4.
        /// </summary>
        float HeroDist()
        {
            return (_aimPos - hero.transform.position).sqrMagnitude;
        }

        void MoveToDir(Vector3 dir)
        {
            Vector3 pos = _tr.position;
            // Normalizing gives a fixed speed whatever the distance, and a zero vector stays zero
            // so the camera holds still; z is then restored so the camera keeps its depth.
            pos += dir.normalized * moveSpeed * Time.deltaTime;
            pos.z = _tr.position.z;
            _tr.position = pos;
        }

        void MoveToHero()
        {
            Vector3 aimDir = hero.transform.position - _tr.position;
            MoveToDir(aimDir);
        }

        void MoveToAim()
        {
            Vector3 aimDir = _aimPos - _tr.position;
            MoveToDir(aimDir);
        }

        void SetCameraPosition(float fPosX, float fPosY)
        {
            _tr.position = new Vector3(fPosX, fPosY, _tr.position.z);
        }

        void OnSetHeroPos()
        {
            _setHeroPos = true;
        }

        IEnumerator Start()
        {            
            _setHeroPos = false;
            _canUpdate = false;
            GameEvents.onSetHeroStartPosition = () => { OnSetHeroPos(); };
            // Update does nothing until this loop ends, because _canUpdate is still false.
            while (!_setHeroPos)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            //инициализация
            hero = GameManager.instance.hero;
            SetCameraPosition(hero.transform.position.x, hero.transform.position.y);
            _canUpdate = true;
        }

        void Update()
        {
            if (!_canUpdate) return;
            {
                _aimPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Flattened to z 0 so HeroDist measures only the planar offset.
                _aimPos.z = 0f;
            }

            float heroDist = HeroDist();

            // Cursor within 1 unit of the hero: the camera stays put.
            if (heroDist < 1.0f) return;

            // With inRadius 3 and outRadius 6: cursor 2 away (4) moves toward the hero, 4 away
            // (16) toward the cursor, 7 away (49) neither; exactly 3 (9) matches neither branch.
            if (heroDist < inRadius * inRadius)
            {
                MoveToHero();
            }

            if (heroDist > inRadius * inRadius && heroDist < outRadius * outRadius)
            {
                MoveToAim();
            }
            
        }
    }
}
