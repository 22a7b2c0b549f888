/*
 * Builds a popup menu on a UI canvas each time this component is enabled: a coroutine instantiates
 * a panel, an optional caption, scroll view and tooltip, then one UI object per menu_items entry,
 * stacked downward. GetH gives every vertical offset, for placing items and for sizing the scroll
 * content. Button clicks go to PressBtn, which invokes the entry's UnityEvent, then the ShowMenu
 * callback with the entry's tag, and for closing entries starts Close. Close fades the panel out,
 * destroys it with the tooltip and deactivates this object, so the next ShowMenu rebuilds
 * everything from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenriVex
{
    public class PMenu : MonoBehaviour
    {
        /// <summary>
        /// Serializable so entries can be edited in the inspector. An item_bounds of zero means the
        /// menu's btnSize is used, and item_tag is what the ShowMenu callback receives.
        /// </summary>
        [Serializable]
        public class MenuItem
        {
            public ItemType item_type;
            public string item_name;
            public int item_tag;
            public Vector2 item_bounds = Vector2.zero;
            [Multiline]
            public string tooltip_txt;
            public bool close_item;
            public UnityEngine.Events.UnityEvent recivers;

            public enum ItemType
            {
                BUTTON, IMAGE, TEXT, INPUT_TEXT
            }
            /// <summary>
            /// This holds the scene object built for the item, and it stays null until the menu has
            /// been made (and for an item that is left out).
            /// </summary>
            GameObject _go;
            public GameObject Go
            {
                get
                {
                    return _go;
                }
            }

            /// <summary>
            /// Called by MakeItem right after the scene object is created, so Go refers to the live
            /// object from then on.
            /// </summary>
            public void SetGO(GameObject go)
            {
                _go = go;
            }
        }

        public Canvas canvas;
        public GameObject btnPanelprefab;

        [Header("Item Prefabs")]
        public Button btnPrefab;
        public Image imgPrefab;
        public Text txtPrefab;

        [Header("Caption")]
        public Text captionPrefab;
        public string caption_text;

        /// <summary>
        /// List order is top-to-bottom order on screen; GetH sums the heights of the entries before
        /// an index, so each item must be placed with its own index in this list.
        /// </summary>
        public List<MenuItem> menu_items = new List<MenuItem>();
        /// <summary>
        /// btnSize is the default item size. Only the y parts of btnIntervals (gap between items)
        /// and btnStartPos (offset of the first item in a panel without scrolling) are read.
        /// </summary>
        public Vector2 btnSize = new Vector2(100, 25);
        public Vector2 btnIntervals = new Vector2(0, 5);
        public Vector2 btnStartPos = new Vector2(0, 25);
        public Vector2 bounds;
        /// <summary>
        /// In automatic bounds, frame_width.x is added on both sides and frame_width.y once, below
        /// the items.
        /// </summary>
        public Vector2 frame_width = new Vector2(5f, 5f);
        public bool use_bounds;
        public bool auto_bounds;

        [Header("Scrolling")]
        public bool use_scrolling;
        public GameObject scrollViewPrefab;
        public Vector2 sv_bounds = new Vector2(100, 100);

        GameObject scrollView;
        GameObject scrollViewImage;

        [Header("Tooltip")]
        public GameObject tooltipObjectPrefab;
        public Text tooltipTextPrefab;
        GameObject tooltipObject;

        Text tooltipText;

        public float fadein_speed;
        public float fadeout_speed;

        GameObject btnPanel;
        /// <summary>
        /// Set by ShowMenu and kept until the next ShowMenu call, which may clear it with null.
        /// </summary>
        Action<int> _callback;

        Vector2 _saveImageSize;
        public GameObject BtnPanel
        {
            get
            {
                return btnPanel;
            }
        }

        void MakeCaption()
        {
            if (captionPrefab != null)
            {
                var caption = Instantiate(captionPrefab);
                caption.text = caption_text;
                // The caption goes into btnPanel, so MakeMenu must assign btnPanel before calling
                // this. Passing false keeps the prefab's local layout instead of its world
                // position.
                caption.transform.SetParent(btnPanel.transform, false);
            }
        }

        GameObject MakeItem(MenuItem item, int item_index, float startY, GameObject panel)
        {
            GameObject go = null;
            switch (item.item_type)
            {
                case MenuItem.ItemType.BUTTON:
                    var btn = Instantiate(btnPrefab);
                    AddListener(btn, item);
                    go = btn.gameObject;
                    // The button prefab needs a direct child named Text carrying a Text component,
                    // or the next line throws.
                    Transform textChild = go.transform.FindChild("Text");
                    Text txt = textChild.GetComponent<Text>();
                    txt.text = item.item_name;
                    break;
                case MenuItem.ItemType.IMAGE:
                    var img = Instantiate(imgPrefab);
                    go = img.gameObject;
                    break;
                case MenuItem.ItemType.TEXT:
                    var tx = Instantiate(txtPrefab);
                    go = tx.gameObject;
                    tx.text = item.item_name;
                    break;
            }
            // INPUT_TEXT has no prefab, so such an item is left out of the panel.
            if (go == null)
            {
                return null;
            }

            item.SetGO(go);
            go.name = item.item_name;
            go.transform.SetParent(panel.transform, false);

            // Позиционирование элемента.
            RectTransform btn_rtr = (RectTransform)go.transform;

            Vector2 btn_size = btnSize;
            // A non-zero item_bounds replaces the whole default size, width included.
            if (item.item_bounds != Vector2.zero)
            {
                btn_size = item.item_bounds;
            }
            btn_rtr.sizeDelta = btn_size;

            // Items go downward, so the offset is negated. With defaults (height 25, gap 5) and
            // startY 25, item 0 lands at -20 and item 2 at -80.
            float y = -GetH(startY, item_index);
            btn_rtr.anchoredPosition = new Vector2(0, y);

            if (tooltipObjectPrefab != null)
            {
                // Only a prefab that carries PTooltipComponent gets a tooltip; tooltipObject
                // already exists because MakeMenu calls MakeTooltip before building items.
                PTooltipComponent tooltip = go.GetComponent<PTooltipComponent>();
                if (tooltip != null)
                    tooltip.SetMsgText(item.tooltip_txt, tooltipObject, tooltipText);
            }
            return go;
        }

        /// <summary>
        /// Расстояние от начала панели до элемента с заданным индексом.
        /// </summary>
        /// <param name="startY">Начальное смещение.</param>
        /// <param name="item_index">Индекс элемента.</param>
        /// <returns>Смещение элемента по высоте.</returns>
        float GetH(float startY, int item_index)
        {
            // Adds height plus gap for every entry before item_index, then removes one gap.
            // Example: startY 25, two default entries before: 25 + (25 + 5) * 2 - 5 = 80.
            float finish_h = 0f;
            for (int i = 0; i < item_index; i++)
            {
                MenuItem item = menu_items[i];
                Vector2 btn_size = btnSize;
                if (item.item_bounds != Vector2.zero)
                {
                    btn_size = item.item_bounds;
                }
                finish_h += btn_size.y + btnIntervals.y;
            }
            return startY + finish_h - btnIntervals.y;
        }

       
        /// <summary>
        /// The created object is discarded here; it remains reachable through the entry's Go.
        /// </summary>
        void InitButton(MenuItem item, int item_index, float startY, GameObject panel)
        {
            MakeItem(item, item_index, startY, panel);
        }

        public IEnumerator Close(int item_tag)
        {
            Debug.Log("Close");
            // The short wait gives the click handler time to return before the fade starts.
            yield return new WaitForSeconds(0.1f);
            Image img = btnPanel.GetComponent<Image>();
            // Fades from the panel's current alpha to 0 over fadeout_speed seconds, and the
            // following wait lasts as long before anything is destroyed.
            PUtils.CrossFadeAlphaImages(
                img,
                img.color.a,
                0f,
                fadeout_speed);
            yield return new WaitForSeconds(fadeout_speed);

            Destroy(btnPanel); // удаляем кнопочную панель.
            Destroy(tooltipObject);
            gameObject.SetActive(false);

            // The shared over-UI flag is cleared here, since a destroyed panel can no longer
            // report a pointer exit.
            PMouseOver.SetOverUI(false);
        }
        public void PressBtn(MenuItem item)
        {
            // Order is the entry's own event, then the menu callback, then closing; the callback
            // runs for every pressed button, closing or not.
            item.recivers.Invoke();

            if (_callback != null)
            {
                Debug.Log("RunCallback");
                _callback(item.item_tag);
            }
            if (item.close_item)
                StartCoroutine(Close(item.item_tag));
        }
        /// <summary>
        /// The lambda captures this entry, so each button reports its own item. Subclasses can
        /// override how clicks are wired.
        /// </summary>
        public virtual void AddListener(Button btn, MenuItem item)
        {
            btn.onClick.AddListener(() =>
            {
                PressBtn(item);
            }
            );
        }

        void MakeTooltip()
        {
            if (tooltipObjectPrefab != null)
            {
                // The tooltip is parented to the canvas rather than the panel and starts hidden;
                // PTooltipComponent shows and hides it.
                tooltipObject = Instantiate(tooltipObjectPrefab);
                tooltipObject.SetActive(false);
                tooltipObject.transform.SetParent(canvas.transform, false);
                tooltipObject.name = "Tooltip";

                Transform textChild = tooltipObject.transform.FindChild("Text");
                if (textChild == null)
                    Debug.LogError("tooltipText not found");

                tooltipText = textChild.GetComponent<Text>();
            }
        }

        void Awake()
        {
            // Falls back to a single default entry, which is a BUTTON because that is the enum's
            // first value.
            if (menu_items == null)
            {
                Debug.Log("null");
                menu_items = new List<MenuItem>();
                menu_items.Add(new MenuItem());
            }
        }

        void MakeMenu()
        {
            // Получаем Canvas, на которой будут размещаться все
            // элементы.
            if (canvas == null)
            {
                // Without an assigned canvas, the one held by the registered PManager is used;
                // with neither, no menu is built.
                if (PManager.instance != null)
                {
                    canvas = PManager.instance.canvas;
                }
                if (canvas == null)
                {
                    Debug.LogError("Cannot found canvas");
                    return;
                }
                else
                {
                    canvas.gameObject.SetActive(true);
                }
            }

            // Создаем основную панель.
            GameObject btn_panel = Instantiate(btnPanelprefab);
            btn_panel.name = "BtnPanel";

            // Помещаем все в кнопочную панель.
            btn_panel.transform.SetParent(canvas.transform, false);

            btnPanel = btn_panel;

            // Отображаем заголовок для всей кнопочной панели.
            MakeCaption();

            if (use_scrolling)
            {
                var sv = Instantiate(scrollViewPrefab);
                sv.name = "ScrollView";
                sv.transform.SetParent(btnPanel.transform, false);
                scrollView = sv;
                Transform img = sv.transform.FindChild("Image");
                // Accepts two scroll view layouts: a child named Image, or a child named
                // ScrollRect whose content holds the items.
                if (img == null) // flat layout
                {
                    img = sv.transform.FindChild("ScrollRect");
                    ScrollRect scr = img.GetComponent<ScrollRect>();
                    img = scr.content.transform;
                    if (img == null)
                        Debug.LogError("image not found");
                }
                scrollViewImage = img.gameObject;

                PUtils.SetImageSize(scrollView.transform, sv_bounds);

                // Sizes the scroll content to fit every item, so it must run after scrollViewImage
                // is set.
                RecalScrollSize();
            }

            MakeTooltip();

            // Устанавливаем размеры основной панели.
            if (use_bounds)
            {
                Vector2 bnd = bounds;
                // auto_bounds ignores the bounds field and works the size out from the item
                // settings.
                if (auto_bounds)
                    bnd = GetAutoBounds();
                PUtils.SetImageSize(btnPanel.transform, bnd);
            }

            // создаем кнопки.
            int i = 0;
            foreach (var item in menu_items)
            {
                // Inside the scroll content items start 5 below its top; on a plain panel they
                // start at btnStartPos.y.
                if (use_scrolling)
                    InitButton(item, i, 5f, scrollViewImage);
                else
                    InitButton(item, i, btnStartPos.y, btnPanel);
                i++;
            }
        }

        /// <summary>
        /// Пересчитывает размеры прокрутки.
        /// </summary>
        public void RecalScrollSize()
        {
            // The content's height grows with the item count, so scrolling covers every entry.
            Vector2 imageBounds = GetSVImageAutoBounds();
            PUtils.SetImageSize(scrollViewImage.transform, imageBounds);
        }
        /// <summary>
        /// Подбираем размеры панели автоматически. Опрос элементов панели.
        /// </summary>
        Vector2 GetAutoBounds()
        {
            if (use_scrolling)
            {
                // With scrolling the panel wraps the fixed scroll view: defaults give 5 * 2 + 100
                // = 110 wide and 25 + 100 + 5 = 130 high.
                return new Vector2(
                    frame_width.x * 2 + sv_bounds.x,
                    btnStartPos.y + sv_bounds.y + frame_width.y
                    );
            }

            // Per-item bounds are not counted here. Three default entries give (25 + 5) * 3 - 5 =
            // 85, so the panel is 110 by 25 + 85 + 5 = 115.
            float btn_height = (btnSize.y + btnIntervals.y) * menu_items.Count - btnIntervals.y;

            return new Vector2(
                frame_width.x * 2 + btnSize.x,
                btnStartPos.y + btn_height + frame_width.y);
        }
        Vector2 GetSVImageAutoBounds()
        {
            // width
            float x = btnSize.x;

            // heigth
            float y = GetH(0, menu_items.Count);
            // Three default entries give GetH(0, 3) = 90 - 5 = 85, so the content is 100 wide and
            // 90 high.
            return new Vector2(x, 5f + y);
        }

        IEnumerator FadeinMakeMenu()
        {
            MakeMenu();
            Image img = btnPanel.GetComponent<Image>();

            // A fadein_speed of zero or less shows the panel at once, with no fade.
            if (fadein_speed > 0)
            {
                PUtils.CrossFadeAlphaImages(img,
               0.1f, 1f, fadein_speed);
                yield return new WaitForSeconds(fadein_speed);
            }
            yield return null;
        }
        void OnEnable()
        {
            // Each enable rebuilds the whole menu, and MakeMenu runs right away, inside SetActive,
            // up to the coroutine's first yield.
            StartCoroutine(FadeinMakeMenu());
        }
        void OnDisable()
        {
        }

        /// <summary>
        /// Запрашивает POPUP меню. 
        /// </summary>
        /// <param name="txt">Заголовок панели.</param>
        public void ShowMenu(string txt, Action<int> pressbuttoncallback)
        {
            Debug.Log("ShowMenu");
            // caption_text must be set before SetActive, because enabling builds the caption at
            // once. If the object is already active, nothing is rebuilt and only the callback
            // changes.
            caption_text = txt;
            gameObject.SetActive(true);
            _callback = pressbuttoncallback;
            if (_callback != null) {
                Debug.Log("_callback != null");
            }
        }
        /// <summary>
        /// Устанавливает размеры окна.
        /// </summary>
        /// <param name="gui_tr">Элемент, размер которого берется по умолчанию.</param>
        void SetPanelSize(Transform gui_tr, float w = -1, float h = -1)
        {
            // A negative w or h (the default) takes that dimension from gui_tr, whose size is kept
            // in _saveImageSize. The result is applied to this object's own transform.
            _saveImageSize = gui_tr.GetImageSize();

            // Задаем размер btnPanel
            if (w < 0)
            {
                w = _saveImageSize.x;
            }
            transform.SetImageWidth(w);
            if (h < 0)
            {
                h = _saveImageSize.y;
            }
            transform.SetImageHeight(h);
        }

        void Update()
        {

        }
    }

}
