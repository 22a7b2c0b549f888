/*
 * Pushes a Rigidbody2D along its local right axis at speed while rotating it toward a target. The
 * target is either the GameManager hero or an assigned transform, so the body homes in on it.
 */
using UnityEngine;

namespace RenleTra
{
    public class Turner : MonoBehaviour
    {
        public enum UpdateType {UPDATE, FIXED_UPDATE};
        public enum TargetType {HERO, SPECIFIED};

        public UpdateType updateType;
        public TargetType targetType;
        public float turnSpeed = 5f;
        public float speed = 5f;
        public Transform target;

        Transform _tr;
        Rigidbody2D _rb2D;

        void Awake()
        {
            _tr = transform;
            _rb2D = GetComponent<Rigidbody2D>();
        }

        void Turn()
        {
            switch(targetType) {
                case TargetType.HERO:
                    // HERO reads the hero's transform again every frame, replacing any assigned
                    // target.
                    target = GameManager.instance.hero.transform;
                    break;
                case TargetType.SPECIFIED:
                break;
            }
            // With no target, Turn sets neither velocity nor rotation.
            if(target == null) { return; }
            _rb2D.velocity = _tr.right * speed;
            CommonFuncs.LookAt(_tr, target.position, turnSpeed, 0f);
        }

        void Update()
        {
            Turn();
            // Turn also sets velocity every frame whenever a target exists; this line and
            // FixedUpdate apply it according to updateType.
            if(updateType == UpdateType.UPDATE)
                _rb2D.velocity = _tr.right * speed;
        }

        void FixedUpdate()
        {
            if(updateType == UpdateType.FIXED_UPDATE)
                _rb2D.velocity = _tr.right * speed;
        }
    }
}
