/*
 * Tracks whether the pointer is over a UI element carrying this component, in one static flag
 * shared by all instances: enter sets it, exit clears it, SetOverUI overrides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PMouseOver : MonoBehaviour,
    IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    static bool _over;
    public static bool IsOverUI()
    {
        return _over;
    }
    public static void SetOverUI(bool over)
    {
        _over = over;
    }

    public void OnPointerEnter(PointerEventData data)
    {
        _over = true;
    }
    public void OnPointerExit(PointerEventData data)
    {
        _over = false;
    }

    public void OnPointerDown(PointerEventData data)
    {
    }
}
