using UnityEngine;

/// <summary>
/// On-screen pad of handheld devices, placed on the pad HUD. Its buttons are read through the
/// static methods; the stick reads the keyboard or joystick axes.
/// </summary>
public class VirtualPad : MonoBehaviour
{
    public enum ePadId
    {
        LeftSide = 0,
        RightSide
    }

    public enum eAxisId
    {
        Id0,
        Id1
    }

    // The pad HUD while it is active.
    private static VirtualPad s_activePad;

    private bool[] m_buttonDown = new bool[2];

    void OnEnable()
    {
        s_activePad = this;
    }

    void OnDisable()
    {
        if (s_activePad == this)
        {
            s_activePad = null;
        }
    }

    /// <summary>
    /// Called by an on-screen button (id is an eAxisId) when it is pressed: down until the frame ends.
    /// </summary>
    public void PressButton(int id)
    {
        m_buttonDown[id] = true;
    }

    void LateUpdate()
    {
        m_buttonDown[0] = m_buttonDown[1] = false;
    }

    /// <summary>
    /// The left side reads the "Horizontal" and "Vertical" axes; the right side has no stick.
    /// </summary>
    public static Vector2 SGetStickAxis(ePadId pad)
    {
        return pad == ePadId.LeftSide ? new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) : Vector2.zero;
    }

    /// <summary>
    /// True in the frame an on-screen button was pressed.
    /// </summary>
    public static bool SGetButtonDown(eAxisId id)
    {
        return s_activePad && s_activePad.m_buttonDown[(int)id];
    }
}
