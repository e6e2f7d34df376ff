/*
 * Scrolls an orthographic camera across a scene by mouse or touch drag, keeping the view between a
 * left and a right bound. Awake derives the world-per-pixel scale and the view's half-width from
 * the starting orthographic size. Initialise then sets the bounds, widened by the inventory and
 * black-bar widths set beforehand, and places the camera through TransitionInCamera. Each Update
 * with input enabled, a press arms a drag check, and movement past a threshold starts scrolling.
 * Drag deltas push a scroll target, and the camera eases toward it within the bounds. The static
 * flags let other code turn scrolling off or see whether a drag is active.
 */
using UnityEngine;

[RequireComponent(typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration))]
public class ScrollingCamera : MonoBehaviour
{
	public static bool scrollingEnabled = true;
	public static bool isScrolling = false;

	enum State
	{
		INPUT_DISABLED,
		INPUT_ENABLED
	}

	//Camera
	private float m_inputMovementScale;
	/// <summary>
	/// This stays at 1 unless Initialise runs on a mobile platform.
	/// </summary>
	private float m_touchMovementScale = 1F;
	private float m_cameraBoundsHalfWidth;
	private bool  m_scrollX = true;
	private bool  m_scrollY;

	//Touch input
	private bool m_checkingScroll = false;
	private Vector3 m_lastMousePosition = Vector3.zero;
	private Vector3	m_scrollingThresholdDistance = Vector3.zero;
	private float m_scrollingThreshold = 0.4F;
	private float m_nearSideRange = 2F;

	//Scrolling speed
	private float m_scrollingXSpeed = 5F;
	private float m_scrollingYSpeed = 10F;

	private Vector3 m_leftBounds;
	private Vector3 m_rightBounds;

	//Camera
	private Camera m_camera;
	private float  m_orthographicSize;
	private float  m_maxOrthographicSize = 5F;

	//State
	private State m_state;
	private Transition.TransitionType m_transitionType;

	//Zoom
	private Timer	m_transitionTimer;
	private Vector3	m_startPosition = Vector3.zero;
	private float	m_startZoom;
	private Vector3	m_changePosition = Vector3.zero;
	private float	m_changeZoom;

	private const float m_cameraDepth = -10F;

	private float m_inventoryWorldSize;
	private float m_blackBarsWidth;

	private Vector3 m_scrollTarget = Vector3.zero;

	//..............................................................................

	private void Awake()
	{
		m_transitionTimer = new Timer(0.5F);

		m_camera					= this.GetComponent<Camera>();
		m_orthographicSize			= m_camera.orthographicSize;
		// This is world units per screen pixel. With orthographic size 5 on a 1000-pixel-high
		// screen, it is 1 / (1000 / 10) = 0.01.
		m_inputMovementScale		= 1F / (Screen.height / (m_camera.orthographicSize * 2F));
		// This is half the view's world width. With size 5 on a 1600 by 1000 screen, it is 10 /
		// 1000 * 1600 * 0.5 = 8.
		m_cameraBoundsHalfWidth		= m_camera.orthographicSize * 2F / Screen.height * Screen.width * 0.5F;

		m_scrollTarget = transform.position;
	}

	public void SetInventoryWidth(float _width)
	{
		m_inventoryWorldSize = _width;
	}

	public void SetBlackbarsWidth(float _width)
	{
		m_blackBarsWidth = _width;
	}

	public float GetCameraHalfWidth()
	{
		return m_cameraBoundsHalfWidth;
	}

