/*
 * Scales a sound's volume by the distance between a world position and the scene's audio listener,
 * for one-shot clips played without a spatial source.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public static class AudioUtility
    {
        static AudioListener s_audioListener;
        /// <summary>
        /// Simple 3d audio volume simulation based on distance to listener
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="position"></param>
        /// <param name="minDist"></param>
        /// <param name="maxDist"></param>
        /// <returns></returns>
        public static float Get3DVolume(float volume, Vector3 position, float minDist, float maxDist)
        {
            // The listener is found once and cached, and the lookup repeats only while none
            // exists; with no listener the volume comes back unchanged.
            if (!s_audioListener)
                s_audioListener = GameObject.FindObjectOfType<AudioListener>();
            if (s_audioListener)
            {
                float min = Mathf.Min(minDist, maxDist);
                float max = Mathf.Max(minDist, maxDist);
                float dist = Vector3.Distance(s_audioListener.transform.position, position);
                if (dist <= min)
                    return volume;
                else if (dist >= max)
                    return 0;

                // Between the distances the volume eases to zero, e.g. min 1, max 4, distance 2.5
                // gives t = 0.5 and half the volume.
                return Mathf.SmoothStep(volume, 0, (dist - min) / (max - min));
            }

            return volume;
        }
    }
}
