/*
 * Shows a label on a UI button and, on press, hands this button to recivers.SendSignals. The label
 * comes from txt, either applied on Awake when runInAwake is set or later through SetMsg.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenriVex
{
    public class PButton : MonoBehaviour
    {
        /// <summary>
        /// Содержит текст.
        /// </summary>
        public string txt;
        /// <summary>
        /// Устанавливать текст в Awake.
        /// </summary>
        public bool runInAwake;

        public SignalSender recivers;
        private void Awake()
        {
            if (runInAwake)
                SetMsg(txt);
        }
        private void Start()
        {
        }

        /// <summary>
        /// Устанавливает текст кнопки.
        /// </summary>
        /// <param name="newMsg">Название кнопки.</param>
        public void SetMsg(string newMsg)
        {
            txt = newMsg;

            // GetComponentInChildren also checks this object itself, so the first Text found gets
            // the label. With none, only the txt field changes.
            Text txtGUI = GetComponentInChildren<Text>();
            if (txtGUI != null)
                txtGUI.text = txt;
        }
        public void PressButton(int param)
        {
            recivers.SendSignals(this);
        }

        private void Update()
        {
        }
    }
}
