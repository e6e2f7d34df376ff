// The host's part: the cinematic scenes (what their scene files hold), built in code with blank art.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Cinematics
{
	public static void Register()
	{
		// the intro of each chapter's act 1 (Model's act data), played before the act
		Intro("cinematic_intro", 1, "music/music_intro", cinematic =>
		{
			CinematicC1A1Car car = Build.Add<CinematicC1A1Car>("car");
			car.sfxCarRadio = car.gameObject.AddComponent<AudioSource>();
			car.sfxCarRadio.clip = Resources.Load<AudioClip>("audio/sfx_car_radio");
			car.sfxCarRadio.loop = true;
			cinematic.cinematicSFX = new CinematicC1A1Car[] { car };
			Build.Animator(cinematic.gameObject, ("car_stop", 2.0f, "OnAnimationComplete", null));
		});
		Intro("cinematic_funeral", 2, string.Empty, null);
		Intro("cinematic_chores", 3, string.Empty, null);

		// after the hunt's shot: the end of chapter 1, back to the chapter select
		Scenes.Level("cinematic_grandpafall", 17.8f, scene =>
		{
			scene.showUI = false;
			Cinematic cinematic = Add(scene.transform, string.Empty);
			cinematic.m_intro = false;
			cinematic.m_isActComplete = true;
			cinematic.m_exitToMenu = true;
		});
	}

	static void Intro(string _name, int _chapter, string _music, System.Action<Cinematic> _fill)
	{
		Host.RegisterScene(_name, () =>
		{
			Build.Camera("camera");
			Cinematic cinematic = Add(null, "cinematics/" + _name);
			cinematic.m_chapter = _chapter;
			cinematic.m_act = 1;
			cinematic.musicPath = _music;
			_fill?.Invoke(cinematic);
		});
	}

	/// <summary>A Cinematic playing _script (none: it waits for a click), with two dialogue boxes on its canvas, and hold-to-skip when it has a script.</summary>
	public static Cinematic Add(Transform _parent, string _script)
	{
		Canvas canvas = Build.Canvas("cinematic_ui", _parent);
		List<CinematicDialogueBox> boxes = new List<CinematicDialogueBox>();
		for (int i = 0; i < 2; i++)
		{
			Image image = Build.Image("dialogue_box_" + i, canvas.transform, 0, 200 - i * 400, 1000, 160);
			image.raycastTarget = false;
			CinematicDialogueBox box = image.gameObject.AddComponent<CinematicDialogueBox>();
			box.txtName = Build.Text("name", box.transform, -400, 60);
			box.txtDialogue = Build.Text("dialogue", box.transform, 0, -10, 960, 120);
			Build.Animator(box.gameObject, ("show", 0.25f, "OnAnimationShowComplete", null));
			boxes.Add(box);
		}
		Cinematic cinematic = Build.Add<Cinematic>("cinematic", _parent);
		cinematic.m_cinematicPath = _script;
		cinematic.m_dialogueBoxes = boxes;
		if (_script.Length > 0)
		{
			// hold to skip: a bar along the bottom of the canvas (skipping reads the script's last node)
			RectTransform skip = Build.Ui("hold_to_skip", canvas.transform, 0, -340, 1280, 10);
			cinematic.m_holdToSkip = Build.Animator(skip.gameObject);
			cinematic.m_holdProgressBar = LevelPrefabs.Cover("progress", skip, Color.clear);
			cinematic.m_holdProgressBar.raycastTarget = false;
		}
		return cinematic;
	}
}
