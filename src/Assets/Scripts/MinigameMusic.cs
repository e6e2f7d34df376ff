/*
 * Runs a three-column rhythm minigame. Notes are placed above a hit line at heights set by their
 * beat times, fall while the music plays, and score when their column is clicked while they
 * overlap the line. Start wires the column clicks, builds the notes, silences SoundManager's music
 * source 0, shows a score of 0 and enters WAITING_FOR_MUSIC, which starts m_music. Update switches
 * to PLAY once the source reports playing, and to COMPLETE once it stops. StopGame pauses from
 * outside; in PAUSE the notes stay still and completion is never reached.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MinigameMusic : MonoBehaviour 
{
	public AudioSource m_music;
	public Text m_txtScore;

	public ColliderClick column0;
	public ColliderClick column1;
	public ColliderClick column2;

	public BoxCollider2D lineCollider; 
	public ContactFilter2D contactFilter;
	public GameObject musicNotePrefab;

	public OnCallback onMinigameComplete;

	private List<MusicNote> m_notes;

	private int m_score;

	private int m_successPoints = 20;
	private int m_failPoints = -10;

	/// <summary>
	/// Fall speed in units per second. It also converts beat seconds to spawn height, so changing
	/// it keeps the timing intact.
	/// </summary>
	private float m_speed = 2f;

	private enum STATE
	{
		WAITING_TO_PLAY,
		WAITING_FOR_MUSIC,
		PLAY,
		PAUSE,
		COMPLETE,
	}

	private STATE m_state;

	void Start()
	{
		column0.onClickIndexCallback = this.OnColumnClick;
		column1.onClickIndexCallback = this.OnColumnClick;
		column2.onClickIndexCallback = this.OnColumnClick;

		CreateLevelData();

		SoundManager.Instance.StopMusicSourceImmediately(0);

		AddToScore(0);

		SetState(STATE.WAITING_FOR_MUSIC);
	}

	private void CreateLevelData()
	{
		m_notes = new List<MusicNote>();

		CreateNote(0, 2.1f);
		CreateNote(1, 5.3f);
		CreateNote(2, 6.4f);
		CreateNote(1, 9.6f);
		CreateNote(0, 10.7f);
		CreateNote(1, 13.9f);
		CreateNote(2, 15f);
		CreateNote(1, 18.2f);
		CreateNote(1, 19.3f);
		CreateNote(0, 19.3f);
		CreateNote(1, 22.5f);
		CreateNote(1, 23.5f);
		CreateNote(2, 23.5f);
		CreateNote(2, 25.16f);
		CreateNote(1, 25.7f);
		CreateNote(0, 26.28f);
		CreateNote(0, 27.85f);
		CreateNote(1, 27.85f);
		CreateNote(1, 31f);
		CreateNote(1, 32.1f);
		CreateNote(2, 32.1f);
		CreateNote(1, 33.7f);
		CreateNote(2, 34.27f);
		CreateNote(1, 35.33f);
		CreateNote(0, 36.4f);
		CreateNote(1, 36.4f);
		CreateNote(1, 39.64f);
		CreateNote(1, 40.7f);
		CreateNote(2, 40.7f);
		CreateNote(1, 43.94f);
		CreateNote(0, 45f);
		CreateNote(1, 45f);
		CreateNote(1, 48.23f);
		CreateNote(1, 49.24f);
		CreateNote(2, 49.24f);
		CreateNote(1, 52.486f);
		CreateNote(1, 53.55f);
		CreateNote(2, 53.55f);
		CreateNote(2, 55.17f);
		CreateNote(1, 55.687f);
		CreateNote(2, 56.755f);
		CreateNote(0, 57.835f);
		CreateNote(1, 57.835f);
		CreateNote(1, 61.023f);
		CreateNote(1, 62.117f);
		CreateNote(2, 62.117f);
		CreateNote(2, 63.8f);
		CreateNote(1, 64.293f);
		CreateNote(2, 65.332f);
		CreateNote(0, 66.45f);
		CreateNote(1, 66.45f);
		CreateNote(1, 69.7f);
		CreateNote(1, 70.7f);
		CreateNote(2, 70.7f);
		CreateNote(2, 72.316f);
		CreateNote(1, 72.836f);
		CreateNote(2, 73.9f);
		CreateNote(0, 75f);
		CreateNote(1, 75f);
		CreateNote(1, 77.132f);
		CreateNote(0, 79.29f);
	}

	private void CreateNote(int _column, float _position)
	{
		GameObject go = Instantiate(musicNotePrefab);

		switch(_column)
		{
			case 0: 
				go.transform.SetParent(column0.transform);
			break;
			case 1: 
				go.transform.SetParent(column1.transform);
			break;
			case 2: 
				go.transform.SetParent(column2.transform);
			break;
		}

		Vector3 pos = go.transform.position;
		pos.x = go.transform.parent.position.x;
		pos.y = lineCollider.transform.position.y + _position * m_speed;
		go.transform.position = pos;

		MusicNote note = go.GetComponent<MusicNote>();
		note.column = _column;
		m_notes.Add(note);
	}

	private void OnColumnClick(int _index)
	{
		Debug.Log("OnColumnClick - " + _index.ToString());

		// Clicks outside PLAY are ignored and change no score.
		if(m_state == STATE.PLAY)
		{
			if(IsNoteHit(_index))
			{
				AddToScore(m_successPoints);
			}
			else
			{
				SoundManager.Instance.PlayOneShot("audio/sfx_lukegame_luke", 0.2f);
				AddToScore(m_failPoints);
			}
		}
	}

	private void AddToScore(int _score)
	{
		m_score += _score;
		// The label is rebuilt on every call, so AddToScore(0) just refreshes it.
		m_txtScore.text = LocalizationManager.Instance.GetLocalString("ID_SCORE") + " " + m_score.ToString();
	}

	private bool IsNoteHit(int _column)
	{
		Bounds lineBounds = lineCollider.bounds;
		float lineHalfHeight = lineBounds.size.y * 0.5f;

		// Returns on the first note in list order that overlaps the line in this column. Notes
		// already hit have disabled colliders and are skipped.
		for(int i = 0; i < m_notes.Count; ++i)
		{
			if(m_notes[i].column == _column)
			{
				BoxCollider2D col = m_notes[i].GetComponent<BoxCollider2D>();

				if(col.enabled)
				{
					Bounds noteBounds = m_notes[i].GetComponent<BoxCollider2D>().bounds;
					float noteHalfHeight = noteBounds.size.y * 0.5f;

					// Tests only whether the vertical ranges overlap: the gap between centres is
					// no more than the sum of the half-heights. The column filter stands in for an
					// x check.
					if(Mathf.Abs(lineBounds.center.y - noteBounds.center.y) <= (lineHalfHeight + noteHalfHeight))
					{
						if(!m_notes[i].hit)
						{
							m_notes[i].Hit();
							return true;
						}
						return false;
					}
				}
			}
		}

		return false;
	}

	private void Update()
	{
		if(m_state == STATE.WAITING_FOR_MUSIC)
		{
			if(m_music.isPlaying)
				SetState(STATE.PLAY);
		}

		if(m_state == STATE.PLAY)
		{
			for(int i = 0; i < m_notes.Count; ++i)
			{
				// Hit notes stop moving and stay where they were struck.
				if(!m_notes[i].hit)
				{
					Vector3 pos = m_notes[i].transform.position;
					pos.y -= m_speed * Time.deltaTime;
					m_notes[i].transform.position = pos;
				}
			}

			// A pause also stops the source, but StopGame sets PAUSE, so this branch never sees
			// it.
			if(!m_music.isPlaying)
			{
				SetState(STATE.COMPLETE);
			}
		}
	}

	public void StopGame()
	{
		m_state = STATE.PAUSE;
		m_music.Pause();
	}

	private void SetState(STATE _state)
	{
		m_state = _state;

		switch(m_state)
		{
			case STATE.WAITING_FOR_MUSIC:
			{
				m_music.Play();
			}
			break;
			case STATE.COMPLETE:
			{
				// With 61 notes, perfect needs 1220. This is the maximum, so every note must be
				// hit and any miss (-10) rules it out.
				if(m_score >= m_notes.Count * m_successPoints)
				{
					Model.Instance.OnMusicMinigamePerfectScore();
				}

				if(onMinigameComplete != null)
				{
					onMinigameComplete();
				}
			}
			break;
		}
	}
}
