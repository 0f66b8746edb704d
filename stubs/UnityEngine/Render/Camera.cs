// Stand-in for the Unity engine (UnityEngine): orthographic camera, screen to world only (nothing is drawn). Not Unity's code; only what the game's scripts call.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        // The screen size; the host sets it.
        public int pixelWidth = 640;
        public int pixelHeight = 480;
        private const float NearClipPlane = 0.3f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var cam in Engine.SceneComponents<Camera>())
                    if (cam && cam.isActiveAndEnabled && cam.CompareTag("MainCamera"))
                        return cam;
                return null;
            }
        }

        // Orthographic: the screen centre is the camera position, half the height is orthographicSize; z is the distance along forward.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            float x = (position.x - pixelWidth * 0.5f) * unitsPerPixel;
            float y = (position.y - pixelHeight * 0.5f) * unitsPerPixel;
            return transform.position + transform.TransformDirection(new Vector3(x, y, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane)), transform.TransformDirection(Vector3.forward));
        }
    }
}
