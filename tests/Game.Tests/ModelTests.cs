/*
 * Checks Model's saved-progress rules directly, without the menu or a level. Progress only moves
 * forward, and Continue needs a save or progress in an enabled chapter. Chapters after the first
 * must be enabled one by one, and ClearSave resets both progress and purchases.
 */
using UnityEngine;
using Xunit;

public class ModelTests : GameTest
{
	[Fact]
	public void ActProgressIsSavedAndOnlyMovesForward()
	{
		// Chapter 2 act 3 is stored and the later, lower chapter 1 act 2 is ignored. The getters
		// are zero-based (1 and 2), and saved_progress 5 is 1 times three plus 2.
		Model.Instance.UpdateSavedAct(2, 3);
		Model.Instance.UpdateSavedAct(1, 2);
		Assert.Equal(1, Model.Instance.GetSavedChapter());
		Assert.Equal(2, Model.Instance.GetSavedAct());
		Assert.Equal(5, PlayerPrefs.GetInt("saved_progress"));
	}

	[Fact]
	public void ContinueNeedsASaveOrProgress()
	{
		Assert.False(Model.Instance.HasContinue());
		// A save string alone counts for Continue.
		PlayerPrefs.SetString("c1a1_save", "{\"scene\":\"c1a1_housefront\"}");
		Assert.True(Model.Instance.HasContinue());
		Model.Instance.ClearSave();
		Assert.False(Model.Instance.HasContinue());
		Model.Instance.UpdateSavedAct(1, 2);
		Assert.True(Model.Instance.HasContinue());
	}

	[Fact]
	public void ContinueInAChapterNotBoughtIsRefused()
	{
		Model.Instance.UpdateSavedAct(2, 1);
		Assert.False(Model.Instance.HasContinue());
		Model.Instance.EnableChapter(2);
		Assert.True(Model.Instance.HasContinue());
	}

	[Fact]
	public void ChaptersAfterTheFirstMustBeBought()
	{
		Assert.True(Model.Instance.IsChapterEnabled(1));
		Assert.False(Model.Instance.IsChapterEnabled(2));
		// Enabling chapter 3 does not enable chapter 2.
		Model.Instance.EnableChapter(3);
		Assert.True(Model.Instance.IsChapterEnabled(3));
		Assert.False(Model.Instance.IsChapterEnabled(2));
	}

	[Fact]
	public void ClearSaveForgetsProgressAndPurchases()
	{
		Model.Instance.UpdateSavedAct(3, 2);
		Model.Instance.EnableChapter(2);
		Model.Instance.ClearSave();
		Assert.Equal(0, Model.Instance.GetProgress());
		Assert.False(Model.Instance.IsChapterEnabled(2));
	}
}
