using UnityEngine;

/// <summary>
/// Plays a list of sprites at FrameRate frames per second, looping. PlayOnce plays them once from
/// the start and then stops on the last frame. With no frames, the sprite is left untouched.
/// </summary>
public abstract class SpriteAnimator : MonoBehaviour
{
    public Sprite[] Frames = new Sprite[0];
    public float FrameRate = 10f;

    private float m_time;
    private bool m_isPlaying = true;
    private bool m_playOnce;

    /// <summary>
    /// Plays the frames once from the first one; enables the animator if it was disabled.
    /// </summary>
    public void PlayOnce()
    {
        enabled = true;
        m_time = 0f;
        m_isPlaying = true;
        m_playOnce = true;
        UpdateFrame();
    }

    protected abstract void SetFrame(Sprite frame);

    void OnEnable()
    {
        // A reused object starts its animation again.
        m_time = 0f;
    }

    void Update()
    {
        if (m_isPlaying)
        {
            m_time += Time.deltaTime;
            UpdateFrame();
        }
    }

    private void UpdateFrame()
    {
        if (Frames.Length == 0)
        {
            return;
        }
        int frameIdx = (int)(m_time * FrameRate);
        if (m_playOnce && frameIdx >= Frames.Length)
        {
            frameIdx = Frames.Length - 1;
            m_isPlaying = false;
        }
        SetFrame(Frames[frameIdx % Frames.Length]);
    }
}
