/*
 * Moves UI focus down to the next selectable element when a configured navigation key is pressed.
 * It falls back to the event system's first selected object when nothing is selected or nothing
 * lies below. Each frame, Update first checks the keys, then resolves the current Selectable and
 * its downward neighbour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputNavigator : MonoBehaviour
{
    public KeyCode[] NavigationKeys = new KeyCode[] { KeyCode.Tab };

    EventSystem system;
    bool _keyDown;

    void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        _keyDown = false;

        if(Input.anyKeyDown)
        {
            foreach(var key in NavigationKeys)
            {
                if(Input.GetKeyDown(key))
                {
                    _keyDown = true;
                    break;
                }
            }
        }

        if(_keyDown)
        {
            var current = system.currentSelectedGameObject != null ? system.currentSelectedGameObject.GetComponent<Selectable>() : null;
            var next = current != null ? current.FindSelectableOnDown() : null;

            if(next != null)
            {
                var inputfield = next.GetComponent<InputField>();

                if(inputfield != null)
                {
                    // Sending a pointer click to an input field before selecting it lets the field
                    // react as if clicked.
                    inputfield.OnPointerClick(new PointerEventData(system));
                }

                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));

            }
            else
            {
                system.SetSelectedGameObject(system.firstSelectedGameObject, new BaseEventData(system));
            }
        }
    }
}
