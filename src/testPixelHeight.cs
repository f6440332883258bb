/*
 * Every frame, logs the attached RectTransform's rect height and width, and each value converted
 * from screen to world space by the main camera.
 */
using UnityEngine;

public class testPixelHeight : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Debug.Log("height: " + GetComponent<RectTransform>().rect.height);
        // The size is passed as a screen x coordinate with zero depth, so a world-space point is
        // logged rather than a length.
        Debug.Log("height2: " + Camera.main.ScreenToWorldPoint(new Vector3(GetComponent<RectTransform>().rect.height, 0f, 0f)));
        Debug.Log("width: " + GetComponent<RectTransform>().rect.width);
        Debug.Log("width2: " + Camera.main.ScreenToWorldPoint(new Vector3(GetComponent<RectTransform>().rect.width, 0f, 0f)));
    }
}
