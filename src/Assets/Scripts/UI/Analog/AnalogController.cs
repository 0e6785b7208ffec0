/*
 * Turns touch drags into a virtual thumbstick. OnBeginDrag binds the stick to one finger and
 * records its screen origin, and OnDrag moves the handle inside a circle of radius MAX_DISTANCE.
 * Update turns the handle's local position into axes and a per-frame delta, then sends analogData
 * through the static OnAnalogstickValueChange event. It sends while the stick is active and once
 * more after release. Update also releases the stick when its finger is no longer among the
 * touches. OnPointerEnter lets a finger that slides onto the stick start a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnalogController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler
{
	public delegate void AnalogStickAction(AnalogType type, AnalogData data);

	public static event AnalogStickAction OnAnalogstickValueChange;

	public AnalogData analogData;

	private Camera camera;

	private Canvas canvas;

	[SerializeField]
	private Image jsBackground;

	[SerializeField]
	private Image analogstick;

	[SerializeField]
	private Sprite normalSprite;

	[SerializeField]
	private Sprite pressedSprite;

	[SerializeField]
	private AnalogType analogType;

	/// <summary>
	/// Handle radius in local units: half the background width minus restrictValue. restrictValue
	/// is never assigned, so it is 0, and a width of 200 gives 100.
	/// </summary>
	private int MAX_DISTANCE;

	private int restrictValue;

	private Vector2 firstTouchPos;

	private float currDistance;

	private Vector3 jsPos;

	/// <summary>
	/// Touch.fingerId stays the same for a finger across frames, unlike its index in Input.touches.
	/// </summary>
	private int fingerId;

	private bool prevStatus;

	protected bool isFingerOnScreen;

	private Vector2 curPos;

	/// <summary>
	/// Index of the bound finger in Input.touches, or -1 when the stick is idle.
	/// </summary>
	private int currPointerId = -1;

	private readonly Vector2 v2_zero = Vector2.zero;

	private void Awake()
	{
		canvas = analogstick.canvas;
		camera = canvas.worldCamera;
	}

	private void Start()
	{
		MAX_DISTANCE = (int)((jsBackground.rectTransform.rect.width - restrictValue) / 2f);
	}

	private void OnEnable()
	{
		base.transform.localPosition = Vector3.zero;
		analogData = new AnalogData(v2_zero, v2_zero, false);
		analogstick.sprite = normalSprite;
	}

	protected void Update()
	{
		// The handle is kept inside the radius, so each axis lies between -1 and 1; the handle at
		// (50, 0) with radius 100 gives (0.5, 0).
		curPos = new Vector2(base.transform.localPosition.x / MAX_DISTANCE, base.transform.localPosition.y / MAX_DISTANCE);
		if (analogData.axes != curPos)
		{
			analogData.deltaPosition = curPos - analogData.axes;
			analogData.axes = curPos;
		}
		else
		{
			analogData.deltaPosition = v2_zero;
		}
		// prevStatus lets one more event go out after release, so listeners get isActive false; it
		// is then cleared, which stops further events.
		if (AnalogController.OnAnalogstickValueChange != null && (analogData.isActive || prevStatus))
		{
			if (!analogData.isActive)
			{
				prevStatus = analogData.isActive;
			}
			AnalogController.OnAnalogstickValueChange(analogType, analogData);
		}
		if (!analogData.isActive)
		{
			return;
		}
		isFingerOnScreen = false;
		// This releases the stick even when its finger disappeared without OnEndDrag running.
		Touch[] touches = Input.touches;
		foreach (Touch touch in touches)
		{
			if (touch.fingerId == fingerId)
			{
				isFingerOnScreen = true;
				break;
			}
		}
		if (!isFingerOnScreen)
		{
			Deactivate();
		}
	}

	protected void Deactivate()
	{
		base.transform.localPosition = Vector3.zero;
		base.transform.localScale = Vector3.one;
		currPointerId = -1;
		prevStatus = analogData.isActive;
		analogData.isActive = false;
		analogstick.sprite = normalSprite;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// pointerId is used as an index into Input.touches, so an out-of-range id cancels the drag
		// by clearing pointerDrag.
		if (eventData.pointerId >= Input.touchCount || Input.touchCount <= 0)
		{
			eventData.pointerDrag = null;
			return;
		}
		// While the stick is active, a different finger cannot take it over.
		if (analogData.isActive && Input.GetTouch(eventData.pointerId).fingerId != fingerId)
		{
			eventData.pointerDrag = null;
			return;
		}
		eventData.pointerDrag = base.gameObject;
		prevStatus = analogData.isActive;
		analogData.isActive = true;
		fingerId = Input.GetTouch(eventData.pointerId).fingerId;
		currPointerId = eventData.pointerId;
		if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
		{
			// Overlay canvases already place objects in screen pixels, while camera canvases need
			// WorldToScreenPoint. Both paths scale by CanvasScale to match the scaled touch
			// position in OnDrag.
			firstTouchPos = analogstick.rectTransform.position * Values.Instance.CanvasScale;
		}
		else
		{
			firstTouchPos = camera.WorldToScreenPoint(analogstick.rectTransform.position) * Values.Instance.CanvasScale;
		}
		analogstick.sprite = pressedSprite;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (Input.touchCount > 0)
		{
			// A touch's index shifts when other fingers lift, so the bound finger's index is
			// looked up again on each drag.
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (fingerId == Input.GetTouch(i).fingerId)
				{
					currPointerId = i;
					break;
				}
			}
		}
		if (!analogData.isActive || currPointerId <= -1 || Input.touchCount <= currPointerId)
		{
			return;
		}
		jsPos = Input.GetTouch(currPointerId).position * Values.Instance.CanvasScale - firstTouchPos;
		currDistance = Vector3.Distance(jsPos, Vector3.zero);
		if (currDistance <= MAX_DISTANCE)
		{
			base.transform.localPosition = jsPos;
		}
		else
		{
			// Atan gives only -90° to 90°, so for negative x both parts are flipped; jsPos (-300,
			// 0) with radius 100 gives angle 0 and position (-100, 0).
			float f = Mathf.Atan(jsPos.y / jsPos.x);
			if (jsPos.x < 0f)
			{
				base.transform.localPosition = new Vector3(MAX_DISTANCE * (0f - Mathf.Cos(f)), MAX_DISTANCE * (0f - Mathf.Sin(f)), 0f);
			}
			else
			{
				base.transform.localPosition = new Vector3(MAX_DISTANCE * Mathf.Cos(f), MAX_DISTANCE * Mathf.Sin(f), 0f);
			}
		}
		// The handle is enlarged while dragged; Deactivate restores its scale to 1.
		base.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (analogData.isActive)
		{
			Deactivate();
			eventData.pointerDrag = null;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Mouse pointer ids are negative, so only touches start a drag here.
		if (eventData.pointerId > -1 && eventData.pointerDrag == null && eventData.pointerEnter == base.gameObject)
		{
			OnBeginDrag(eventData);
		}
	}
}
