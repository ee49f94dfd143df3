/*
 * Forwards pointer presses and releases to PlayManager. Inventory slots are identified by the
 * parent object's name parsed as a 1-based number, so slot "1" becomes index 0. A release over a
 * non-numeric target passes -1, and a release over nothing goes to Click_Up_Ground.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class MouseClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private PlayManager playmanager;

    private void Start()
    {
        playmanager = GameObject.FindWithTag("GameController").GetComponent<PlayManager>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        playmanager.Click_Down_Inventory(int.Parse(eventData.pointerCurrentRaycast.gameObject.transform.parent.name) - 1);
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(eventData.pointerCurrentRaycast.gameObject != null)
        {
            try
            {
                int num = int.Parse(eventData.pointerCurrentRaycast.gameObject.transform.parent.name) - 1;
                playmanager.Click_Up_Inventory(num);
            }
            catch
            {
                playmanager.Click_Up_Inventory(-1);
            }
        }
        else
        {
            playmanager.Click_Up_Ground();
        }
        
    }
}
