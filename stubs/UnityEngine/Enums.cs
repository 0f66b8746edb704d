// Stand-in for the Unity engine (UnityEngine): enums the game's scripts and the other stand-ins use (Unity's names and values). Not Unity's code.
namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13, Escape = 27,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        A = 97, D = 100, E = 101, M = 109, N = 110, S = 115, W = 119,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftControl = 306, LeftAlt = 308,
        Mouse0 = 323, Mouse1,
        JoystickButton0 = 330, JoystickButton1,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button7 = 357, Joystick1Button8,
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum DeviceType { Handheld = 1, Desktop = 3 }

    public enum TextureFormat { ARGB32 = 5 }

    public enum FilterMode { Point = 0, Bilinear = 1 }

    [System.Flags]
    public enum HideFlags { DontSave = 52 }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
}
