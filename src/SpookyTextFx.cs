/*
 * Animates every Shadow on this UI object with Perlin noise driven by the frame count; this
 * includes Outline, which derives from Shadow. Each effect reads the noise 1568 frames further
 * along, so they do not move in step. Outlines get a distance of at least OutlineMinDist and fade
 * as they grow. Plain shadows swing in both directions, scaled by ShadowDistX and ShadowDistY. The
 * alpha can optionally be squared.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpookyTextFx : MonoBehaviour {

    Shadow[] m_titleShadows;


    void Start()
    {
        m_titleShadows = GetComponents<Shadow>();
    }

    public float Div = 30, DivZ = 10;
    public float ShadowDistX = 20, ShadowDistY = 20;
    public float ShadowAlpha = 0.5f;
    public float OutlineMaxDist = 3, OutlineMinDist = 1, OutlineAlpha = 1.2f;
    public Vector2 ShadowOffset;
    public bool AlphaPow2 = true;

    void Update()
    {
        int timeOffset = 0;
        for(int i = 0; i < m_titleShadows.Length; ++i)
        {
            Shadow uiShadow = m_titleShadows[i];
            UpdateShadow(uiShadow, timeOffset);
            timeOffset += 1568;
        }
    }

    void UpdateShadow(Shadow shadow, int timeOffset)
    {
        // Driven by frame count, not time, so the motion speed depends on frame rate.
        int frameCount = Time.frameCount + timeOffset;

        Color c = shadow.effectColor;
        // Different second coordinates give three separate noise channels; Div and DivZ set how
        // many frames one noise unit spans.
        float valuex = Mathf.PerlinNoise(frameCount / Div, 0);
        float valuey = Mathf.PerlinNoise(frameCount / Div, 0.25f);
        float valuez = Mathf.PerlinNoise(frameCount / DivZ, 0.75f);   

        Vector2 shadowOffset;                  
        if(shadow is Outline)
        {    
            // For example, with OutlineMaxDist 3, valuex 0.6 and valuez 0.5 the offset is 0.9,
            // raised to OutlineMinDist 1.
            shadowOffset.x = Mathf.Max(OutlineMinDist, OutlineMaxDist * valuex * valuez);
            shadowOffset.y = Mathf.Max(OutlineMinDist, OutlineMaxDist * valuey * valuez);
            // At offset (1, 1) the magnitude is about 1.414, so alpha is 1.2 - 1.414/3 ≈ 0.73.
            c.a = OutlineAlpha - shadowOffset.magnitude/OutlineMaxDist;
        }
        else
        {
            // Remaps noise from [0,1] to [-1,1] so the shadow can move either way.
            valuex = 2 * valuex - 1;
            valuey = 2 * valuey - 1;

            shadowOffset.x = ShadowDistX * valuex * valuez;
            shadowOffset.y = ShadowDistY * valuey * valuez;
            // Alpha falls as the distance grows relative to the mean maximum distance, which is 20
            // with the defaults.
            c.a = ShadowAlpha - shadowOffset.magnitude/(0.5f*(ShadowDistX+ShadowDistY));
        }
        // A negative alpha squares to zero, not to a visible one.
        if (AlphaPow2) c.a *= Mathf.Max(0, c.a);

        // ShadowOffset is a fixed shift added on top of the animated offset.
        shadow.effectDistance = shadowOffset + ShadowOffset;
        shadow.effectColor = c;
    }
}
