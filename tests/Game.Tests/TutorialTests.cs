/*
 * Walks the act 1-1 house-front tutorial. While Tutorial.isActive, clicks outside the current step
 * do nothing: the bell, settings and the wrong item are all ignored. Each finished step is
 * recorded as a tutorial event in the model.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	[Fact]
	public void J20_TheHouseFrontTutorialAllowsOnlyItsCurrentStep()
	{
		Level level = StartAct(1, 1);
		Model model = Model.Instance;
		Transform scene = Object.FindAnyObjectByType<GameScene>().transform;
		GameObject bell = scene.Find("doorbell").gameObject, suitcases = scene.Find("suitcases").gameObject;
		List<InventoryItemButton> items = level.m_inventory.m_inventoryButtons;
		Assert.True(Tutorial.isActive);
		Click(bell);
		ClickUi(level.m_settingsButton);
		Assert.False(model.IsEventComplete(Events.EVENT_ID_C1A1_BELL_RUNG));
		Assert.Null(Object.FindAnyObjectByType<SettingsMenu>());

		Click(suitcases);
		Assert.True(model.IsItemInInventory("item_suitcase_sam"));
		Assert.True(model.IsEventComplete(Events.EVENT_ID_TUTORIAL_ITEM_PICKUP));
		// Selecting items[1] is refused while the tutorial waits for item 0, so nothing is
		// selected and the bell still does nothing.
		ClickUi(items[1]);
		Click(bell);
		Assert.Equal("", model.GetInventoryItemSelected());
		Assert.False(model.IsEventComplete(Events.EVENT_ID_C1A1_BELL_RUNG));

		ClickUi(items[0]);
		Assert.Equal("item_suitcase_luke", model.GetInventoryItemSelected());
		Assert.True(model.IsEventComplete(Events.EVENT_ID_TUTORIAL_ITEM_SELECT));
		// Selecting item 0 ends the tutorial, after which the bell rings and item 1 can be
		// selected.
		Assert.False(Tutorial.isActive);
		Click(bell);
		ClickUi(items[1]);
		Assert.True(model.IsEventComplete(Events.EVENT_ID_C1A1_BELL_RUNG));
		Assert.Equal("item_suitcase_sam", model.GetInventoryItemSelected());
	}
}
