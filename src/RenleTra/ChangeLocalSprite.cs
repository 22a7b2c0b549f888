/*
 * In Awake, replaces this object's sprite with a localized variant from GameSettings.local, chosen
 * by spriteType. ORIGINAL has no case, so the sprite set on the object is kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    public class ChangeLocalSprite : MonoBehaviour {
	
        public enum SpriteType
        {
            /// <summary>
            /// The explicit -1 makes the real sprites start at 0 and leaves ORIGINAL outside them.
            /// </summary>
            ORIGINAL = -1,
            TOWN_FOOD,
            TOWN_GASTRONOM,
            BANK_LONG,
            BANK_TALL,
        }

        public SpriteType spriteType;

        void Awake()
        {
            // The cast needs the Renderer to be a SpriteRenderer; any other renderer throws
            // InvalidCastException.
            var spriteRend = (SpriteRenderer)GetComponent<Renderer>();

            switch (spriteType)
            {
                case SpriteType.BANK_LONG:
                    spriteRend.sprite = Singleton<GameSettings>.Instance.local.bank_long;
                    break;
                case SpriteType.BANK_TALL:
                    spriteRend.sprite = Singleton<GameSettings>.Instance.local.bank_tall;
                    break;
                case SpriteType.TOWN_FOOD:
                    spriteRend.sprite = Singleton<GameSettings>.Instance.local.town_food;
                    break;
                case SpriteType.TOWN_GASTRONOM:
                    spriteRend.sprite = Singleton<GameSettings>.Instance.local.town_gastronom;
                    break;
            }
        }
    }
}
