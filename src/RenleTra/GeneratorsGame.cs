/*
 * Keeps one marker, with a distance label, for each generator and ends the stage once every
 * generator has been reported destroyed. StateEnter builds the markers, cloning the HUD distance
 * text for each label, and Update redraws every marker each frame. OnGeneratorDestroy nulls both
 * the generator and the marker at that index, which DrawMarker then skips. It finishes the stage
 * when the destroyed count reaches the array length.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    public class GeneratorsGame : GameState
    {
        class Marker
        {
            public GameObject image;
            public Text txt;

            private float textDist;
            private float minDist;

            public Marker(GameObject imgPrefab, Text txtPrefab, float amindist = 0.5f, float atextDist = 1.4f)
            {
                image = Instantiate(imgPrefab);
                txt = Instantiate(txtPrefab);

                // The cloned label is placed under the same parent as the HUD text it was copied
                // from.
                txt.transform.SetParent(txtPrefab.transform.parent);

                textDist = atextDist;
                minDist = amindist;
            }

            public void Draw(GameObject hero, GameObject target, string fmt)
            {
                CommonFuncs.DrawMarker(hero, target, txt, image, fmt, minDist,textDist, true, 90f);
            }

            public void DestroyMarker()
            {
                Destroy(image.gameObject);
                Destroy(txt.gameObject);
            }
        }

        public GameObject[] generators;
        public GameObject markerPrefab;
        public float minTargetDist = 0.5f;
        public float txtDist = 1.4f;
        
        public string markerTextFmt = "<color=yellow>{0:0.0} m</color>";

        Marker[] markers;

        private Text distText;
        private int _destroyedCount;

        private GameObject _hero;
        private bool _canUpdate;
        private Transform hud;

        public override void StateEnter()
        {
            base.StateEnter();

            _hero = GameManager.instance.hero;
            var distPanel = GameManager.instance.hud.FindPanel("ToBankDistText");
            distText = distPanel.GetComponent<Text>();

            // Markers are indexed in step with generators, so one index in OnGeneratorDestroy
            // refers to both.
            markers = new Marker[generators.Length];
            for (int gen = 0; gen < generators.Length; gen++)
            {
                markers[gen] = new Marker(markerPrefab, distText, minTargetDist, txtDist);
            }

            _canUpdate = true;
        }

        void DrawMarker(int genIndex)
        {
            var generator = generators[genIndex];
            if (generator == null) return;

            Marker mark = markers[genIndex];

            if (mark != null && _hero != null)
            {
                mark.Draw(_hero, generator, markerTextFmt);
                return;
            }
        }

        public void OnGeneratorDestroy(int index)
        {
            // This counts calls rather than distinct indices, so each generator must report
            // exactly once. With 3 generators, for example, the third call ends the stage.
            _destroyedCount++;
            generators[index] = null;

            markers[index].DestroyMarker();
            markers[index] = null;

            if (_destroyedCount >= generators.Length)
            {
                _canUpdate = false;
                StateFinish(0, string.Empty);
            }
        }

        private void Update()
        {
            if (!_canUpdate) return;

            for (int i = 0; i < generators.Length; i++)
            {
                DrawMarker(i);
            }
        }
    }
}
