/*
 * Plays thoughts and dialogues in scenes built from entity data through UseEntities and PlayScene.
 * The tests check the speech boxes, the speaker's bubble and Animator, and the callbacks and
 * counts that speech completion fires. Fred builds the speaking actor with a child for the bubble
 * to attach to. The intro test builds the hallway cinematic with that actor and a door object.
 */
using UnityEngine;
using Xunit;

public class SpeechTests : EntityDataTest
{
	const string Thought = "dialogue_duncan_window_key";
	const string FredIntro = "dialogue_fred_c1a1_intro";

	// Fred as the scene holds him: an Actor whose child "fred" is where his speech shows
	static Actor Fred(GameScene _scene)
	{
		Actor fred = Build.Add<Actor>("fred_character", _scene.transform, 2, -1);
		Build.Animator(fred.gameObject);
		Build.Obj("fred", fred.transform, 0, 2.5f);
		return fred;
	}

	[Fact]
	public void J16_ThoughtsAndDialoguesPlayAtTheirSpeakerAndCallBack()
	{
		// The first click behaviour plays the thought only when it is not already playing. The
		// second has no condition and also raises the again count. SPEECH_COMPLETE of the intro
		// dialogue raises the heard count.
		UseEntities(Entity("thinker", State("s", "", On("CLICK", "thinker", "NOT_PLAYING_THOUGHT " + Thought, "PLAY_THOUGHT " + Thought),
			On("CLICK", "thinker", "", "PLAY_THOUGHT " + Thought + ", INCREASE_COUNT again"),
			On("SPEECH_COMPLETE", FredIntro, "", "INCREASE_COUNT heard"))));
		Entity thinker = null;
		Actor fred = null;
		Level level = PlayScene(1, 1, "c1a1_test", scene =>
		{
			thinker = Probe("thinker", scene, -4, 0);
			fred = Fred(scene);
		});
		ThoughtSpeech speech = level.m_thoughtSpeech;
		Click(thinker.gameObject);
		Assert.True(speech.m_speechBox.activeSelf);
		Assert.Equal("The key is out of reach behind the glass.", speech.m_text.text);
		// the press moves on a line; the thought plays on, so the second behaviour runs, and it does not restart it
		Click(thinker.gameObject);
		Assert.Equal("Maybe something could pull it out.", speech.m_text.text);
		// After two clicks the again count is 1, so the second behaviour ran on the second click
		// only.
		Assert.Equal(1, Model.Instance.GetCount("again"));
		// Just over three seconds with no input lets the thought end on its own.
		Seconds(3.1f);
		Assert.False(speech.m_speechBox.activeSelf);
		Assert.False(level.IsPlayingThought(Thought));

		bool done = false;
		level.PlayDialogSpeech(FredIntro, () => done = true);
		// The bubble is the first child of the actor's speech anchor child, and its first child's
		// sprite takes the speaker's colour.
		Transform bubble = fred.transform.GetChild(0).GetChild(0);
		Assert.Equal(Utils.ParseColor("#FFE7A8"), bubble.GetChild(0).GetComponent<SpriteRenderer>().color);
		Assert.True(fred.GetComponent<Animator>().GetBool("talking"));
		// The first screen click advances the line. The second ends the dialogue, invokes the
		// callback, destroys the bubble and clears talking.
		ClickScreen(new Vector3(640, 600, 0));
		Assert.False(done);
		ClickScreen(new Vector3(640, 600, 0));
		Assert.True(done);
		Assert.True(bubble == null);
		Assert.False(fred.GetComponent<Animator>().GetBool("talking"));
		Assert.Equal(1, Model.Instance.GetCount("heard"));

		// Re-entering the scene cuts off a thought that is still playing.
		level.PlayThoughtSpeech(Thought);
		level.TransitionToScene("c1a1_test");
		Frames(2);
		Assert.False(speech.m_speechBox.activeSelf);
		Assert.False(level.IsPlayingThought(Thought));
	}

	[Fact]
	public void J24_FredIntroducesHimselfOnceThenTheKidsRoom()
	{
		GameObject fred = null, doors = null;
		Level level = PlayScene(1, 1, "c1a1_hallway", scene =>
		{
			CinematicC1A1FredIntroduction intro = Build.Add<CinematicC1A1FredIntroduction>("fred_introduction", scene.transform);
			intro.fred = fred = Fred(scene).gameObject;
			intro.kitchenDoors = doors = Build.Clickable<SpriteRenderer>("kitchen_doors", scene.transform, -4, 0, 2, 4).gameObject;
		});
		// The cinematic blocks input while the actor speaks, and the met event is set only when
		// the game moves on to the kids room.
		Assert.True(level.m_blockInputLayer.activeSelf);
		Until(() => level.m_conversationSpeech.m_speechBox.activeSelf);
		Assert.Equal("Hello there! You must be the new family. I'm Fred, I live next door.", level.m_conversationSpeech.m_text.text);
		Assert.False(Model.Instance.IsEventComplete(Events.EVENT_ID_C1A1_MET_FRED));
		Until(() => Level.m_currentScene == "c1a1_kids_room");
		Assert.True(Model.Instance.IsEventComplete(Events.EVENT_ID_C1A1_MET_FRED));
		Assert.False(level.m_blockInputLayer.activeSelf);

		// Re-entering the hallway with the event complete hides the actor and the doors and leaves
		// input open.
		level.TransitionToScene("c1a1_hallway");
		Frames(2);
		Assert.False(fred.activeSelf);
		Assert.False(doors.activeSelf);
		Assert.False(level.m_blockInputLayer.activeSelf);
	}
}
