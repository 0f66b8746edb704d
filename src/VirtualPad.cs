using UnityEngine;

/// <summary>
/// On-screen pad of handheld devices, placed on the pad HUD. Its sticks and buttons are read
/// through the static methods, which also read the keyboard or joystick axes.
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

    private Vector2[] m_stickAxis = new Vector2[2];
    private int[] m_buttonDownFrame = new int[] { -1, -1 };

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
        m_stickAxis = new Vector2[2];
    }

    /// <summary>
    /// Set by the on-screen stick of that side, (0, 0) when released.
    /// </summary>
    public void SetStickAxis(ePadId pad, Vector2 axis)
    {
        m_stickAxis[(int)pad] = axis;
    }

    /// <summary>
    /// Called by an on-screen button (id is an eAxisId) when it is pressed.
    /// </summary>
    public void PressButton(int id)
    {
        m_buttonDownFrame[id] = Time.frameCount;
    }

    /// <summary>
    /// The left side reads the "Horizontal" and "Vertical" axes plus the on-screen stick; the
    /// right side only its on-screen stick.
    /// </summary>
    public static Vector2 SGetStickAxis(ePadId pad)
    {
        Vector2 axis = Vector2.zero;
        if (pad == ePadId.LeftSide)
        {
            axis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        }
        if (s_activePad)
        {
            axis += s_activePad.m_stickAxis[(int)pad];
        }
        return axis;
    }

    /// <summary>
    /// True in the frame the on-screen button was pressed.
    /// </summary>
    public static bool SGetButtonDown(eAxisId id)
    {
        return s_activePad && s_activePad.m_buttonDownFrame[(int)id] == Time.frameCount;
    }
}
