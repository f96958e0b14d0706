// Stand-in for Unity's uGUI, event system and UnityEvent: the members that the game and UniRx call.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true, interactable = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 a, T1 b, T2 c, T3 d);

    public abstract class UnityEventBase<D> where D : Delegate
    {
        protected D call;
        public void AddListener(D d) => call = (D)Delegate.Combine(call, d);
        public void RemoveListener(D d) => call = (D)Delegate.Remove(call, d);
    }

    public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => call?.Invoke(); }
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) => call?.Invoke(a); }
    /// <summary>
    /// UnityEvent types with two to four arguments have no Invoke here, while Unity's do.
    /// </summary>
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { }
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { }
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData e); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData e); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData e); }

    public class BaseEventData { }
    public class AxisEventData : BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position, delta;
    }

    public class UIBehaviour : MonoBehaviour { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);

        // Delivers to the target's handlers, unless the raycaster would miss it.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Unity's ExecuteEvents.Execute checks neither raycastTarget nor
            // CanvasGroup.blocksRaycasts; it calls the active, enabled handlers on the target
            // directly.
            if (!target || !target.activeInHierarchy || target.GetComponent<UI.Graphic>() is { raycastTarget: false }) return false;
            for (var t = target.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is { blocksRaycasts: false }) return false;
            var handlers = target.GetComponents<T>().Where(h => h is not Behaviour b || b.isActiveAndEnabled).ToArray();
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Length > 0;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Only interactable is checked here, while Unity's Button also requires itself to be
        /// active, any parent CanvasGroup to be interactable, and the left mouse button.
        /// </summary>
        public void OnPointerClick(PointerEventData e) { if (interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field here, so setting isOn raises no onValueChanged, while Unity's isOn setter
        /// fires the event when the value changes.
        /// </summary>
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Setting value raises no onValueChanged and is not clamped, while Unity's Slider clamps
        /// it to its range and fires the event.
        /// </summary>
        public float value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
    }

    public class Scrollbar : Slider { }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
    }

    public class InputField : Selectable
    {
        public string text;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>(), onValueChanged = new UnityEvent<string>();
    }
}
