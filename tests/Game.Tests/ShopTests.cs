using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>The hints' 60 s run on the wall clock (DateTime.Now): moves their start back as if _seconds had passed.</summary>
	static void ClockPasses(double _seconds)
	{
		FieldInfo start = typeof(Model).GetField("m_pointsOfInterestTime", BindingFlags.NonPublic | BindingFlags.Instance);
		start.SetValue(Model.Instance, ((DateTime)start.GetValue(Model.Instance)).AddSeconds(-_seconds));
	}

	static HintMenu OpenHints(Level _level)
	{
		ClickUi(_level.m_limitedCanvas.Find("hint_button"));
		Frames(1);
		return UnityEngine.Object.FindAnyObjectByType<HintMenu>();
	}

	[Fact]
	public void J17_PointsOfInterestShowHintsForSixtySecondsAndWalkthroughOpensTheActVideo()
	{
		GameObject hint = null;
		Level level = PlayScene(1, 2, "c1a2_hints", _scene => { hint = Build.Obj("hint_lamp", _scene.transform, 2, 0); _scene.hintObjects = new[] { hint }; });
		Assert.False(hint.activeSelf);

		HintMenu menu = OpenHints(level);
		ClickUi(menu.btnPointsOfInterest);
		Until(() => menu == null);
		Frames(1);
		Assert.True(hint.activeSelf);

		menu = OpenHints(level);
		Assert.Matches(@"^POINTS OF INTEREST \((60|59)\)$", menu.txtPointsOfInterest.text);
		Assert.False(menu.btnPointsOfInterest.interactable);
		ClockPasses(60);
		Frames(1);
		Assert.False(hint.activeSelf);
		Assert.Equal("POINTS OF INTEREST", menu.txtPointsOfInterest.text);
		Assert.True(menu.btnPointsOfInterest.interactable);

		Model.Instance.ToggleSFX();
		ClickScreen(menu.btnWalkthrough.transform.position);
		Assert.Equal(new[] { "https://www.youtube.com/embed/20fpqyMZkg8" }, Application.openedURLs);
		Assert.True(Model.Instance.IsMusicEnabled());
		Assert.False(Model.Instance.IsSFXEnabled());
	}
}