	public void Initialise(Vector3 _leftBounds, Vector3 _rightBounds, bool _scrollingX, bool _scrollingY, Transition.TransitionType _transitionType, Vector2 _position)
	{
		m_leftBounds	= _leftBounds;
		// SetBlackbarsWidth and SetInventoryWidth only take effect if they are called before this.
		m_leftBounds.x -= m_blackBarsWidth;

		m_rightBounds	= _rightBounds;
		m_rightBounds.x	+= m_inventoryWorldSize + m_blackBarsWidth;

		m_scrollX = _scrollingX;
		m_scrollY = _scrollingY;

		if (Application.isMobilePlatform)
		{
			//speed up scrolling on larger scene (Relative to apply width)
			float sceneWidth = Mathf.Abs((m_rightBounds - m_leftBounds).x);
			// For example, a scene 48 units wide gives a scale of 1 + 48 / 24 = 3.
			m_touchMovementScale = 1 + (sceneWidth / 24F);
		}

		//Disable scrolling on small camera. Eg: Dark Room Viewer
		if(m_scrollX)
		{			
			float width = m_rightBounds.x - m_leftBounds.x;
			// Scrolling turns off when the scene is less than two units wider than the view.
			// Bounds 17 units apart with a half-width of 8 leave 1, so x scrolling is disabled.
			if(width - (m_cameraBoundsHalfWidth * 2F) < (m_nearSideRange))
			{
				m_scrollX = false;
			}
		}

		TransitionInCamera(_transitionType, _position);
	}

	//..............................................................................

	public void TransitionInCamera(Transition.TransitionType _transitionType, Vector2 _position)
	{
		Utils.Log("ScrollingCamera - TransitionInCamera - " + _transitionType.ToString());

		m_transitionType = _transitionType;
		isScrolling = false;
		m_checkingScroll = false;

		//Start
		m_startZoom			= m_camera.orthographicSize;
		m_startPosition		= _position;
		m_startPosition.z	= transform.position.z;

		switch(m_transitionType)
		{
			case Transition.TransitionType.TRANSITION_LEFT:
				if(m_scrollX)
				{
					m_startPosition.x = m_rightBounds.x - m_cameraBoundsHalfWidth - (m_nearSideRange * 0.2F); //Small parcentage to prevent instant scroll
				}

				break;

			case Transition.TransitionType.TRANSITION_RIGHT:
				if(m_scrollX)
				{
					m_startPosition.x = m_leftBounds.x + m_cameraBoundsHalfWidth + (m_nearSideRange * 0.2F); //Small parcentage to prevent instant scroll
				}

				break;
		}

		// Clamp bounds y to within ±5 world units of the edge of the view. It bounds x only for
		// zoom-out transitions, and it forces z to the camera depth.
		m_startPosition = Clamp(m_startZoom, m_startPosition);
		m_scrollTarget = m_startPosition;
		transform.position = m_startPosition;

		m_state = State.INPUT_ENABLED;
	}

	//..............................................................................

	public void TransitionOutCamera(Transition.TransitionType _transitionType, Vector3 _position)
	{
		Utils.Log("ScrollingCamera - TransitionOutCamera - " + _transitionType.ToString());

		m_transitionType = _transitionType;
		isScrolling = false;
		m_checkingScroll = false;

		m_state = State.INPUT_ENABLED;
	}

	//..............................................................................

	private void Update()
	{
		switch(m_state)
		{
			case State.INPUT_ENABLED:
			{
				UpdateInput();
				break;
			}
		}
	}

	public void UpdateScrollTargetX(float _x)
	{
		m_scrollTarget.x = _x;
	}

	//..............................................................................

	private Vector3 Clamp(float _orthographicSize, Vector3 _position)
	{
		if(_position.y - _orthographicSize < -m_maxOrthographicSize)
		{
			// With orthographic size 5, both checks pin y to 0. With size 3, y stays within -2 to
			// 2.
			_position.y = -m_maxOrthographicSize + _orthographicSize;
		}

		if(_position.y + _orthographicSize > m_maxOrthographicSize)
		{
			_position.y = m_maxOrthographicSize - _orthographicSize;
		}
	
		float orthographicWidth = (_orthographicSize * 2F / Screen.height * Screen.width) * 0.5F;
		if(m_transitionType == Transition.TransitionType.TRANSITION_ZOOM_OUT)
		{
			if(_position.x - orthographicWidth < m_leftBounds.x)
			{
				// When x scrolling is off, the view recentres at x = 0 instead.
				_position.x = m_scrollX ? m_leftBounds.x + orthographicWidth : 0F;
			}

			if(_position.x + orthographicWidth > m_rightBounds.x)
			{
				_position.x = m_scrollX ? m_rightBounds.x - orthographicWidth : 0F;
			}
		}

		_position.z = m_cameraDepth;
		return _position;
	}

