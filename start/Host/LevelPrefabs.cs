// The host's part: the prefabs of the level (what the editor's prefab assets hold), built in code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers builders for the level, the fade and transition canvases, the two act overlays and the
/// in-game speech bubble under their resource paths. Each builder creates its object tree in code
/// with blank art and fills in its components' fields. The level is the largest: a camera, a UI
/// canvas, and a CanvasLimiter-bounded area holding the buttons, the inventory, two speech boxes,
/// an input blocker and two transitions. Objects that start hidden, such as fade images and speech
/// boxes, are built inactive for their components to switch on.
/// </summary>
public static class LevelPrefabs
{
	public static void Register()
	{
		Host.RegisterPrefab("prefabs/level", BuildLevel);
		Host.RegisterPrefab("prefabs/fade_black", BuildFadeBlack);
		Host.RegisterPrefab("prefabs/fade_black_transition", BuildFadeBlackTransition);
		Host.RegisterPrefab("prefabs/act_overlay", () => BuildActOverlay("act_overlay", Color.white));
		Host.RegisterPrefab("prefabs/act_overlay_dark", () => BuildActOverlay("act_overlay_dark", Color.black));
		Host.RegisterPrefab("prefabs/speech_ingame", BuildSpeechBubble);
	}

	/// <summary>A full-screen image that stretches over its parent.</summary>
	public static Image Cover(string _name, Transform _parent, Color _color)
	{
		// Width and height 0 with anchors at both corners make the image match its parent's
		// rectangle exactly.
		Image image = Build.Image(_name, _parent, 0, 0, 0, 0);
		RectTransform rect = image.GetComponent<RectTransform>();
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		image.color = _color;
		return image;
	}

	static Transition AddTransition(string _name, Transform _parent)
	{
		Transition transition = Build.Add<Transition>(_name, _parent);
		transition.m_fadeImage = Cover("fade", transition.transform, Color.black);
		// Kept off until Transition.Initialize turns it on for a fade.
		transition.m_fadeImage.gameObject.SetActive(false);
		return transition;
	}

	static ThoughtSpeech AddSpeech(string _name, Transform _parent, float _y)
	{
		ThoughtSpeech speech = Build.Add<ThoughtSpeech>(_name, _parent, 0, _y);
		Image box = Build.Image("box", speech.transform, 0, 0, 800, 120);
		box.raycastTarget = false;
		speech.m_speechBox = box.gameObject;
		speech.m_text = Build.Text("text", box.transform, 0, 0, 760, 100);
		// Hidden until ThoughtSpeech.Speak shows it.
		box.gameObject.SetActive(false);
		return speech;
	}

