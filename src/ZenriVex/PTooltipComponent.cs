/* Показывает подсказки при наведении указателя мыши. Прикрепляется к объекту UGUI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace ZenriVex
{
    public class PTooltipComponent : MonoBehaviour,
        IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {

        GameObject toltipObject;
        Text tooltipText;
        string _msg;
        public void SetMsgText(string m, GameObject atoltipObject, Text atooltipText)
        {
            _msg = m;
            toltipObject = atoltipObject;
            tooltipText = atooltipText;
        }
        public void OnPointerEnter(PointerEventData data)
        {
            // Only an exact empty string is skipped, so a null message would still show the
            // tooltip with no text.
            if (_msg == string.Empty)
                return;

            // A component that never received SetMsgText has no tooltip object and does nothing.
            if (toltipObject == null)
                return;
            tooltipText.text = _msg;
            toltipObject.SetActive(true);
        }
        public void OnPointerExit(PointerEventData data)
        {
            if (toltipObject == null)
                return;
            toltipObject.SetActive(false);

        }

        public void OnPointerDown(PointerEventData data)
        {
        }
    }
}
