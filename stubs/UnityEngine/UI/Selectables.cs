// Stand-in for the Unity engine (UnityEngine.UI): selectables, buttons and sliders, state only (no visual transitions). Not Unity's code; only what the game's scripts call.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color highlightedColor;
        public Color disabledColor;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            highlightedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128),
        };
    }

    public class Selectable : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable = true;
        [SerializeField] private ColorBlock m_colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_targetGraphic;

        public ColorBlock colors
        {
            get => m_colors;
            set => m_colors = value;
        }

        // The target graphic is set by the editor when the component is added; here it is found on first use.
        public Image image
        {
            get
            {
                if (!m_targetGraphic) m_targetGraphic = GetComponent<Graphic>();
                return m_targetGraphic as Image;
            }
            set => m_targetGraphic = value;
        }

        protected virtual void Awake()
        {
            if (!m_targetGraphic) m_targetGraphic = GetComponent<Graphic>();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        private void Press()
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_value;

        // Unity's default range 0..1.
        public float value
        {
            get => m_value;
            set => m_value = Mathf.Clamp01(value);
        }
    }
}