	//..............................................................................

	private void UpdateInput()
	{
		if (!scrollingEnabled)
		{
			return;
		}

		if(!m_scrollX && !m_scrollY)
		{
			return;
		}

		Vector3 movement = Vector3.zero;

		if (Input.GetMouseButtonUp(0))
		{
			isScrolling = false;
			m_checkingScroll = false;
		} 		

		if(m_scrollX || m_scrollY)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if(!Utils.IsPointerOverUIObject())
				{
					m_checkingScroll = true;
					// Presses over UI never start a scroll.
					m_scrollingThresholdDistance = m_camera.ScreenToWorldPoint(Input.mousePosition);
				}
			}
		}        

		if (m_checkingScroll)
		{
			Vector3 difference = m_scrollingThresholdDistance - m_camera.ScreenToWorldPoint(Input.mousePosition);
			difference.z = 0F;

			// The drag must move 0.4 world units before it counts, so taps do not scroll.
			if (difference.magnitude >= m_scrollingThreshold)
			{
				isScrolling = true;
				// The last position is reset here, so movement is measured from the point where
				// scrolling began rather than from the press.
				m_lastMousePosition = Input.mousePosition;
				m_checkingScroll = false;
			}
		}

		if(m_scrollX || m_scrollY)
		{
			if (isScrolling)
			{
				if(m_scrollX)
				{
					// The delta is last minus current, so dragging left moves the camera right. A
					// 100-pixel drag left at 0.01 units per pixel and touch scale 1 adds one unit
					// to x.
					movement.x += (m_lastMousePosition.x - Input.mousePosition.x) * m_inputMovementScale * m_touchMovementScale;
				}
			
				if(m_scrollY)
				{
					movement.y += (m_lastMousePosition.y - Input.mousePosition.y) * m_inputMovementScale * m_touchMovementScale;
				}

				m_lastMousePosition = Input.mousePosition;
			}
		}

		m_scrollTarget += movement;

		Vector3 targetPosition = transform.position;
		Vector3 diff = (m_scrollTarget - targetPosition);

		// Each frame covers deltaTime × 5 of the remaining distance, about 8% at 60 frames per
		// second.
		targetPosition += diff * (Time.deltaTime * 5F); 

		if(targetPosition.x - m_cameraBoundsHalfWidth < m_leftBounds.x)
		{
			targetPosition.x = m_leftBounds.x + m_cameraBoundsHalfWidth;
			// The target is snapped along with the position, so drags past a bound do not pile up
			// and dragging back responds at once.
			m_scrollTarget = targetPosition;
		}
		if(targetPosition.x + m_cameraBoundsHalfWidth > m_rightBounds.x)
		{
			targetPosition.x = m_rightBounds.x - m_cameraBoundsHalfWidth;
			m_scrollTarget = targetPosition;
		}
		float boundedY = Clamp(m_camera.orthographicSize, targetPosition).y;
		// The vertical bound is applied only when y scrolling is on.
		if(m_scrollY && targetPosition.y != boundedY)
		{
			targetPosition.y = boundedY;
			m_scrollTarget = targetPosition;
		}

		transform.position = targetPosition;
	}

	//..............................................................................

	public bool IsNearLeft()
	{
		// This is true when the view's left edge is within two units of the left bound.
		return Mathf.Abs(transform.position.x - m_cameraBoundsHalfWidth - m_leftBounds.x) <= m_nearSideRange;
    }

	//..............................................................................

	public bool IsNearRight()
	{
		return Mathf.Abs(transform.position.x + m_cameraBoundsHalfWidth - m_rightBounds.x) <= m_nearSideRange;
    }

	//..............................................................................

	public void EnableInput(bool _enable)
	{
		// The target is reset to the current position, so re-enabling input does not jump to a
		// stale target.
		m_scrollTarget = transform.position;

		if (m_state == State.INPUT_DISABLED || m_state == State.INPUT_ENABLED)
		{
			m_state = _enable ? State.INPUT_ENABLED : State.INPUT_DISABLED;
		}
	}
}
