// Stand-in for Unity UI (UnityEngine.UI), Events (UnityEvent, UnityAction) and EventSystems (pointer
// and drag handlers): the components keep their state and run their listeners; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		public void RemoveAllListeners() { Clear(); }
		protected abstract void Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		protected override void Clear() { calls.Clear(); }
		/// <summary>
		/// This is always 0, as the stub keeps no listeners set up in the Inspector. Unity counts
		/// them.
		/// </summary>
		public void Invoke() { foreach (UnityAction a in calls.ToList()) a(); }
		public int GetPersistentEventCount() { return 0; }
		internal int Count { get { return calls.Count; } }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		protected override void Clear() { calls.Clear(); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> a in calls.ToList()) a(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public Vector2 position, delta, pressPosition;
		public GameObject pointerDrag, pointerEnter, pointerPress;
		public int pointerId, clickCount = 1;
		public bool dragging;
		public InputButton button;
		public PointerEventData(EventSystem system) { }
		public PointerEventData() { }
	}
	public class EventSystem : MonoBehaviour { public static EventSystem current { get; set; } }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		[NonSerialized] public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public float scaleFactor = 1f;
	}
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class Font : Object { }
	public class Material : Object { }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		/// <summary>
		/// The alpha is written into color at once and duration is ignored. Unity fades the
		/// CanvasRenderer's alpha over time and leaves color unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
		/// <summary>
		/// Color is replaced at once, and useAlpha and duration are ignored. Unity fades the
		/// CanvasRenderer's color instead and leaves this field as it was.
		/// </summary>
		public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) { color = c; }
		public virtual void SetNativeSize() { }
		public void SetAllDirty() { }
	}
	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string value = "";
		public virtual string text { get { return value; } set { this.value = value ?? ""; } }
		public int fontSize = 14;
		public Font font;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool resizeTextForBestFit, supportRichText = true;
		public float lineSpacing = 1f;
		/// <summary>About the width the text takes: half the font size per character.</summary>
		public float preferredWidth { get { return text.Length * fontSize * 0.5f; } }
		public float preferredHeight { get { return fontSize * 1.2f; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite, overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool preserveAspect, fillClockwise;
		public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Texture mainTexture { get { return texture; } }
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		[NonSerialized] public Graphic targetGraphic;
		public Navigation navigation;
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
		public virtual void Select() { }
	}
	public struct Navigation
	{
		public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }
		public Mode mode;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Any pointer button triggers the click here. Unity's Button reacts only to the left
		/// button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group
		{
			get { return toggleGroup; }
			set { if (toggleGroup != null) toggleGroup.toggles.Remove(this); toggleGroup = value; if (value != null) value.Register(this); }
		}
		ToggleGroup toggleGroup;
		[NonSerialized] public Graphic graphic;
		bool on;
		public bool isOn { get { return on; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }
		void Set(bool value, bool notify)
		{
			if (on == value) return;
			on = value;
			if (on && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
			if (notify) onValueChanged.Invoke(on);
		}
		/// <summary>
		/// As with Button, the pressed button is not checked here. Unity's Toggle answers only the
		/// left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!interactable || !isActiveAndEnabled) return;
			if (on && toggleGroup != null && !toggleGroup.allowSwitchOff) return;
			isOn = !on;
		}
		void Awake() { if (toggleGroup != null) toggleGroup.Register(this); }
	}

	public class ToggleGroup : Behaviour
	{
		public bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();
		internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
		internal void NotifyToggleOn(Toggle t) { foreach (Toggle o in toggles.ToList()) if (o != t) o.isOn = false; }
		public void SetAllTogglesOff() { foreach (Toggle t in toggles.ToList()) t.isOn = false; }
		public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Graphic placeholder;
		public Text textComponent;
		public int characterLimit;
		public ContentType contentType;
		string value = "";
		public string text
		{
			get { return value; }
			set
			{
				// contentType is not applied, so any text is kept and is only cut to
				// characterLimit. Unity drops characters that the content type does not allow.
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == this.value) return;
				this.value = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
		public bool isFocused { get; private set; }
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
		/// <summary>What typing does: the text changes, then editing ends.</summary>
		public void Type(string input) { text = input; onEndEdit.Invoke(text); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1f;
		public bool wholeNumbers;
		float v;
		public float value
		{
			get { return v; }
			set
			{
				float n = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public Vector2 normalizedPosition;
		public float verticalNormalizedPosition, horizontalNormalizedPosition;
	}

	public class Mask : Behaviour { }
	public abstract class LayoutGroup : Behaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
	}
	public class RectOffset { public int left, right, top, bottom; }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth, childForceExpandHeight; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Vector2 cellSize = new Vector2(100, 100), spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}
	public class LayoutElement : Behaviour
	{
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
		public bool ignoreLayout;
	}
	public class ContentSizeFitter : Behaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize, None = Unconstrained }
		public FitMode horizontalFit, verticalFit;
	}
	public class AspectRatioFitter : Behaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		public AspectMode aspectMode;
		public float aspectRatio = 1f;
	}
	public class CanvasScaler : Behaviour { public Vector2 referenceResolution = new Vector2(1920, 1080); }
	public class GraphicRaycaster : Behaviour { }
	public static class LayoutRebuilder
	{
		/// <summary>
		/// Both methods do nothing, so here no layout group, fitter or layout element ever moves or
		/// sizes anything. In Unity, these calls rebuild the layout.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
