/*
 * Shows one page of level buttons at a time by cloning a template into a grid-layout panel, with
 * prev and next buttons switching between two pages. Init sizes the grid, picks the page and calls
 * CreatePanel, which clears old clones and, for each level in the page's range, calls
 * CreateButtons then ChangeSideIcon. Init runs on every enable and every page click, each time
 * starting a fresh levels list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace RenleTra
{
	public class GameLevelsV2 : MonoBehaviour {

		public class GameLevel {
			public int anarchyLevel;
			public Button button;
			public Image sideIcon;
		}

				
		public Image mainPanel;

		[Header("Panel")]
		public Image buttonsPanel;		
		public Button prevButton;		
		public Button nextButton;
		
		[Header("Button")]
		public Button buttonPrefab;
		public Sprite btnSprite;
		

		public Vector2 buttonsPanelSize = new Vector2(300, 300);		
		public Vector2 buttonsSize = new Vector2(40, 40);
		public Vector2 buttonsSpace = new Vector2(0, 0);
		public Vector2 textOffset;
		public Vector2 iconsSize = new Vector2(40, 40);		
		public Vector2 iconsOfset = new Vector2(40,40);	
		
		public int maxButtons = 20;
		
		public Color btnNormalColor = Color.white;
		public Color btnHighlightedColor = Color.red;
		public Color btnPressedColor = Color.blue;
		public Color btnDisabledColor = Color.gray;
		public Color textColor = Color.white;
		
		private List<GameLevel> levels;
		
		//0 for first maxButtons levels, 1 for second
		int _curPanelButtonsIndex;
		
		/// <summary>
		/// Cleared only when Init jumps to page 1 by itself, so that jump happens at most once.
		/// </summary>
		bool _first = true;
		
		
		
		/// <summary>
		/// One more than the saved count of open stages, so with none saved the first level is
		/// still playable.
		/// </summary>
		int Opens {
			get {
				return SavesManager.GetOpenStages() + 1;
			}
		}


		void Awake ()
		{
			_curPanelButtonsIndex = 0;
			
			mainPanel.gameObject.SetActive(false);
		}		


		private void ChangeSideIcon(GameLevel gl, int l) {
			
			if(gl.sideIcon == null) return; 
			
			var stage = StageManager.GetStageByIndex(l);
			
			gl.sideIcon.sprite = stage.icon;
			
			RectTransform sideIconRT = (RectTransform)gl.sideIcon.transform;
			
			sideIconRT.sizeDelta = iconsSize;
		
			sideIconRT.anchoredPosition = iconsOfset;
			
		}
		
		private void CreateButtons(int l) {
			
			
			GameLevel gl = new GameLevel();
			
			gl.button = Instantiate(buttonPrefab);
			gl.button.image.sprite = btnSprite;
			gl.button.name = "button" + l.ToString();
			
			ColorBlock cb = gl.button.colors;
			
			cb.normalColor = btnNormalColor;
			cb.highlightedColor = btnHighlightedColor;
			cb.pressedColor = btnPressedColor;
			cb.disabledColor = btnDisabledColor;
			
			gl.button.colors = cb;
			
			// With 3 open stages saved, Opens is 4 and levels 0 to 3 are enabled.
			gl.button.interactable = l < Opens;
			

			Transform textTransform = gl.button.transform.FindChild("Text");
			if(textTransform != null) {
				RectTransform textRT = (RectTransform)textTransform;
				textRT.anchoredPosition = textOffset;
				
				Text txt = textTransform.GetComponent<Text>();
				txt.color = textColor;
				// The label shows the 1-based number, so level 0 reads 1.
				txt.text = (l + 1).ToString ();
				
			}

			
			// Passing false keeps the clone's local layout values instead of its world position,
			// so the grid places it.
			gl.button.transform.SetParent(buttonsPanel.transform, false);
			
			gl.button.gameObject.SetActive(true);
			
			
			var stage = StageManager.GetStageByIndex(l);
			
			//save level index for button events
			StageButton sb = gl.button.GetComponent<StageButton>();
			sb.id = l;
			
			
			Transform side = gl.button.transform.FindChild("Side");
			
			if(side != null) {
				// Levels without a stage icon hide the Side child and leave sideIcon null, which
				// makes ChangeSideIcon skip them.
				if(stage.icon == null) {
					side.gameObject.SetActive(false);
				} else {
					gl.sideIcon = side.GetComponent<Image>();
					gl.sideIcon.sprite = stage.icon;
				}
			}
			
			levels.Add(gl);
			
		}
		
		
		private void DeleteButtons() {
			
			foreach(Transform child in buttonsPanel.transform) {
				child.gameObject.SetActive(false);
				// The buttons of an earlier page go; the template, if it sits here, stays.
				if(child != buttonPrefab.transform) {
					Destroy(child.gameObject);
				}
			}
			
		}
		
		
		//startL - первый уровень
		//maxL some like stop
		private void CreatePanel(int startL, int maxL) {
			
			// Deactivating the template first makes each clone start inactive until CreateButtons
			// parents it and turns it on, and keeps the template hidden.
			buttonPrefab.gameObject.SetActive(false);
			
			// Earlier buttons are hidden at once and destroyed at the end of the frame.
			DeleteButtons();
			
			for(int l = startL; l < maxL; ++l) {				
				CreateButtons(l);
				
				// Init emptied levels, so the entry for level l sits at position l - startL.
				GameLevel gl = levels[l - startL];
				
				ChangeSideIcon(gl, l);
			}			
			
		}
		
		
		public void Init() {

			//size of panel
			RectTransform panelRT = buttonsPanel.rectTransform;
			panelRT.sizeDelta = buttonsPanelSize;

			//setup layout
			GridLayoutGroup layout = buttonsPanel.GetComponent<GridLayoutGroup>();
			layout.cellSize = buttonsSize;
			layout.spacing = buttonsSpace;
			levels = new List<GameLevel>();
			
			buttonsPanel.gameObject.SetActive(true);
			
			//if first open and number of opens stage greater than number of all possible buttons 
			//open second panel else first
			if(_first && Opens > maxButtons) {
				_curPanelButtonsIndex = 1;
				_first = false;
			}
			if(_curPanelButtonsIndex == 0) {
				
				prevButton.gameObject.SetActive(false);
				nextButton.gameObject.SetActive(true);
				
				// Page 0 covers levels 0 to maxButtons-1; with maxButtons 20, page 1 below covers
				// levels 20 to 39.
				CreatePanel(0, maxButtons);

			}  else if(_curPanelButtonsIndex == 1) {
				
				nextButton.gameObject.SetActive(false);
				prevButton.gameObject.SetActive(true);

				CreatePanel(maxButtons, maxButtons + maxButtons);
				
			}
			
		}

		

		void OnEnable() {
			Init ();
		}

		/// <summary>
		/// Page clicks set the page and rebuild through Init, which recreates levels and clears the
		/// previous clones.
		/// </summary>
		public void PrevButtonClick() {
			
			_curPanelButtonsIndex = 0;
			
			Init();
		}

		
		public void NextButtonClick() {
			
			_curPanelButtonsIndex = 1;
			
			Init();
		}		
	}			
}
