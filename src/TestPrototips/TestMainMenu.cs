/*
 * A Unity test component that shows a menu and a scroll list by activating their objects. It also
 * appends a line to the first item of a PMenu log, growing that item's height before the menu
 * recalculates its scroll size.
 */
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

    private void TestLog() {
      PMenu.MenuItem item = game_log.menu_items[0];
      Text itemText = item.Go.GetComponent<Text>();
      // Only the height grows. For example, bounds of (200, 30) with log_line_h 15 become (200,
      // 45), and the RectTransform is then sized to match.
      item.item_bounds = new Vector2(item.item_bounds.x, item.item_bounds.y + log_line_h);
      RectTransform rt = (RectTransform)item.Go.transform;
      rt.sizeDelta = item.item_bounds;
      // Length is read before the append, so it shows the text length before this line was added.
      itemText.text += "\ntest log <color=green>" + itemText.text.Length + "</color>";
      game_log.RecalScrollSize();
    }


    void Update() {
    }
  }

}
