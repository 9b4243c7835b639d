/*
 * Turns pointer events on the touch area into reactive values that notify on every event, even
 * when unchanged. A press sets the start point, and each drag publishes its step and the offset
 * from the start. Release publishes the final offset, the release point and the hold time that
 * Update counts while the pad is pressed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The play screen's touch area: where the pointer is, was pressed and released, in screen points.
/// </summary>
public class TouchPad : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public Vector3ReactiveProperty pointV3, downPointV3, upPointV3, deltaV3, deltaDragV3;
    //время от нажатия до отпускания, публикуется при отпускании
    public FloatReactiveProperty timeDrag;
    //сколько держим палец
    public float timeDeltaDrag;
    private bool isDown;

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        timeDeltaDrag = 0;
        pointV3.SetValueAndForceNotify(eventData.position);
        deltaV3.SetValueAndForceNotify(Vector3.zero);
        downPointV3.SetValueAndForceNotify(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        pointV3.SetValueAndForceNotify(eventData.position);
        deltaDragV3.SetValueAndForceNotify(eventData.delta);
        // The offset is from the press point: pressing at (0, 0) and dragging to (30, 40) gives
        // (30, 40), whatever the steps between.
        deltaV3.SetValueAndForceNotify(pointV3.Value - downPointV3.Value);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        pointV3.SetValueAndForceNotify(eventData.position);
        deltaV3.SetValueAndForceNotify(pointV3.Value - downPointV3.Value);
        upPointV3.SetValueAndForceNotify(eventData.position);
        timeDrag.SetValueAndForceNotify(timeDeltaDrag);
        timeDeltaDrag = 0;
    }

    private void Update()
    {
        if (isDown)
        {
            timeDeltaDrag += Time.deltaTime;
        }
    }
}
