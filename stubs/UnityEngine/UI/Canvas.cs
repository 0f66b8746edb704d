// Stand-in for the Unity engine (UnityEngine): canvas and rect transform, state only (no layout). Not Unity's code; only what the game's scripts call.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    // Anchors are taken as a point at the parent's pivot and the pivot as the centre: anchoredPosition is the local x/y
    // and rect is sizeDelta around the centre.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);

    }
}
