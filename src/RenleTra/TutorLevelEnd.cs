/*
 * Plays an end-of-level victory sequence as a game state and then hands control back through
 * StateFinish. StateEnter hides and wires the shared level-end popup, then DoStart runs
 * VictoryCutScene, which freezes the hero and camera, stops the life timer, sets off a string of
 * explosions, swaps the Bankomat object to its ruined sprite and counts kills and money up on the
 * popup. The Continue button appears only after both counts finish. Pressing it fades the popup
 * out, and after fadeOutTime PopupOff restarts the camera, sets levelEndPressContinue and finishes
 * the state.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

using FenvoLio;

namespace RenleTra
{
	public class TutorLevelEnd : GameState
	{
		
		public float popupDelay = 1f;
		public Canvas popupCanvas;
		public Image popupImage;
		public float fadeInTime = 0.5f;
		public float fadeOutTime = 0.5f;
		public Text headerText;
		public Text text02;
		public Text text03;
		public int statsSound;
		public float delayBetweenStat = 0.5f;
		public Button closeButton;

		[Header("Ruines")]
		public float ruinesDelay = 1f;
		public int destroyedSoundID = -1;
		public Sprite bankomatRuines;

		[Header("Boom")]
		public GameObject boomPrefab;
		public int boomSound_id = -1;
		/// <summary>
		/// Colliders carrying any of these tags get no push from Detonate.
		/// </summary>
		public List<string> splashIgnoreTags = new List<string>(new string[] { "Wall", "Bullet", "Player" });
        public int boomCount = 10;
        /// <summary>
        /// After each explosion the cut scene waits a random time in [boomIntervalMin,
        /// boomIntervalMax] before the next one.
        /// </summary>
        public float boomIntervalMin = 0.5f;
        public float boomIntervalMax = 1f;

        [Header("Musik")]
        public float fadeOutBaseMusic = 1.0f;
        public float delayVictoryMusic = 1.0f;
        public float fadeInVictoryMusic = 1.0f;
        public int victoryMusikId = -1;

        public bool victoryMisicLoop = false;


        bool canUpdate;
		HeroController hc;
		HeroHealth hh;
		APCamera apcamera;
        /// <summary>
        /// Set by the first Continue click so that later clicks before the state finishes are
        /// ignored; the cut scene resets it once the button is shown.
        /// </summary>
        private bool _pressing;

        /// <summary>
        /// Started as its own coroutine, so the music change overlaps the explosions instead of
        /// delaying them.
        /// </summary>
        IEnumerator PlayVictoryMusic()
        {
            Singleton<GameSettings>.Instance.StopCurrentMusic(this.fadeOutBaseMusic);
            yield return new WaitForSeconds(this.delayVictoryMusic);

            Singleton<GameSettings>.Instance.StartMusic(victoryMusikId, this.fadeInVictoryMusic, 0f, 0f);
        }

        void HintPopup()
        {
            // The popup text is shown only when the hero has a HeroPopup, but the victory sound
            // plays either way.
            HeroPopup heroPopup = hc.GetComponent<HeroPopup>();
            if ( heroPopup != null )
            {
                heroPopup.PopupMsg( Singleton<LocalizManager>.Instance.GetLocalizedValue("hintVictoryCray"), Singleton<GameSettings>.Instance.GlobalParams.heroPopupTime);
            }
            
            SoundManager.instance.PlaySelfSound( Singleton<GameSettings>.Instance.local.soundVictoryCray_id );
        }
		
		void InitPopup(bool activate)
		{
			// Every call replaces the popup fields, Inspector values included, with the shared
			// widgets from BonusCanvasManager.
			popupCanvas = BonusCanvasManager.instance.Canvas;
			popupImage = BonusCanvasManager.instance.LevelEndScreen;

			headerText = BonusCanvasManager.instance.Le_Text01;
			text02 = BonusCanvasManager.instance.Le_Text02;
			text03 = BonusCanvasManager.instance.Le_Text03;

			closeButton = BonusCanvasManager.instance.Le_CloseButton;
			// StateEnter and the cut scene both call this, so the listener of an earlier call is
			// removed before it is added again; the _pressing guard absorbs a second click.
			closeButton.onClick.RemoveListener(PressContinueButton);
			closeButton.onClick.AddListener(PressContinueButton);

			popupCanvas.gameObject.SetActive(activate);
			popupImage.gameObject.SetActive(activate);
		}
		
		IEnumerator VictoryCutScene()
		{	
			// Kept hidden until both stat counts have finished, so Continue cannot be pressed
			// mid-sequence.
			closeButton.gameObject.SetActive(false);
			
			apcamera.CameraStop();

			hc.SetAnimatorSpeed(0f);
			hh.damageImage.gameObject.SetActive(false);
			hh.StopBlinks();
			
			// With its controller and health components disabled, the hero neither moves nor takes
			// damage for the rest of the sequence.
			hc.enabled = false;
			hh.enabled = false;

            yield return new WaitForSeconds( 0.0f );
            GamerController.Session.LifeLevels.StopTimer();

			yield return new WaitForSeconds(0f);
			GameManager.instance.enemyGenerator.LevelEnd();

            StartCoroutine( this.PlayVictoryMusic() );
            
			yield return new WaitForSeconds(0.1f);
			HintPopup();

            #region Bang-Bang

            for (int i = 0; i < boomCount; i++)
            {
                // Each explosion lands 1 to 2 units from this object's position. Because
                // applyImpulse is false, only the effect and the sound play, and no bodies are
                // pushed.
                Vector2 boomPos = CalcBoomPos(transform.position, 1, 2);
                Detonate(boomPos, 4f, 10f, false);
                yield return new WaitForSeconds(UnityEngine.Random.Range(boomIntervalMin, boomIntervalMax));
            }
            #endregion

            yield return new WaitForSeconds(ruinesDelay);
            
			DeadBankomat();
			
			yield return new WaitForSeconds(popupDelay);

			InitPopup(true);

			// The stage id is shown plus one, so stage id 0 appears as 1. Both stat lines start at
			// 0 and are counted up below.
			headerText.text = string.Format( Singleton<LocalizManager>.Instance.GetLocalizedValue("le_headerTxt"), StageManager.CurrentStageId+1);            
			text02.text = string.Format( Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt02"), 0);
			text03.text = string.Format( Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt03"), 0);
			
            CommonFuncs.CrossFadeAlphaImages(popupImage, 0f, 1f, fadeInTime);

            int kills = GamerController.Statistics.GetTotalKills();
            // countAnimation is how many values pass per frame. With 40 kills it is 2, so the loop
            // yields at 0, 2, … 40, which takes 21 frames. With 10 kills, 10/15 is 0 and is raised
            // to 1, so every value gets its own frame.
            int countAnimation = kills / 15;
            if (countAnimation == 0) countAnimation = 1;
            for (int i = 0; i <= kills; i++) {
                text02.text = String.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt02"), i);
                if (i % countAnimation == 0 ) yield return null;
            }
            SoundManager.instance.PlaySelfSound( statsSound );

			yield return new WaitForSeconds(delayBetweenStat);
			// heroDollars is rounded to the nearest whole number, then counted with the same
			// values-per-frame rule as the kills.
			int money = Mathf.RoundToInt( Singleton<GameSettings>.Instance.heroDollars );
			countAnimation = money / 15;
            if (countAnimation == 0) countAnimation = 1;

			for (int i = 0; i <= money; i++) {
                text03.text = String.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt03"), i);
                if (i % countAnimation == 0) yield return null;
            }
            SoundManager.instance.PlaySelfSound( statsSound );
			
			yield return new WaitForSeconds(0.1f);

			closeButton.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(0.1f);
            Singleton<JoystickManager>.Instance.UpdateUI();
            // Reopens the Continue guard now that the button is visible.
            _pressing = false;
        }

		public void PressContinueButton()
		{
            if (this._pressing) return;
            this._pressing = true;
            // Resets the time scale so the fade and the Invoke delay below run at normal speed.
            Time.timeScale = 1.0f;
            CommonFuncs.CrossFadeAlphaImages(popupImage, 1f, 0f, fadeOutTime);
            // PopupOff runs only after the fade, so the popup is deactivated once it has turned
            // transparent.
            Invoke("PopupOff", fadeOutTime);
        }

        void PopupOff()
        {
			popupImage.gameObject.SetActive(false);
			popupCanvas.gameObject.SetActive(false);
			
			apcamera.CameraStart();

			// TutorState03 clears this flag when the mini-boss dies, and it is set again here once
			// the player closes the popup.
			Singleton<GameSettings>.Instance.levelEndPressContinue = true;
		
			Finish();
        }

		void Awake()
		{
			apcamera = Camera.main.GetComponent<APCamera>();
		}

		/// <summary>
		/// canUpdate stays false for the whole cut scene and becomes true only after
		/// VictoryCutScene completes.
		/// </summary>
		IEnumerator DoStart()
		{
			hc = GameManager.instance.GetHeroController();
			hh = hc.GetComponent<HeroHealth>();
			
			canUpdate = false;

			yield return new WaitForSeconds(0f);		
        
            yield return StartCoroutine(VictoryCutScene());

            canUpdate = true;
		}

		/// <summary>
		/// InitPopup(false) binds the Continue listener and hides the popup before the cut scene
		/// starts filling it.
		/// </summary>
		public override void StateEnter()
		{
			InitPopup(false);
			base.StateEnter();
			StartCoroutine(DoStart());
		}

        void Finish () {
	        StateFinish(0, string.Empty);
        }

        /// <summary>
        /// Picks a random point on an ellipse around the target: horizontal radius in [hMin, hMax],
        /// vertical in the same range times displaySizeCoef. The result is then passed through
        /// the pathfinder's NormalizeXY.
        /// </summary>
        Vector2 CalcBoomPos(Vector3 targetPosition, float hMin, float hMax, float displaySizeCoef = 1)
        {
            float yMin = hMin * displaySizeCoef;
            float yMax = hMax * displaySizeCoef;
            // Random.Range with int arguments returns a whole-degree angle from 0 to 359. For
            // example, angle 90 gives sin 1 and cos 0, so the point sits xRadius to the right of
            // the target at the same height.
            float angle = UnityEngine.Random.Range(0, 360);
            float xRadius = UnityEngine.Random.Range(hMin, hMax);
            float yRadius = UnityEngine.Random.Range(yMin, yMax);
            float yOffset = yRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
            float xOffset = xRadius * Mathf.Sin(angle * Mathf.Deg2Rad);
            float x = targetPosition.x + xOffset;
            float y = targetPosition.y + yOffset;
            Vector2 v = new Vector2(x, y);
            v = Pathfinder2D.Instance.NormalizeXY(v);
            return new Vector2(v.x, v.y);
        }

		void Detonate( Vector2 explosionPosition, float splashRadius, float splashPower, bool applyImpulse )
		{
			if ( boomPrefab != null )
			{
				var item = Instantiate(boomPrefab, explosionPosition, Quaternion.identity);
				item.SetActive(true);
				item.name = boomPrefab.name;
			}

			SoundManager.instance.PlaySelfSound( boomSound_id );

			// Without an impulse the explosion is only seen and heard.
			if ( !applyImpulse )
				return;

			Collider2D[] objectsInRange = Physics2D.OverlapCircleAll(explosionPosition, splashRadius);

			foreach (Collider2D col in objectsInRange) 
			{
				bool ignore = false;
				
				foreach ( string ignoreTag in splashIgnoreTags )
				{
					if ( col.CompareTag( ignoreTag ) )
					{
						ignore = true;
						break;
					}
				}

				if ( ignore )
					continue;

				Rigidbody2D rb = null;
				
				// The Rigidbody2D is looked up on the collider first and then on its direct
				// parent, so colliders on children of a body push that body.
				rb = col.GetComponent<Rigidbody2D>();
				if ( rb == null && col.gameObject.transform.parent != null )
				{
					rb = col.gameObject.transform.parent.GetComponent<Rigidbody2D>();
				}

				if ( rb != null )
				{
					Vector2 colliderPos;
					colliderPos = col.transform.position;
					
					Vector2 forcevector;
					// The force is the offset from the blast times splashPower, so it grows with
					// distance. A collider 2 units away with power 10 gets a push of magnitude 20,
					// and one at the blast centre gets none.
					forcevector = colliderPos - explosionPosition;

					rb.AddForce(forcevector * splashPower);
				}
			}
		}

		void DeadBankomat()
		{
			SoundManager.instance.PlayingSound(destroyedSoundID);

			// Requires a scene object named Bankomat whose Renderer is a SpriteRenderer; otherwise
			// the lookups or the cast throw.
			GameObject bankomat = GameObject.Find("Bankomat");

			// With its collider disabled, the ruined object no longer takes part in collisions.
			bankomat.GetComponent<Collider2D>().enabled = false;
			SpriteRenderer spr = (SpriteRenderer)bankomat.GetComponent<Renderer>();
			spr.sprite = bankomatRuines;
		}

		void Update()
		{
			if ( !canUpdate )
				return;
		}
	}
}
