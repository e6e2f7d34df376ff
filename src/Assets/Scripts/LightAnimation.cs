/*
 * Makes a Light flicker smoothly: every lerpTimer seconds it picks a random intensity between
 * minIntensity and maxIntensity and lerps to it.
 */
using UnityEngine;

public class LightAnimation : MonoBehaviour
{
	Light m_light;
	Timer m_timer = new Timer(1.0f);
	float m_startIntensity;
	float m_endIntensity;

	public float minIntensity = 1.0f;
	public float maxIntensity = 1.0f;
	public float lerpTimer = 1.0f;

	// Use this for initialization
	void Start ()
	{
		m_light = GetComponent<Light>();
		m_timer.duration = lerpTimer;
		m_timer.Reset();
		NextIntensity();
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_timer.Update(Time.deltaTime);
		m_light.intensity = Mathf.Lerp(m_startIntensity, m_endIntensity, m_timer.Percent());
		if (m_timer.IsComplete())
		{
			NextIntensity();
		}
	}

	void NextIntensity()
	{
		// Starting from the current intensity keeps each fade continuous with the last.
		m_startIntensity = m_light.intensity;
		m_endIntensity = UnityEngine.Random.Range(minIntensity, maxIntensity);
		m_timer.Reset();
	}
}
