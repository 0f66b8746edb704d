// Stand-in for CreativeSpore's SuperTilemapEditor: PixelPerfectCamera and SortingLayerAttribute.
// Not the product's code; written from the game's callers, only what they use.
using System;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    // The camera's bounds and its Camera. Pixel snapping belongs to rendering, which this stand-in has not;
    // nothing in the game moves the camera, so BoundingBox is kept as data. A field, so that its width/height can be set.
    [RequireComponent(typeof(Camera))]
    public class PixelPerfectCamera : MonoBehaviour
    {
        public Rect BoundingBox;

        public Camera Camera { get { return GetComponent<Camera>(); } }
    }

    // Marks an int field as a sorting layer id (for the editor's drop-down).
    [AttributeUsage(AttributeTargets.Field)]
    public class SortingLayerAttribute : PropertyAttribute
    {
    }
}
