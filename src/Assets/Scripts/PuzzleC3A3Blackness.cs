/*
 * Fades the screen to black as the player scrolls the camera left, then takes control, eases the
 * camera to the left marker and cuts to a cinematic. A black sprite parented to the camera and the
 * camera's vignette share one ratio, which UpdateVignette computes from the camera's distance to
 * the right marker. Fading starts only after the camera has once been right of x 0, and the
 * automatic move begins when the camera reaches the threshold marker.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PuzzleC3A3Blackness : MonoBehaviour 
{
	public Transform right;
	public Transform left;
	public Transform threshold;
	public GameObject blackScreenPrefab;

	private enum State
	{
		STATE_BLACK,
		STATE_MOVING,
		STATE_EXIT
	}

	private Transform m_cameraTransform;
	private SpriteRenderer m_blackScreenRenderer;
	private float m_left;
	private float m_currentBlack;
	private VignetteAndChromaticAberration m_vignette = null;
	private State m_state = State.STATE_BLACK;
	private float m_halfWidth = 0f;
	private Timer m_movementTimer = new Timer(3f);
	private Vector3 m_startPosition = Vector3.zero;
	private Vector3 m_changePosition = Vector3.zero;
	private bool m_wasRight = false;

	private void Start()
	{
		ScrollingCamera camera = Level.Instance.GetCamera();
		m_cameraTransform = camera.transform;

		GameObject blackScreen = Instantiate(blackScreenPrefab);
		blackScreen.transform.parent = m_cameraTransform;
		// A local z of 1 places the overlay in front of the camera, so it covers the view and
		// follows it.
		blackScreen.transform.localPosition = new Vector3(0f, 0f, 1f);
		m_blackScreenRenderer = blackScreen.GetComponent<SpriteRenderer>();

		m_vignette = camera.GetComponent<VignetteAndChromaticAberration>();
		m_currentBlack = m_vignette.intensity;

		m_halfWidth = camera.GetCameraHalfWidth();

		// The camera x at which the view's left edge lines up with the left marker; the eased move
		// ends here.
		m_left = left.position.x + m_halfWidth;
	}

	private void OnDestroy()
	{
		// The overlay is parented to the camera rather than to this object, so it is destroyed
		// here explicitly.
		Destroy(m_blackScreenRenderer.gameObject);
	}

	private void Update()
	{
		switch(m_state)
		{
		case State.STATE_BLACK:
			this.UpdateBlack();
			break;

		case State.STATE_MOVING:
			this.UpdateMoving();
			break;

		case State.STATE_EXIT:
			break;
		}
	}

	private void UpdateBlack()
	{		
		if(m_cameraTransform.position.x > 0)
		{
			m_wasRight = true;
		}
	
		if(m_wasRight)
		{
			this.UpdateVignette();

			if(m_cameraTransform.position.x <= threshold.position.x)
			{
				m_state = State.STATE_MOVING;

				m_startPosition = m_cameraTransform.position;
				// The change is the offset from the current x to m_left, so the eased move from
				// m_startPosition ends exactly at m_left.
				m_changePosition.x = (m_left - m_cameraTransform.position.x);
				m_changePosition.y = 0f;
				m_changePosition.z = 0f;

				// Input is blocked for the whole eased move and released only once the timer
				// completes.
				Level.Instance.BlockInput(true);

				m_movementTimer.Reset();
			}
		}
	}

	private void UpdateMoving()
	{
		m_movementTimer.Update(Time.deltaTime);
		m_cameraTransform.position = Utils.EaseInOutQuad(m_movementTimer.timer, m_startPosition, 
		                                        m_changePosition, m_movementTimer.duration);

		this.UpdateVignette();

		if(m_movementTimer.IsComplete())
		{
			m_state = State.STATE_EXIT;

			ScrollingCamera camera = Level.Instance.GetCamera();
			float x = camera.transform.position.x;
			camera.UpdateScrollTargetX(x);

			Level.Instance.BlockInput(false);

			Level.Instance.TransitionToScene("cinematic_sam_mask", Transition.TransitionType.TRANSITION_NOTHING, Vector2.zero, false);
		}
	}

	private void UpdateVignette()
	{
		// The ratio is how far the camera's right edge has moved left of the right marker, divided
		// by the span to m_left. For example, right 10, left -10 and half-width 2 give m_left -8,
		// so camera x 0 yields (10-0-2)/18 ≈ 0.44. The value is capped at 1 but not floored.
		float ratio = (right.position.x - m_cameraTransform.position.x - m_halfWidth) / 
			(right.position.x - m_left);

		if(ratio > 1)
		{
			ratio = 1;
		}

		m_currentBlack = ratio;

		m_vignette.intensity = m_currentBlack;

		Color col = m_blackScreenRenderer.color;
		col.a = ratio;
		m_blackScreenRenderer.color = col;
	}
}
