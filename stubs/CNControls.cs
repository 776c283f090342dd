// Replacement of the touch-controls add-on: a stick (CNAbstractController) and a button
// (CNButton). Each control object keeps its own state, which touches set; the host program's
// commands stand in for the touches.
using UnityEngine;

public class CNAbstractController : MonoBehaviour
{
    float horizontal, vertical;

    // The stick's current value on "Horizontal" or "Vertical".
    public float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : axisName == "Vertical" ? vertical : 0f;

    // A touch moves the stick; 0 0 lets it go.
    public void SetAxis(float h, float v)
    {
        horizontal = Mathf.Clamp(h, -1f, 1f);
        vertical = Mathf.Clamp(v, -1f, 1f);
    }
}

public class CNButton : CNAbstractController
{
    bool held;

    // True while the button is held.
    public bool GetButtonDown(string buttonName) => held;

    public void SetHeld(bool value) => held = value;
}
