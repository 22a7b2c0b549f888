using UnityEngine;

namespace ZenriVex
{
    public static class PExtensions
    {
        /// <summary>
        /// Изменяет альфа канал цвета.
        /// </summary>
        /// <param name="c">Цвет.</param>
        /// <param name="a">Альфа канал для установки.</param>
        /// <returns>Цвет с установленной A.</returns>
        public static Color SetA(this Color c, float a)
        {
            // Color is a struct, so the caller's value is untouched and only the returned copy
            // carries the new alpha.
            c = new Color(c.r, c.g, c.b, a);
            return c;
        }
    }
}
