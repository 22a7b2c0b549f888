/*
 * Singleton debug hook. DebugTxt pairs a text with a colour, while AddText and OnGUI do nothing.
 */
using UnityEngine;

namespace RenleTra
{
    public class DebugManager : Singleton<DebugManager>
    {

        public class DebugTxt
        {
            public string txt;
            public Color color;
        }

        public void AddText(string txt, Color Color)
        {
        }


        void OnGUI()
        {
        }
    }
}
