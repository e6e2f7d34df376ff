/*
 * Plays sound effects and music through AudioSources added to its own object: one shared source
 * for one-shots, plus music sources created on demand per index. Each pending fade is a Timer and
 * a starting volume keyed by index. Update lowers that source's volume every frame and stops it
 * once the timer ends. Starting or stopping a source drops its fade. The SFX and music settings
 * are read from Model when a sound starts, and OnMusicSettingChanged re-applies the music setting
 * to existing sources.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private AudioSource m_oneShotSource;
	private List<AudioSource> m_musicSources = new List<AudioSource>();
	private Dictionary<int, Timer> m_fades = new Dictionary<int, Timer>();
	private Dictionary<int, float> m_fadeStartVolumes = new Dictionary<int, float>();

	private static SoundManager instance = null;

	public static SoundManager Instance
	{
		get
		{
			if (instance == null)
			{
				// The object is created on first use and kept across scene loads; AddComponent
				// runs Awake at once, so the one-shot source exists before Instance returns.
				instance = new GameObject("SoundManager").AddComponent<SoundManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	void Awake()
	{
		m_oneShotSource = gameObject.AddComponent<AudioSource>();
	}

	private AudioSource GetMusicSource(int _index)
	{
		// Grows the list up to _index, so asking for index 2 on an empty list adds three sources.
		while (m_musicSources.Count <= _index)
		{
			m_musicSources.Add(gameObject.AddComponent<AudioSource>());
		}
		return m_musicSources[_index];
	}

	public void PlayOneShot(string _path, float _volume = 1.0f)
	{
		if (!Model.Instance.IsSFXEnabled())
		{
			return;
		}
		AudioClip clip = Resources.Load<AudioClip>(_path);
		if (clip == null)
		{
			Utils.Log("SoundManager - missing clip: " + _path);
			return;
		}
		m_oneShotSource.PlayOneShot(clip, _volume);
	}

	public void PlayMusic(string _path, int _index = 0, float _volume = 1.0f, bool _loop = true)
	{
		AudioSource source = GetMusicSource(_index);
		AudioClip clip = Resources.Load<AudioClip>(_path);
		if (clip == null)
		{
			Utils.Log("SoundManager - missing music: " + _path);
			return;
		}
		m_fades.Remove(_index);
		source.volume = _volume;
		source.loop = _loop;
		source.mute = !Model.Instance.IsMusicEnabled();
		// Volume, loop and mute are applied before this check, so asking again for the clip
		// already playing only updates them and keeps its position.
		if (source.isPlaying && source.clip != null && source.clip.name == clip.name)
		{
			return;
		}
		source.clip = clip;
		source.Play();
	}

	public void FadeOutMusicSource(int _index, float _seconds)
	{
		AudioSource source = GetMusicSource(_index);
		// A fade already running is not restarted, so its start volume stays the one recorded when
		// it began.
		if (!source.isPlaying || m_fades.ContainsKey(_index))
		{
			return;
		}
		m_fades[_index] = new Timer(_seconds);
		m_fadeStartVolumes[_index] = source.volume;
	}

	public void StopMusicSourceImmediately(int _index)
	{
		m_fades.Remove(_index);
		GetMusicSource(_index).Stop();
	}

	public void FadeOutExtraTracks()
	{
		for (int i = 1; i < m_musicSources.Count; i++)
		{
			FadeOutMusicSource(i, 1.0f);
		}
	}

	public void OnMusicSettingChanged()
	{
		bool mute = !Model.Instance.IsMusicEnabled();
		foreach (AudioSource source in m_musicSources)
		{
			source.mute = mute;
		}
	}

	void Update()
	{
		// Iterates over a copy of the keys because finished fades are removed inside the loop.
		foreach (int index in new List<int>(m_fades.Keys))
		{
			Timer fade = m_fades[index];
			AudioSource source = m_musicSources[index];
			if (fade.Update(Time.deltaTime))
			{
				m_fades.Remove(index);
				source.Stop();
			}
			else
			{
				// The fall is linear: a fade that started at volume 0.8 is at 0.4 when Percent is
				// 0.5.
				source.volume = m_fadeStartVolumes[index] * (1.0f - fade.Percent());
			}
		}
	}
}
