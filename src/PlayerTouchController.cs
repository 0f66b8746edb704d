/*
 * Recomputed every physics step: while the left mouse button is held, MovingDir is the normalized
 * XY direction from this object to the pointer's world position as seen by the PixelPerfectCamera;
 * otherwise it is zero.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

public class PlayerTouchController : MonoBehaviour
{
    private Vector3 m_movingDir;
    public Vector3 MovingDir
    {
        get { return m_movingDir; }
    }

    // Use this for initialization
    private PixelPerfectCamera m_camera;
    void Start()
    {
        m_camera = FindObjectOfType<PixelPerfectCamera>();
    }

    void FixedUpdate()
    {
        if (Input.GetMouseButton(0))
        {
            Ray inputRay = m_camera.Camera.ScreenPointToRay(Input.mousePosition);
            Vector2 orig = inputRay.origin;
            m_movingDir = (orig - (Vector2)transform.position).normalized;                
        }
        else
        {
            m_movingDir = Vector3.zero;
        }
    }
}
