/*
 * Points an arrow from the hero toward Target and shows a distance text while the stage is active.
 * Entering spawns the arrow and runs Init one second later, and Update draws nothing until Init
 * sets _canUpdate. Exiting destroys the arrow, stops updates and hides the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    public class ArrowToTarget : GameState
    {
        public GameObject arrowPrefab;
        private GameObject arrow;
        public Transform Target;
        public float arrowToTargetDistance = 1f;
        private GameObject _hero;
        private Text distText;
        private bool _canUpdate;
        private Vector3 _targetpos;

        private void Init()
        {
            var distPanel = GameManager.instance.hud.FindPanel("ToBankDistText");
            distText = distPanel.GetComponent<Text>();
            _hero = GameManager.instance.hero;
            _canUpdate = true;
        }

        public override void StateEnter()
        {
            base.StateEnter();
            arrow = Instantiate(arrowPrefab);
            // Init is delayed by one second through Invoke, so Update returns early until then.
            Invoke("Init", 1f);
        }

        public override void StateExit()
        {
            base.StateExit();
            Destroy(arrow);
            _canUpdate = false;
            // distText is still null if the stage exits before the delayed Init has run.
            if (distText != null)
            {
                distText.gameObject.SetActive(false);
            }
        }

        void DrawArrow()
        {
            if (Target == null) return;

            var arrowDist = arrowToTargetDistance;
            if (arrow != null && _hero != null)
            {
                var bounds = Camera.main.OrthographicBounds();
                bounds.center = new Vector3(bounds.center.x, bounds.center.y, 0);
                var targetPos = Target.position;

                // This is the squared distance from the camera's view box, flattened to z 0, to
                // the target, and it is zero when the target lies inside the box. An on-screen
                // target with the default 1 puts the arrow at 1 + 0 + 1.44 = 2.44, and the
                // distance grows as the target leaves the view.
                var boxDistanceSquared = bounds.SqrDistance(targetPos);
                var dist = Mathf.Sqrt(boxDistanceSquared);
                arrowDist = arrowToTargetDistance + dist + 1.44f;

                if(distText!=null)
                if (!distText.gameObject.activeSelf)
                    distText.gameObject.SetActive(true);

                CommonFuncs.DrawArrowAndText(arrow.transform, _hero.transform, Target, arrowDist, distText);
            }
        }

        private void Update()
        {
            if (!_canUpdate) return;
            
            DrawArrow();
        }
    }
}
