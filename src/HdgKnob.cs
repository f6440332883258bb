/*
 * Turns horizontal finger drags on a heading knob into a selected heading. OnPointerEnter latches
 * the finger whose touch began on the knob. Update then follows that finger each frame, adds its
 * horizontal movement times a sensitivity to the heading, and writes the wrapped whole-degree
 * value to Globals.selHeading. It also spins the knob graphic to match. While the drag lasts,
 * Globals.bottomDrawer_ignoreTouch stays true; it is cleared when the touch ends or is canceled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; // Required when using Event data.

public class HdgKnob : MonoBehaviour, IPointerEnterHandler // Required interface when using the OnPointerEnter method.
{
    public float sensitivity;

    public GameObject BottomDrawer;

    public GameObject RotButton;

    private float usedSensitivity;

    private Touch touch;

    private int pointerID;

    private bool isOnButton = false;

    private int startselHeading;

    private float startPositionX;

    private float deltaPositionX;

    private float tempSelHeading;

    private bool isFirstChange;

    private float touchTime;

    private float changeSpeed;

    private float selHeading;

    void Start()
    {
        selHeading = Globals.selHeading;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Input.touchCount > 0)
        {
            // Array.Find returns a default Touch when no finger matches. The pointer id is kept so
            // that Update can find the same finger in later frames.
            touch = System.Array.Find(Input.touches, t => t.fingerId == eventData.pointerId);
            pointerID = eventData.pointerId;

            if (touch.phase == TouchPhase.Began)
            {
                isFirstChange = true;
                isOnButton = true;

                startselHeading = Globals.selHeading;

                startPositionX = touch.position.x;

                touchTime = Time.time;

                Globals.bottomDrawer_ignoreTouch = true;
            }
        }
    }

    void Update()
    {
        if (isOnButton == true)
        {
            touch = System.Array.Find(Input.touches, t => t.fingerId == pointerID);

            deltaPositionX = touch.position.x - startPositionX;

            Debug.Log("deltaTouch: " + deltaPositionX);

            // Within 5 degrees of the aircraft's heading the gain drops to 30%, so a sensitivity
            // of 0.5 becomes 0.15.
            if (Mathf.Abs(Helper.DiffCompass(Aircraft.HDG, Globals.selHeading)) <= 5.0f)
            {
                usedSensitivity = sensitivity * 0.3f;
            }
            else
            {
                usedSensitivity = sensitivity;
            }

            selHeading += touch.deltaPosition.x * usedSensitivity;
            // C# % keeps the sign, so 360 is added first. For example, -3.2 becomes 356.8 and
            // 365.2 becomes 5.2.
            selHeading = (selHeading + 360) % 360;

            Globals.selHeading = ((int)selHeading + 360) % 360;

            // The knob turns by the same scaled amount as the heading, but in the opposite
            // direction on z.
            RotButton.transform.localEulerAngles = new Vector3(0.0f, 0.0f, RotButton.transform.localEulerAngles.z - touch.deltaPosition.x * usedSensitivity);


            // Ending the drag hands touches back to the bottom drawer.
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                isOnButton = false;
                Globals.bottomDrawer_ignoreTouch = false;
            }
        }
    }
}
