using UnityEngine;
using UnityEngine.UI;
using RenleTra;
using ZenriVex;

namespace TestPrototips {
  public class TestMainMenu: MonoBehaviour {
    public GameObject menu;
    public GameObject scroll_List;
    public PMenu game_log;
    public float log_line_h = 15f;

    private void CreateMenu() {
      Debug.Log("CreateMenu");
      menu.SetActive(true);
    }

    private void CreateScrollView() {
      Debug.Log("CreateScrollView");
      scroll_List.SetActive(true);
    }

    /// <summary>
    /// Assumes game_log has at least one menu item whose object carries a Text; otherwise indexing
    /// or the text access fails.
    /// </summary>
    private void TestLog() {
      PMenu.MenuItem m_i = game_log.menu_items[0];
      Text t_go = m_i.Go.GetComponent<Text>();
      // Each call grows the first item by one line height, e.g. 15 to 30 with the default
      // log_line_h.
      m_i.item_bounds = new Vector2(m_i.item_bounds.x, m_i.item_bounds.y + log_line_h);
      RectTransform rt = (RectTransform)m_i.Go.transform;
      rt.sizeDelta = m_i.item_bounds;
      // The appended number is the text length before this line is added.
      t_go.text += "\ntest log <color=green>" + t_go.text.Length + "</color>";
      // Called after the item is resized so the scroll size reflects the new height.
      game_log.RecalScrollSize();
    }


    void Update() {
    }
  }

}
