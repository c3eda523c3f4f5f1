// Stand-in for the Unity engine's uGUI (UnityEngine.UI, Canvas, RectTransformUtility) (no Unity here): plain
// state, nothing is drawn. UI objects need a RectTransform: make them with new GameObject(name, typeof(RectTransform)).
// Screen-space overlay only: a UI object's world position is in screen pixels.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    public class RawImage : Graphic { }

    // A tap that reaches it (ExecuteEvents.pointerClickHandler) or onClick.Invoke() runs the listeners.
    public class Button : UIBehaviour, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive()) m_OnClick.Invoke();
        }
    }

    // A pointer pressed or dragged on it sets the value (0 to 1) where it is along the slider's width.
    public class Slider : UIBehaviour, IPointerDownHandler, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged => m_OnValueChanged;
        // Listeners hear only a real change.
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        public void OnPointerDown(PointerEventData eventData) => UpdateDrag(eventData);
        public void OnDrag(PointerEventData eventData) => UpdateDrag(eventData);
        void UpdateDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            var rect = (RectTransform)transform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, null, out Vector2 p);
            value = Mathf.InverseLerp(-rect.sizeDelta.x * rect.pivot.x, rect.sizeDelta.x * (1 - rect.pivot.x), p.x);
        }
    }
}
