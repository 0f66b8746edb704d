// Stand-in for the Unity engine (UnityEngine.EventSystems): selection and UI events, with host helpers for clicks and submits. Not Unity's code; only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        private GameObject m_currentSelected;

        public GameObject currentSelectedGameObject => m_currentSelected;

        // The last enabled event system of the scene.
        public static EventSystem current
        {
            get
            {
                EventSystem last = null;
                foreach (var es in Engine.SceneComponents<EventSystem>())
                    if (es && es.isActiveAndEnabled) last = es;
                return last;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_currentSelected) return;
            var data = new BaseEventData(this);
            Execute<IDeselectHandler>(m_currentSelected, h => h.OnDeselect(data));
            m_currentSelected = selected;
            Execute<ISelectHandler>(m_currentSelected, h => h.OnSelect(data));
        }

        // Host helper: the pointer enters go (and its parents), then presses and clicks it
        // (the first object up from go with a handler gets each; a Button's click invokes its onClick).
        public static void Click(GameObject go)
        {
            var data = new PointerEventData(current);
            for (var t = go.transform; t; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            ExecuteHierarchy<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        // Host helper: the submit action on go (a Button's submit invokes its onClick).
        public static void Submit(GameObject go)
        {
            var data = new BaseEventData(current);
            Execute<ISubmitHandler>(go, h => h.OnSubmit(data));
        }

        // Sends to every active handler component of go, logging exceptions as Unity does; true if any handled it.
        private static bool Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (!go) return false;
            bool handled = false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T handler) || (c is Behaviour b ? !b.isActiveAndEnabled : !go.activeInHierarchy)) continue;
                handled = true;
                try { call(handler); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
            return handled;
        }

        private static void ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            for (var t = go ? go.transform : null; t; t = t.parent)
                if (Execute(t.gameObject, call)) return;
        }
    }
}
