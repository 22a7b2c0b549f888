/*
 * Adds nothing to GameState; it only gives this stage its own type.
 */
using UnityEngine;

namespace RenleTra
{
    public class EndGame : GameState
    {
        public EndGame()
        {

        }
    }
}
