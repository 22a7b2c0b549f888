/*
 * Lays out a fixed, Inspector-filled list of level buttons in rows, styles them, unlocks the first
 * ones and sizes the main panel to fit. On every enable, Init passes the saved count of open
 * stages to ChangeBtnsSize, which walks g_levels in order and calls ChangeSideIcon with the same
 * index, so list position doubles as stage index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace RenleTra
{
	public class GameLevels : MonoBehaviour {

		[Serializable]
		public class GameLevel {
			public int anarchyLevel;
			public Button button;
			public Image sideIcon;
		}

				
		public Image mainPanel;
		
		public Sprite btnSprite;
		
		public Vector2 buttonsSize = new Vector2(40, 40);
		public Vector2 btnIntervals = new Vector2(30, 30);
		public Vector2 textOffset;
		public Vector2 sideIconOffset;
		

		public float frameWidth = 5;
		public float panelH = 60;
		public Color textColor = Color.white;
		
		//количество кнопок в одной панели по горизонтали
		public int buttonsInPanel = 5;
		//количество панелей
		public int panelCount = 3;

		public Color btnNormalColor = Color.white;
		public Color btnHighlightedColor = Color.red;
		public Color btnPressedColor = Color.blue;
		public Color btnDisabledColor = Color.gray;
		
		public List <GameLevel> g_levels = new List<GameLevel>();



		/// <summary>
		/// Index l picks both the list entry and the StageManager stage; entries without a side
		/// icon are left untouched.
		/// </summary>
		private void ChangeSideIcon(int l) {
			GameLevel gl = g_levels[l];
			
			if(gl.sideIcon == null) return; 
			
			var stage = StageManager.GetStageByIndex(l);
			
			gl.sideIcon.sprite = stage.icon;
			
			RectTransform sideIconRT = (RectTransform)gl.sideIcon.transform;
			
			sideIconRT.anchoredPosition = sideIconOffset;
			
		}

		private void ChangeBtnsSize(int opens = 1) {

			
			var currX = btnIntervals.x;
			var currY = btnIntervals.y;
			
			int c = 0;
			int k = 0;
			
			int buttonIndex = 0;
			foreach (GameLevel gl in g_levels) {
				
				ColorBlock cb = gl.button.colors;
				
				cb.normalColor = btnNormalColor;
				cb.highlightedColor = btnHighlightedColor;
				cb.pressedColor = btnPressedColor;
				cb.disabledColor = btnDisabledColor;
				
				gl.button.colors = cb;
				
				// With opens = 3, buttons 0, 1 and 2 are clickable and all later ones are
				// disabled.
				gl.button.interactable = buttonIndex < opens;
				
				gl.button.image.sprite = btnSprite;
				
				Transform textTransform = gl.button.transform.FindChild("Text");
				if(textTransform != null) {
					RectTransform textRT = (RectTransform)textTransform;
					textRT.anchoredPosition = textOffset;
					
					Text txt = textTransform.GetComponent<Text>();
					txt.color = textColor;
				}
				
				Transform parent = gl.button.transform.parent;
				
				// Row k's parent moves down one interval plus one panel height per earlier row:
				// with intervals (30, 30) and panelH 60, row 2 sits at y = -180.
				currY = -(btnIntervals.y * k + panelH * k);
				
				RectTransform parentRT = (RectTransform) parent;
				parentRT.anchoredPosition = new Vector2(0, currY);
				
				
				Transform imgTransform = gl.button.transform.FindChild("Image");
				RectTransform buttonRT = (RectTransform) gl.button.transform;
				buttonRT.sizeDelta = buttonsSize;

				if(imgTransform != null) {
					Image img = imgTransform.GetComponent<Image>();
					RectTransform imgRT = (RectTransform) img.transform;
					
					// With frameWidth 5 and 40x40 buttons, the frame image becomes 45x45.
					imgRT.sizeDelta = new Vector2(buttonsSize.x + frameWidth, buttonsSize.y + frameWidth);
				}
				
				// Column c gets x = interval*(c+1) + width*c, so with 30 and 40 the columns fall
				// at 30, 100, 170, 240 and 310.
				currX = btnIntervals.x * (c + 1) + buttonsSize.x * c;
				++c;
				
				buttonRT.anchoredPosition = new Vector2(currX, buttonRT.anchoredPosition.y);

				ChangeSideIcon(buttonIndex);
				
				
				if(c % buttonsInPanel == 0) {
					c = 0;
					++k;
				}
				
				++buttonIndex;
			}					

			RectTransform mainPanelRT = (RectTransform) mainPanel.transform;
			// Width adds one width and interval to the last button's x; k was already advanced if
			// the last row filled, so 15 buttons in rows of 5 give height 30*4 + 60*3 = 300.
			mainPanelRT.sizeDelta = new Vector2(currX + buttonsSize.x + btnIntervals.x, btnIntervals.y * (k + 1) + panelH * k);
			
		}


		public void Init() {
			ChangeBtnsSize ( SavesManager.GetOpenStages() + 1);
		}
		
		
		void OnEnable() {
			Init ();
		}
		// Use this for initialization
		void Start () {
		
		}
		
	}	
}