	static GameObject BuildLevel()
	{
		Level level = Build.Add<Level>("level");
		Transform root = level.transform;
		Camera camera = Build.Camera("camera", root);
		level.m_camera = camera.gameObject.AddComponent<ScrollingCamera>();

		Canvas canvas = Build.Canvas("ui", root, true);
		level.m_uiCanvas = canvas;
		RectTransform limited = Build.Ui("limited", canvas.transform, 0, 0, 0, 0);
		limited.anchorMin = Vector2.zero;
		limited.anchorMax = Vector2.one;
		// The anchors are stretched before CanvasLimiter is added, because its Awake runs on
		// AddComponent and insets the offsets from these anchors by the black bar width.
		limited.gameObject.AddComponent<CanvasLimiter>();
		level.m_limitedCanvas = limited;

		level.m_leftButton = Build.Button("left_button", limited, -590, 0, level.OnLeftButtonPressed, 80, 120);
		level.m_rightButton = Build.Button("right_button", limited, 480, 0, level.OnRightButtonPressed, 80, 120);
		level.m_settingsButton = Build.Button("settings_button", limited, -590, 310, level.OnSettingsButtonPressed, 80, 80);
		Build.Button("hint_button", limited, -490, 310, level.OnHintButtonPressed, 80, 80);

		// Inventory: a column of item buttons at the right edge
		Inventory inventory = Build.Ui("inventory", limited, 590, 0, 100, 720).gameObject.AddComponent<Inventory>();
		level.m_inventory = inventory;
		Build.Animator(inventory.gameObject);
		inventory.m_inventoryButtons = new List<InventoryItemButton>();
		// Five buttons named item_0 to item_4, spaced 100 apart from y 240 down to -160; the
		// tutorial in Act1Scenes names item_0 as the slot to select.
		for (int i = 0; i < 5; i++)
		{
			InventoryItemButton button = Build.Image("item_" + i, inventory.transform, 0, 240 - i * 100, 90, 90).gameObject.AddComponent<InventoryItemButton>();
			Build.Animator(button.gameObject);
			button.m_icon = Build.Image("icon", button.transform, 0, 0, 80, 80);
			button.m_icon.raycastTarget = false;
			button.m_namePlate = Build.Image("nameplate", button.transform, -150, 0, 200, 40).gameObject;
			button.m_namePlate.GetComponent<Image>().raycastTarget = false;
			button.m_textName = Build.Text("name", button.m_namePlate.transform);
			button.m_namePlate.SetActive(false);
			inventory.m_inventoryButtons.Add(button);
		}
		Button expand = Build.Button("inventory_expand", inventory.transform, 0, -320, inventory.OnExpandPressed, 90, 60);
		inventory.m_expandImage = expand.GetComponent<Image>();
		inventory.m_spriteExpand = Build.Blank(1, 1, "expand");
		inventory.m_spriteCollapse = Build.Blank(1, 1, "collapse");

		level.m_thoughtSpeech = AddSpeech("thought_speech", limited, -250);
		// Both speech boxes sit at the same spot, 250 below the centre.
		level.m_conversationSpeech = AddSpeech("conversation_speech", limited, -250);

		// A clear full-cover image created after the buttons, inventory and speech boxes, so once
		// switched on it lies over them and takes their clicks.
		level.m_blockInputLayer = Cover("block_input", limited, Color.clear).gameObject;
		level.m_blockInputLayer.SetActive(false);
		level.m_defaultTransition = AddTransition("transition_default", limited);
		level.m_zoomTransition = AddTransition("transition_zoom", limited);
		return level.gameObject;
	}

	static Animator FadeClips(GameObject _go)
	{
		// fade_out and fade_out_solid report to the same handler.
		return Build.Animator(_go,
			("fade_in", 0.5f, "OnAnimationFadeInComplete", null),
			("fade_out", 0.5f, "OnAnimationFadeOutComplete", null),
			("fade_out_solid", 0.5f, "OnAnimationFadeOutComplete", null));
	}

	static GameObject BuildFadeBlack()
	{
		Canvas canvas = Build.Canvas("fade_black");
		Cover("black", canvas.transform, Color.black);
		canvas.gameObject.AddComponent<Fade>();
		FadeClips(canvas.gameObject);
		return canvas.gameObject;
	}

	static GameObject BuildFadeBlackTransition()
	{
		Canvas canvas = Build.Canvas("fade_black_transition");
		// Transition is added before TransitionStandard, so the component TransitionStandard
		// requires is this one, with its fade image set.
		Transition transition = canvas.gameObject.AddComponent<Transition>();
		transition.m_fadeImage = Cover("black", canvas.transform, Color.black);
		transition.m_fadeImage.gameObject.SetActive(false);
		canvas.gameObject.AddComponent<TransitionStandard>();
		return canvas.gameObject;
	}

	static GameObject BuildActOverlay(string _name, Color _background)
	{
		Canvas canvas = Build.Canvas(_name);
		// act_overlay and act_overlay_dark differ only in this background colour.
		Cover("background", canvas.transform, _background);
		TransitionToLevel act = canvas.gameObject.AddComponent<TransitionToLevel>();
		act.m_actNumberText = Build.Text("act_number", canvas.transform, 0, 80);
		act.m_actNameText = Build.Text("act_name", canvas.transform, 0, 0);
		act.m_actTimeText = Build.Text("act_time", canvas.transform, 0, -80);
		return canvas.gameObject;
	}

	static GameObject BuildSpeechBubble()
	{
		GameObject bubble = Build.Obj("speech_ingame");
		// The bubble sprite sits one unit above the root object.
		Build.Add<SpriteRenderer>("bubble", bubble.transform, 0, 1).sprite = Build.Blank();
		return bubble;
	}
}
