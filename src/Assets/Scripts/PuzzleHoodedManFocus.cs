/*
 * Watches for the camera to scroll near hoodedMan, then takes the camera from the player, eases it
 * horizontally onto him over the timer's five seconds and switches to the cinematic scene. Update
 * dispatches on m_state, and SetState does the one-off work on entering a state, so the start and
 * target positions are captured once rather than every frame.
 */
using UnityEngine;

public class PuzzleHoodedManFocus : MonoBehaviour
{
	public string cinematic = "cinematic_hoodedman";
	public GameObject hoodedMan;
	private ScrollingCamera m_camera;
	private float m_minimumDistance = 4F;
	private float m_startPositionX;
	private float m_targetPositionX;
	private Timer m_timer = new Timer(5f);
	/// <summary>
	/// Starts as STATE_WAITING, the enum's default value.
	/// </summary>
	private PuzzleHoodedManFocus.State m_state;

	private enum State
	{
		STATE_WAITING,
		STATE_FOCUS,
		STATE_TRANSITION
	}

	private void Start()
	{
		// get the camera
		m_camera = Level.Instance.GetCamera();
	}

	private void Update()
	{
		// decide which functionality to run
		switch(m_state) 
		{
			case State.STATE_WAITING:
				UpdateWaiting();
			break;
			case State.STATE_FOCUS:
				UpdateFocus();
			break;
			case State.STATE_TRANSITION:
				UpdateTransition();
			break;
		}
	}

	private bool IsOnScreen()
	{
		// Only the X distance counts, so Y is ignored: with the 4-unit limit, a camera at X 10
		// triggers once the man is anywhere between X 6 and 14.
		return Mathf.Abs((hoodedMan.transform.position - m_camera.transform.position).x) <= m_minimumDistance;
	}

	private void UpdateWaiting()
	{
		if(IsOnScreen())
			SetState(PuzzleHoodedManFocus.State.STATE_FOCUS);
	}

	private void UpdateFocus()
	{
		// ease camera to hooded man
		m_timer.Update(Time.deltaTime);
		Vector3 pos = m_camera.transform.position;
		pos.x = Utils.EaseOutQuad(m_timer.timer, m_startPositionX, m_targetPositionX, m_timer.duration);
		m_camera.transform.position = pos;

		// once we arrive, transition to cinematic
		if(m_timer.IsComplete())
			SetState(PuzzleHoodedManFocus.State.STATE_TRANSITION);
	}

	private void UpdateTransition()
	{
	}

	private void SetState(PuzzleHoodedManFocus.State _state)
	{
		m_state = _state;

		// decide what to do on entry to this state
		switch(m_state) 
		{
			case State.STATE_WAITING:
			break;
			case State.STATE_FOCUS:
				Level.Instance.EnableCameraInput(false);
				m_startPositionX = m_camera.transform.position.x;
				// Stored as an offset from the start rather than an absolute X: camera at 10 and
				// man at 13 gives 3, and the final X is rebuilt later as start plus offset.
				m_targetPositionX = hoodedMan.transform.position.x - m_startPositionX;
				m_timer.Reset();
			break;
			case State.STATE_TRANSITION:
				m_camera.UpdateScrollTargetX(m_startPositionX + m_targetPositionX);
				Level.Instance.TransitionToScene(cinematic, Transition.TransitionType.TRANSITION_NOTHING, Vector2.zero, false);
			break;
		}
	}
}
