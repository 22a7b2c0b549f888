/* Показывает подсказки при наведении указателя мыши. Прикрепляется к объекту UGUI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace ZenriVex
{
    /// <summary>
    /// Shows a shared tooltip object with this element's message while the pointer is over it and
    /// hides it on exit. It does nothing until SetMsgText has supplied the message and the tooltip
    /// objects.
    /// </summary>
    public class PTooltipComponent : MonoBehaviour,
        IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {

        GameObject tooltipObject;
        Text tooltipText;
        string _msg;
        public void SetMsgText(string msg, GameObject atooltipObject, Text atooltipText)
        {
            _msg = msg;
            tooltipObject = atooltipObject;
            tooltipText = atooltipText;
        }
        public void OnPointerEnter(PointerEventData data)
        {
            // Only an exactly empty message is skipped; a null message does not equal string.Empty
            // and goes on.
            if (_msg == string.Empty)
                return;

            if (tooltipObject == null)
                return;
            tooltipText.text = _msg;
            tooltipObject.SetActive(true);
        }
        public void OnPointerExit(PointerEventData data)
        {
            if (tooltipObject == null)
                return;
            // Exit hides the shared tooltip, whichever element showed it.
            tooltipObject.SetActive(false);

        }

        public void OnPointerDown(PointerEventData data)
        {
        }
    }
}
