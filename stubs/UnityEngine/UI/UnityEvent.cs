// Stand-in for the Unity engine (UnityEngine.Events): events with runtime listeners. Not Unity's code; only what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in m_listeners.ToArray()) call();
        }
    }
}
