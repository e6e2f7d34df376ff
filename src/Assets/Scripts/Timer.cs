/// <summary>
/// Accumulates elapsed time toward duration; Update adds a delta and reports completion, Reset
/// zeroes it, and Percent caps at 1, even for non-positive durations.
/// </summary>
public class Timer
{
	public float duration;
	public float timer;

	public Timer(float _duration)
	{
		duration = _duration;
		timer = 0.0f;
	}

	// Returns true once the timer is complete
	public bool Update(float _deltaTime)
	{
		timer += _deltaTime;
		return IsComplete();
	}

	public void Reset()
	{
		timer = 0.0f;
	}

	public bool IsComplete()
	{
		return timer >= duration;
	}

	public float Percent()
	{
		if (duration <= 0.0f)
		{
			return 1.0f;
		}
		return timer >= duration ? 1.0f : timer / duration;
	}
}
