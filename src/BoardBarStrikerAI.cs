using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The knob on the bar under the practice board. Dragging it slides the striker along its
/// baseline, as the knob's x is the striker's x. StrikerAI enables it only on the player's turn.
/// </summary>
public class BoardBarStrikerAI : MonoBehaviour, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        RectTransform knob = GetComponent<RectTransform>();
        RectTransform bar = transform.parent as RectTransform;
        // The knob stays inside the bar.
        float limit = (bar.rect.width - knob.rect.width) / 2;
        float x = Mathf.Clamp(bar.InverseTransformPoint(eventData.position).x, -limit, limit);
        knob.anchoredPosition = new Vector2(x, knob.anchoredPosition.y);
        Singelton<GameManagerAI>.Instance.strikerAI.MirrorBarStriker(knob.anchoredPosition);
    }

    /// <summary>
    /// Puts the knob back in the middle of the bar.
    /// </summary>
    public void ResetPosition()
    {
        RectTransform knob = GetComponent<RectTransform>();
        knob.anchoredPosition = new Vector2(0, knob.anchoredPosition.y);
    }
}
