using UnityEngine;

// A marker that ticks back and forth along its track, one tick each tickDuration, from minPosition to maxPosition and back
public class SliderTicker : MonoBehaviour
{
	public Transform marker;
	public bool vertical = false;
	public int minPosition = -10;
	public int maxPosition = 10;
	public float tickDistance = 0.2f;
	public float tickDuration = 0.1f;

	int m_position = 0;
	int m_direction = 1;
	Timer m_timer;

	void Start()
	{
		m_timer = new Timer(tickDuration);
		UpdateMarker();
	}

	void Update()
	{
		// Reset drops any overshoot past tickDuration, so ticks run slightly longer than
		// tickDuration on average.
		if (m_timer.Update(Time.deltaTime))
		{
			m_timer.Reset();

			// The direction turns before the step, so the position stays within [minPosition,
			// maxPosition]. For example: 9, 10, 9, 8.
			if (m_position + m_direction > maxPosition || m_position + m_direction < minPosition)
			{
				m_direction = -m_direction;
			}
			m_position += m_direction;

			UpdateMarker();
		}
	}

	void UpdateMarker()
	{
		Vector3 position = marker.localPosition;
		if (vertical)
		{
			position.y = m_position * tickDistance;
		}
		else
		{
			position.x = m_position * tickDistance;
		}
		marker.localPosition = position;
	}

	public int GetPosition()
	{
		return m_position;
	}
}
