/*
 * Pressing the header toggles the description of the HelpItemController on its parent object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HelpItemHeader : MonoBehaviour, IPointerDownHandler {

    public void OnPointerDown(PointerEventData eventData) {
        HelpItemController controller = transform.parent.GetComponent<HelpItemController>();
        controller.ToggleDesc();
    }
}
