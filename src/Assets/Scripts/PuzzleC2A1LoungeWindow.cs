/*
 * Marks the first unfinished event in events as complete and shows the hooded figure with the same
 * index. The figure stays fully visible for a while, then fades out over one second; if every
 * event is already done, nothing is shown.
 */
using UnityEngine;

public class PuzzleC2A1LoungeWindow : MonoBehaviour {
    public GameObject[] hoodedMen;
    public string[] events;

    private Timer m_timer = new Timer(5);
    private SpriteRenderer m_renderer;
    private float m_startAlpha;

    private enum State {
        IDLE,
        SHOW,
        FADE,
        COMPLETE,
    }

    private State m_state;

	// Use this for initialization
	void Start () {
		for(int i = 0; i < events.Length; ++i) {
            if (!Model.Instance.IsEventComplete(events[i])) {
                Model.Instance.EventComplete(events[i]);

                hoodedMen[i].SetActive(true);
                m_renderer = hoodedMen[i].GetComponent<SpriteRenderer>();
                m_startAlpha = m_renderer.color.a;

                m_state = State.SHOW;

                // Later figures stay visible for less time: index 0 shows for 3 seconds, index 2
                // for 1 second.
                m_timer.duration = 3 - i;
                m_timer.Reset();
                break;
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
		switch(m_state) {
            case State.SHOW:
                if (m_timer.Update(Time.deltaTime)) {
                    m_timer.duration = 1;
                    m_timer.Reset();
                    m_state = State.FADE;
                    SoundManager.Instance.PlayOneShot("audio/sfx_hooded_man_fade", 1);
                }
                break;
            case State.FADE:
                m_timer.Update(Time.deltaTime);
                Color c = m_renderer.color;
	                // Fades from the figure's own starting alpha down to 0 as the timer's percent
	                // goes from 0 to 1.
	                c.a = m_startAlpha * (1 - m_timer.Percent());
                m_renderer.color = c;

                if (m_timer.IsComplete()) {
                    m_state = State.COMPLETE;
                }
                break;
        }
	}
}
