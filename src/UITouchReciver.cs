/*
 * Raises the OnPointDown event with the pointer data when the UI element is pressed; with no
 * subscribers nothing happens.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class UITouchReciver : UIBehaviour, IPointerDownHandler
{
    public delegate void OnPointDownDelegate(PointerEventData d);
    public event OnPointDownDelegate OnPointDown;
    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnPointDown != null)
        {
            OnPointDown(eventData);
        }
    }
}
