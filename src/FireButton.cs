/*
 * Exposes the touch state of a UI button as the static isPressed, set on pointer down and cleared
 * on pointer up, for other scripts to poll.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class FireButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    // Track whether the fire button is pressed.
    public static bool isPressed;

    public void OnPointerDown(PointerEventData eventData) {
        isPressed = true;
    }
    public void OnPointerUp(PointerEventData eventData) {
        isPressed = false;
    }

    void Update()
    {
        
    }
}
