/*
 * Persistent controller for the current play scene: it keeps one object alive across scene loads,
 * loads the next scene and then configures UI buttons, music, camera, vignette and hint objects
 * from that scene's GameScene. Start sizes the camera's black bars and inventory margin,
 * subscribes to sceneLoaded and loads m_currentScene, so every later load, including the first,
 * flows through SceneLoaded. TransitionToScene moves m_state to TRANSITIONING and SceneLoaded
 * returns it to PLAYING, so only one transition can be pending at a time. Update drives button
 * interactability, the Escape shortcut and the timer-based screen shake that moves the scene's
 * root transform. The static Instance is set in Start and cleared in CloseToMenu, which also
 * unsubscribes and destroys this object.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Level : MonoBehaviour
{
	// Buttons
	public Button m_leftButton;
	public Button m_rightButton;
	public Button m_settingsButton;

	/// <summary>
	/// Static, so it outlives this object; Start loads it first, and SceneLoaded overwrites it with
	/// every scene that arrives.
	/// </summary>
	public static string m_currentScene = "c1a1_housefront";

	// Camera
	public ScrollingCamera m_camera;
	/// <summary>
	/// Taken from the camera in Awake and kept disabled until a loaded scene has a vignetteValue
	/// above zero.
	/// </summary>
	VignetteAndChromaticAberration m_vignette;

	// Transitions
	public GameObject m_blockInputLayer;
	public Transition m_defaultTransition;
	public Transition m_zoomTransition;
	/// <summary>
	/// True when TransitionToScene loaded the scene itself; when false, the default transition did
	/// the loading and SceneLoaded must notify it. Reset to false after each load.
	/// </summary>
	bool m_transitionZoom;

	public Canvas m_uiCanvas;
	public RectTransform m_limitedCanvas;
	public Inventory m_inventory;
	public ThoughtSpeech m_thoughtSpeech;
	public ThoughtSpeech m_conversationSpeech;

	public SpriteRenderer m_transitionSpriteRenderer;
	public Camera m_renderTextureCamera;

	// Screenshaking
	Vector3 m_screenShakeTargetPosition = Vector3.zero;
	Vector3 m_screenShakeStartPosition = Vector3.zero;
	/// <summary>
	/// Scene position before shaking; each new target is offset from it and StopScreenShake
	/// restores it, so the shake never drifts.
	/// </summary>
	Vector3 m_screenShakeOrigin = Vector3.zero;
	bool m_screenShaking = false;
	float m_screenShakeDistance = 0.0f;
	Timer m_screenShakingTimer;
	Timer m_screenShakeIntervalTimer;

	GameScene m_gameScene;
	/// <summary>
	/// Handed to the camera on every load; a zoom-out value also makes SceneLoaded look for the
	/// zoom-out object in the new scene.
	/// </summary>
	Transition.TransitionType m_lastTransitionType = Transition.TransitionType.TRANSITION_NOTHING;

	bool m_pointsOfInterestActive;
	/// <summary>
	/// Copied from the outgoing scene in TransitionToScene and searched for by name in the incoming
	/// one.
	/// </summary>
	string m_zoomOutObjectName = string.Empty;
	Vector3 m_lastZoomPosition = Vector3.zero;

	/// <summary>
	/// Invoked at the end of every SceneLoaded; this class never clears it.
	/// </summary>
	public static OnCallback m_sceneLoadedCallback;

	/// <summary>
	/// False while a settings or hint menu is open, which stops Escape from opening another; each
	/// menu's close callback sets it back.
	/// </summary>
	bool m_canBack = true;

	private float m_inventoryWidth;

	enum State
	{
		PLAYING,
		TRANSITIONING
	}

	State m_state;

	static Level instance;

	/// <summary>
	/// DontDestroyOnLoad keeps this object, and the references wired to it, alive through every
	/// SceneManager.LoadScene call.
	/// </summary>
	void Awake()
	{
		m_vignette = m_camera.GetComponent<VignetteAndChromaticAberration>();
		m_vignette.enabled = false;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// Assigned in Start rather than Awake, so Instance is null until this object's first
		// frame.
		instance = this;
		m_screenShakingTimer = new Timer(1.0f);
		m_screenShakeIntervalTimer = new Timer(1.0f);

		RectTransform uiCanvasRectTransform = m_uiCanvas.GetComponent<RectTransform>();
		float width = uiCanvasRectTransform.rect.width;
		// Canvas pixels are converted to world units: with a 1920x1080 canvas and orthographicSize
		// 5, cameraHeight is 10 and cameraWidth about 17.78, so a 120 px black bar becomes
		// 120/1920*17.78, about 1.11 units.
		float aspectRatio = width / uiCanvasRectTransform.rect.height;

		float cameraHeight = m_camera.GetComponent<Camera>().orthographicSize * 2.0f;
		float cameraWidth = cameraHeight * aspectRatio;

		float blackbarWidth = m_limitedCanvas.GetComponent<CanvasLimiter>().GetBlackbarWidth();
		m_camera.SetBlackbarsWidth((blackbarWidth / width) * cameraWidth);

		float inventoryWidth = m_inventory.GetComponent<RectTransform>().rect.width;
		// Half the inventory's share of the width: a 240 px inventory gives 240/1920*0.5*17.78,
		// about 1.11 units.
		m_camera.SetInventoryWidth(((inventoryWidth / width) * 0.5f) * cameraWidth);

		// Subscribing before the first LoadScene makes the initial scene go through SceneLoaded
		// like every later one.
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.LoadScene(m_currentScene);
	}

	public void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
	{
		Utils.Log("Level - OnSceneLoaded - " + _scene.name);
		SceneLoaded(_scene);
	}

	void SceneLoaded(Scene _scene)
	{
		Utils.Log("Level - SceneLoaded");
		Utils.Log("rootcount: " + _scene.rootCount);
		// Unity's overloaded == reports destroyed components as null, and the previous scene's
		// objects are gone after the load; ReferenceEquals tests only the managed reference, so
		// the old scene's saveOnExit flag is still read.
		if (!ReferenceEquals(m_gameScene, null))
		{
			if (m_gameScene.saveOnExit)
			{
				Model.Instance.Save();
			}
		}
		m_currentScene = _scene.name;
		Model.Instance.SetCurrentScene(m_currentScene);
		m_inventory.ForceCollapse();

		GameObject[] rootObjects = _scene.GetRootGameObjects();
		// The GameScene component must sit on the scene's first root object.
		m_gameScene = rootObjects[0].GetComponent<GameScene>();

		if (m_gameScene.musicPaths != null)
		{
			for (int i = 0; i < m_gameScene.musicPaths.Length; i++)
			{
				// Missing entries default to looping at full volume: with two music paths and one
				// loop flag, track 1 loops.
				bool loop = m_gameScene.musicLoops != null && i < m_gameScene.musicLoops.Length ? m_gameScene.musicLoops[i] : true;
				float startVolume = m_gameScene.musicStartVolumes != null && i < m_gameScene.musicStartVolumes.Length ? m_gameScene.musicStartVolumes[i] : 1.0f;
				// Index i selects the music source, so an empty path fades out whatever that
				// source was playing instead of starting a track.
				if (m_gameScene.musicPaths[i].Length > 0)
				{
					SoundManager.Instance.PlayMusic(m_gameScene.musicPaths[i], i, startVolume, loop);
				}
				else
				{
					SoundManager.Instance.FadeOutMusicSource(i, 1.0f);
				}
			}
		}

		// Non-scrolling scenes that show UI and ask for adjustment are moved to x = -0.5.
		if (!m_gameScene.cameraScrollX && m_gameScene.showUI && m_gameScene.adjustPosition)
		{
			Vector3 scenePos = m_gameScene.transform.position;
			scenePos.x = -0.5f;
			m_gameScene.transform.position = scenePos;
		}

		if (m_gameScene.showUI)
		{
			ShowUI();
		}
		else
		{
			HideUI();
		}

		// Each unmet requirement empties the scene name, and the checks run one after another, so
		// any failing item or event hides that side. Because GameScene's fields are overwritten,
		// ShowUI later sees the gated names.
		if (m_gameScene.requiredItemRightScene != null && m_gameScene.requiredItemRightScene.Length > 0)
		{
			m_gameScene.rightScene = Model.Instance.IsItemInInventory(m_gameScene.requiredItemRightScene) ? m_gameScene.rightScene : string.Empty;
		}
		if (m_gameScene.requiredItemLeftScene != null && m_gameScene.requiredItemLeftScene.Length > 0)
		{
			m_gameScene.leftScene = Model.Instance.IsItemInInventory(m_gameScene.requiredItemLeftScene) ? m_gameScene.leftScene : string.Empty;
		}
		if (m_gameScene.requiredItemsRightScene != null && m_gameScene.requiredItemsRightScene.Length > 0)
		{
			foreach (string item in m_gameScene.requiredItemsRightScene)
			{
				if (!Model.Instance.IsItemInInventory(item))
				{
					m_gameScene.rightScene = string.Empty;
				}
			}
		}
		if (m_gameScene.requiredEventRightScene != null && m_gameScene.requiredEventRightScene.Length > 0)
		{
			m_gameScene.rightScene = Model.Instance.IsEventComplete(m_gameScene.requiredEventRightScene) ? m_gameScene.rightScene : string.Empty;
		}
		if (m_gameScene.requiredEventLeftScene != null && m_gameScene.requiredEventLeftScene.Length > 0)
		{
			m_gameScene.leftScene = Model.Instance.IsEventComplete(m_gameScene.requiredEventLeftScene) ? m_gameScene.leftScene : string.Empty;
		}
		// The buttons follow the gated names here, after ShowUI or HideUI has run.
		m_leftButton.gameObject.SetActive(m_gameScene.leftScene.Length > 0);
		m_rightButton.gameObject.SetActive(m_gameScene.rightScene.Length > 0);

		Vector3 lastScenePosition = Vector3.zero;
		// After a zoom-out the camera starts at the named object's position in the new scene, or
		// at zero when it is not found.
		if (m_lastTransitionType == Transition.TransitionType.TRANSITION_ZOOM_OUT)
		{
			Utils.Log("Zooming out of object: " + m_zoomOutObjectName);
			Transform obj = GetChildTransform(m_gameScene.transform, m_zoomOutObjectName);
			if (obj != null)
			{
				lastScenePosition = obj.position;
			}
			m_zoomOutObjectName = string.Empty;
		}

		UpdateHintRevealObjects();

		m_camera.Initialise(m_gameScene.leftBounds.position, m_gameScene.rightBounds.position, m_gameScene.cameraScrollX, m_gameScene.cameraScrollY, m_lastTransitionType, lastScenePosition);

		// Only the default transition needs notice that its target scene has loaded.
		if (!m_transitionZoom)
		{
			m_defaultTransition.OnSceneLoaded();
		}

		if (m_gameScene.vignetteValue > 0.0f)
		{
			m_vignette.intensity = m_gameScene.vignetteValue;
			m_vignette.enabled = true;
		}
		else
		{
			m_vignette.enabled = false;
		}

		Resources.UnloadUnusedAssets();

		m_transitionZoom = false;

		if (m_sceneLoadedCallback != null)
		{
			m_sceneLoadedCallback();
		}

		// Re-enables TransitionToScene.
		m_state = State.PLAYING;
	}

	/// <summary>
	/// Depth-first search of descendants in child order; the first match wins, _object itself is
	/// never compared, and null means no match.
	/// </summary>
	Transform GetChildTransform(Transform _object, string _name)
	{
		// Loop through each child object of gameobject
		for (int i = 0; i < _object.childCount; i++)
		{
			Transform child = _object.GetChild(i);
			if (child.name == _name)
			{
				return child;
			}
			else
			{
				if (child.childCount > 0)
				{
					// If the child has children, go through them too
					Transform result = GetChildTransform(child, _name);
					if (result != null)
					{
						return result;
					}
				}
			}
		}
		return null;
	}

	public ScrollingCamera GetCamera()
	{
		return m_camera;
	}

	public void EnableScrollingCamera(bool _enable)
	{
		m_camera.gameObject.SetActive(_enable);
	}

	public void EnableCameraInput(bool _enable)
	{
		m_camera.EnableInput(_enable);
	}

	public void HideUI()
	{
		m_inventory.gameObject.SetActive(false);
		m_rightButton.gameObject.SetActive(false);
		m_leftButton.gameObject.SetActive(false);
	}

	public void ShowUI()
	{
		m_inventory.gameObject.SetActive(true);
		if (m_gameScene.rightScene.Length > 0)
		{
			m_rightButton.gameObject.SetActive(true);
		}
		if (m_gameScene.leftScene.Length > 0)
		{
			m_leftButton.gameObject.SetActive(true);
		}
	}

	public void BlockInput(bool _block)
	{
		m_blockInputLayer.SetActive(_block);
		m_camera.EnableInput(!_block);
	}

	public bool IsLoaded()
	{
		// Unity's == also counts a destroyed GameScene as not loaded.
		return m_gameScene != null;
	}

	void Update()
	{
		// Polls the model every frame but refreshes the hint objects only when the setting has
		// changed since the last refresh.
		if (m_pointsOfInterestActive != Model.Instance.IsPointsOfIntersetActive())
		{
			UpdateHintRevealObjects();
		}

		if (m_gameScene != null)
		{
			if (m_leftButton)
			{
				// In horizontally scrolling scenes a button works only while the camera is near
				// that edge; in other scenes it always works.
				m_leftButton.interactable = m_gameScene.cameraScrollX ? (m_camera != null && m_camera.IsNearLeft()) : true;
			}
			if (m_rightButton)
			{
				m_rightButton.interactable = m_gameScene.cameraScrollX ? (m_camera != null && m_camera.IsNearRight()) : true;
			}
		}
		// Escape opens settings only while the inventory, and with it the UI, is visible and no
		// menu is open.
		if (m_inventory.gameObject.activeSelf && m_canBack && Input.GetKeyDown(KeyCode.Escape))
		{
			OnSettingsButtonPressed();
		}

		// Once the overall timer finishes, StopScreenShake clears m_screenShaking, so the block
		// below is skipped that same frame.
		if (m_screenShaking && m_screenShakingTimer.Update(Time.deltaTime))
		{
			StopScreenShake();
		}
		if (m_screenShaking)
		{
			m_screenShakeIntervalTimer.Update(Time.deltaTime);
			if (m_gameScene != null)
			{
				// Each interval moves the scene linearly from the last target to the next one.
				m_gameScene.transform.position = Vector3.Lerp(m_screenShakeStartPosition, m_screenShakeTargetPosition, m_screenShakeIntervalTimer.Percent());
			}
			if(m_screenShakeIntervalTimer.IsComplete())
			{
				m_screenShakeIntervalTimer.Reset();
				// The old target becomes the new start, and the new target is a random offset of
				// up to ±distance on x and y around the origin: distance 0.2 at origin (0,0) gives
				// x and y in [-0.2, 0.2].
				m_screenShakeStartPosition = m_screenShakeTargetPosition;
				m_screenShakeTargetPosition = m_screenShakeOrigin;
				m_screenShakeTargetPosition.x += UnityEngine.Random.Range(-m_screenShakeDistance,m_screenShakeDistance);
				m_screenShakeTargetPosition.y += UnityEngine.Random.Range(-m_screenShakeDistance,m_screenShakeDistance);
			}
		}
	}

	public void PlayThoughtSpeech(string _dialogue)
	{
		if (!m_thoughtSpeech.IsPlayingDialogue(_dialogue))
		{
			m_thoughtSpeech.Speak(_dialogue);
		}
	}

	public bool IsPlayingThought(string _dialogue)
	{
		return m_thoughtSpeech.IsPlayingDialogue(_dialogue);
	}

	/// <summary>
	/// Skipped if that dialogue is already playing. When the dialogue data names an object, a
	/// speech bubble prefab is placed at that object's origin, tinted with speechColor, and the
	/// Actor is taken from the object's parent.
	/// </summary>
	public void PlayDialogSpeech(string _dialogueId, OnCallback _dialogueCallback = null)
	{
		Debug.Log("PlayDialogueSpeech");
		if (!m_conversationSpeech.IsPlayingDialogue(_dialogueId))
		{
			GameObject speechObject = null;
			Actor actor = null;
			DialogueData data = Model.Instance.GetDialogueData(_dialogueId);

			if (data.objectName.Length > 0)
			{
				Debug.Log("Speech object: " + data.objectName);
				Transform objTransform = GetChildTransform(m_gameScene.transform, data.objectName);
				speechObject = Instantiate(Resources.Load<GameObject>("prefabs/speech_ingame"));
				speechObject.transform.SetParent(objTransform);
				speechObject.transform.localPosition = Vector3.zero;
				speechObject.transform.GetChild(0).GetComponent<SpriteRenderer>().color = data.speechColor;
				actor = objTransform.parent.GetComponent<Actor>();
			}
			m_conversationSpeech.Speak(_dialogueId, actor, speechObject, _dialogueCallback);
		}
	}

	/// <summary>
	/// Calling this mid-shake takes the current, already offset scene position as the new origin.
	/// </summary>
	public void ScreenShake(float _duration, float _intervalDuration, float _distance)
	{
		m_screenShakingTimer.duration = _duration;
		m_screenShakingTimer.Reset();
		m_screenShakeIntervalTimer.duration = _intervalDuration;
		m_screenShakeDistance = _distance;
		if (m_gameScene != null)
		{
			m_screenShakeStartPosition = m_gameScene.transform.position;
			m_screenShakeOrigin = m_screenShakeStartPosition;
			m_screenShakeTargetPosition = m_screenShakeOrigin;
			m_screenShakeTargetPosition.x += UnityEngine.Random.Range(-m_screenShakeDistance,m_screenShakeDistance);
			m_screenShakeTargetPosition.y += UnityEngine.Random.Range(-m_screenShakeDistance,m_screenShakeDistance);
		}
		m_screenShakeIntervalTimer.Reset();
		m_screenShaking = true;
	}

	public void StopScreenShake()
	{
		// Restoring the origin only when a shake is running leaves a scene's position untouched by
		// stray calls.
		if (m_screenShaking && m_gameScene != null)
		{
			m_gameScene.transform.position = m_screenShakeOrigin;
		}
		m_screenShaking = false;
	}

	void OnTransitionComplete()
	{
	}

	/// <summary>
	/// Copies the whole RenderTexture into a new RGB24 texture without mipmaps, and leaves
	/// RenderTexture.active pointing at it.
	/// </summary>
	Texture2D toTexture2D(RenderTexture rTex)
	{
		Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
		// ReadPixels looks at the active RenderTexture.
		RenderTexture.active = rTex;
		tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
		tex.Apply();
		return tex;
	}

	/// <summary>
	/// Returns false, doing nothing, while a transition is pending. A cinematic flag, or a scene
	/// name containing "cinematic" such as "c2_cinematic_end", routes the load through the default
	/// transition; anything else loads directly.
	/// </summary>
	public bool TransitionToScene(string _scene, Transition.TransitionType _transitionType = Transition.TransitionType.TRANSITION_ZOOM, Vector2 _position = default(Vector2), bool _cinematic = false)
	{
		Utils.Log("Level - TransitionToScene - " + _scene + " - " + _transitionType.ToString() + " - " + _position.ToString() + " - " + _cinematic.ToString());
		if (m_state == State.PLAYING)
		{
			m_lastTransitionType = _transitionType;
			m_transitionZoom = !_cinematic && (!_scene.Contains("cinematic"));
			m_thoughtSpeech.Close();
			m_conversationSpeech.Close();
			// Read from the outgoing scene now, because SceneLoaded replaces m_gameScene before it
			// looks up the object.
			m_zoomOutObjectName = m_gameScene.zoomOutObject;

			if (m_transitionZoom)
			{
				SceneManager.LoadScene(_scene);
			}
			else
			{
				m_defaultTransition.Initialize(m_currentScene, _scene, OnTransitionComplete);
			}

			m_state = State.TRANSITIONING;
			return true;
		}
		return false;
	}

	public void OnLeftButtonPressed()
	{
		// Navigation is ignored while the input-blocking layer is active.
		if (!m_blockInputLayer.activeSelf)
		{
			TransitionToScene(m_gameScene.leftScene,
				              m_gameScene.leftTransitionType,
				              Vector2.zero);
		}
	}

	public void OnRightButtonPressed()
	{
		if (!m_blockInputLayer.activeSelf)
		{
			TransitionToScene(m_gameScene.rightScene,
				              m_gameScene.rightTransitionType,
					          Vector2.zero);
		}
	}

	public void OnSettingsButtonPressed()
	{
		Utils.Log("Level - OnSettingsButtonPressed");
		if (!Tutorial.IsActionAllowed("settings_button"))
		{
			return;
		}
		if (m_blockInputLayer.activeSelf)
		{
			return;
		}
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
		// Cleared until the menu's close callback runs, so Escape cannot stack a second menu.
		m_canBack = false;
		GameObject settingsMenu = Instantiate(Resources.Load<GameObject>("prefabs/settings_menu"));
		settingsMenu.transform.SetParent(m_limitedCanvas);
		settingsMenu.GetComponent<SettingsMenu>().Initialize(()=>{ m_canBack = true; });
	}

	public void OnHintButtonPressed()
	{
		Utils.Log("Level - OnHintButtonPressed");
		if (!Tutorial.IsActionAllowed("hint_button"))
		{
			return;
		}
		if (m_blockInputLayer.activeSelf)
		{
			return;
		}
		// Listeners receive the click before the hint menu opens.
		EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_CLICK, "hint_button"));
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
		m_canBack = false;
		GameObject hintMenu = Instantiate(Resources.Load<GameObject>("prefabs/hint_menu"));
		hintMenu.transform.SetParent(m_limitedCanvas);
		hintMenu.GetComponent<HintMenu>().Initialize(()=>{ m_canBack = true; });
	}

	void UpdateHintRevealObjects()
	{
		// Recording the value here is what stops Update from refreshing again on the next frame.
		m_pointsOfInterestActive = Model.Instance.IsPointsOfIntersetActive();
		if (m_gameScene != null && m_gameScene.hintObjects != null)
		{
			foreach (GameObject obj in m_gameScene.hintObjects)
			{
				obj.SetActive(m_pointsOfInterestActive);
			}
		}
	}

	public Transform GetCameraTransform()
	{
		return m_camera.transform;
	}

	public void CloseToMenu()
	{
        Model.Instance.Save();
		// Unsubscribing first keeps the main menu's load from running SceneLoaded; the Destroy is
		// needed because DontDestroyOnLoad would otherwise keep this object.
		SceneManager.sceneLoaded -= OnSceneLoaded;
		instance = null;
		Fade fadeOut = Instantiate(Resources.Load<GameObject>("prefabs/fade_black")).GetComponent<Fade>();
		fadeOut.Initialize(
			()=>
			{
				SceneManager.LoadScene("mainmenu");
				fadeOut.FadeOut();
				Destroy(gameObject);
			},
			null);
	}

	public static Level Instance
	{
		get { return instance; }
	}
}
