using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

[RequireComponent(typeof(TrailRenderer))]
public class Trail2D : MonoBehaviour
{
    [SortingLayer]
    public int SortingLayer;
    public int SortingOrder;

    private TrailRenderer m_trailRenderer;
    // Use this for initialization
    void Awake()
    {
        m_trailRenderer = GetComponent<TrailRenderer>();
    }

    private void OnEnable()
    {
        StartCoroutine(DisableTrail(m_trailRenderer));
    }

    IEnumerator DisableTrail(TrailRenderer trail)
    {
        // A zero trail time is the value the coroutine sets itself, so there is nothing to
        // restore.
        if(trail.time <= 0)
            yield break;
        // This assumes we have at least one additional FixedUpdate in the delay. We might need more if there's time travel!
        var trailTime = trail.time;
        // Clearing the time for one physics step drops the old trail so a pooled object does not
        // draw a line from its previous spot.
        trail.time = 0;
        yield return new WaitForFixedUpdate();
        trail.time = trailTime;
    }

    void OnDrawGizmosSelected()
    {
        // Runs in the editor where Awake may not have run, so the renderer is fetched again before
        // Update.
        m_trailRenderer = GetComponent<TrailRenderer>();
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        // Only writes when the values differ.
        if (m_trailRenderer.sortingLayerID != SortingLayer)
            m_trailRenderer.sortingLayerID = SortingLayer;
        if (m_trailRenderer.sortingOrder != SortingOrder)
            m_trailRenderer.sortingOrder = SortingOrder;
    }
}
