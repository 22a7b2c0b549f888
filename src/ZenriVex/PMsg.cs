using UnityEngine;
using UnityEngine.UI;

namespace ZenriVex
{
    public class PMsg : MonoBehaviour
    {
        /// <summary>
        /// содержит текст
        /// </summary>
        public string msg;
        /// <summary>
        /// время жизни сообщения
        /// </summary>
        public float destroyTime;

        /// <summary>
        /// флаг установки сообщения в Awake
        /// </summary>
        public bool runInAwake;
        private void Awake()
        {
            if (runInAwake)
                SetMsg(msg, destroyTime);
        }

        /// <summary>
        /// Устанавливает текст сообщения
        /// </summary>
        /// <param name="newMsg">сообщение</param>
        /// <param name="time">время жизни</param>
        public void SetMsg(string newMsg, float time = 0f)
        {
            // A positive time starts the destroy timer, and calling this again starts another
            // timer without cancelling the first.
            if (time > 0f)
                Destroy(gameObject, time);

            msg = newMsg;

            // The text goes to a direct child named Text, and with no such child the message is
            // stored but not shown.
            Transform textChild = transform.FindChild("Text");
            if (textChild != null)
            {
                Text txt = textChild.GetComponent<Text>();
                txt.text = msg;
            }
        }
        void Start()
        {
        }
        void Update()
        {
        }
    }
}
