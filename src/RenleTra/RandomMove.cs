/*
 * Wanders an object between random points around the place where it was enabled. After a random
 * pause it asks GameManager.CalcMobPos for a point between the min and max distances, flips the
 * sprite to face that point, then moves toward it each frame until it is within minDist, and the
 * cycle repeats. _canMove stops movement while the next point is being chosen.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{
    public class RandomMove : MonoBehaviour
    {

        public float speed = 5f;
        public float turnSpeed = 5f;
        public float stayAtPointMinTime = 1f;
        public float stayAtPointMaxTime = 5f;
        public GameObject actorSprite;
        public bool facingRight = true;
        public bool lookAtPath;

        [Header("Random move")]
        public float minRandomPointDist = 1f;
        public float maxRandomPointDist = 3f;
        float minDist = 0.2f;
        bool _canMove = false;

        Vector2 startPos, spawnAreaSize, nearPoint;
        Transform _tr;

        void Awake()
        {
            _tr = transform;
        }

        void OnEnable()
        {
            // The anchor is reset on every enable, so a reused object wanders around its new spot.
            startPos = _tr.position;
            _canMove = true;
            StartCoroutine(NearRandomPoint());
        }

        void OnDisable() {
            // Drops any pending pause so a re-enabled object starts a fresh cycle.
            StopAllCoroutines();
        }

        IEnumerator NearRandomPoint(bool needDelay = true)
        {
            // Cleared before the pause so Update stops moving the object; set again only once
            // nearPoint is ready.
            _canMove = false;
            if(needDelay) {
                yield return new WaitForSeconds(Random.Range(stayAtPointMinTime, stayAtPointMaxTime));
            }
            nearPoint = GameManager.instance.CalcMobPos(minRandomPointDist, maxRandomPointDist, startPos, out spawnAreaSize, false);
            // Flips only when the target lies on the side the sprite is not facing; an equal x
            // leaves the sprite as it is.
            if (_tr.position.x < nearPoint.x && !facingRight)
                facingRight = CommonFuncs.Flip(facingRight, actorSprite, false);
            else if (_tr.position.x > nearPoint.x && facingRight)
                facingRight = CommonFuncs.Flip(facingRight, actorSprite, false);
            _canMove = true;
        }


        void Move()
        {
			if(!_canMove) {
				return;
			}
			
            _tr.position = Vector2.MoveTowards(_tr.position, nearPoint, speed * Time.deltaTime);
            // The coroutine clears _canMove at once, so arriving starts exactly one new cycle.
            if (Vector2.Distance(_tr.position, nearPoint) < minDist)
                StartCoroutine(NearRandomPoint());
        }

        void Update()
        {
            if (!_canMove)
                return;
            Move();
            CommonFuncs.LookAt(_tr, nearPoint, turnSpeed, -180f);
        }
    }
}
