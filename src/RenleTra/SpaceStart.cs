/*
 * Starts the space level: it turns rage off, waits initDelay and then polls until GameManager
 * reports it is initialized. It then puts the hero into starShip, shows a hint if the hero has a
 * HeroPopup and finishes.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{
    public class SpaceStart : GameState
    {
        public GameObject starShip;
        public float initDelay = 0.4f;

        private HeroController _hc;

        IEnumerator WaitInitHero()
        {
            while (!GameManager.instance.Inited)
            {
                // The check runs every 0.05 seconds with no time limit, so the stage stays here
                // until Inited is true.
                yield return new WaitForSeconds(0.05f);
            }
        }

        IEnumerator DelayInit()
        {
            yield return new WaitForSeconds(initDelay);
            _hc = GameManager.instance.GetHeroController();
            yield return StartCoroutine(WaitInitHero());

            // The controller is fetched again after the wait, so CheckEnterCar uses the one
            // present once initialization is done.
            _hc = GameManager.instance.GetHeroController();
            _hc.CheckEnterCar(starShip);

            var heroPopup = _hc.GetComponent<HeroPopup>();
            if (heroPopup != null)
            {
                heroPopup.PopupMsg(Singleton<LocalizManager>.Instance.GetLocalizedValue("hintSpecialWeaponKey"),
                    Singleton<GameSettings>.Instance.GlobalParams.heroPopupTime);
            }

            StateFinish(0, string.Empty);
        }

        public override void StateEnter()
        {
            base.StateEnter();
            Singleton<RageManager>.Instance.RageEnabled = false;

            StartCoroutine(DelayInit());
        }

        public override void StateExit()
        {
            base.StateExit();
        }
    }
}
