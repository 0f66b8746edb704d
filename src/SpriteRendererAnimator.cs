using UnityEngine;

/// <summary>
/// Sprite animator that shows its frames in the SpriteRenderer of the same object.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererAnimator : SpriteAnimator
{
    private SpriteRenderer m_spriteRenderer;

    public SpriteRenderer SpriteRenderer
    {
        get
        {
            // Fetched on first use, so it works right after the object is instantiated.
            if (!m_spriteRenderer)
            {
                m_spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return m_spriteRenderer;
        }
    }

    protected override void SetFrame(Sprite frame)
    {
        SpriteRenderer.sprite = frame;
    }
}
