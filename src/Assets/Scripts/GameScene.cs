/*
 * Holds inspector-set configuration for one scene: camera bounds and scroll axes, the neighbouring
 * scenes left and right with their zoom flags, transition types and required item or event, speech
 * and hint objects, music settings, and UI and save flags.
 */
using UnityEngine;

public class GameScene : MonoBehaviour
{
	public Transform leftBounds;
	public Transform rightBounds;
	public ScrollingCamera scrollingCamera;

	public string leftScene = string.Empty;
	public string rightScene = string.Empty;

	public bool leftSceneZoom = false;

	public bool rightSceneZoom = false;

	public string zoomOutObject = string.Empty;

	public string requiredItemRightScene = string.Empty;
	/// <summary>
	/// This array exists alongside the single requiredItemRightScene string.
	/// </summary>
	public string[] requiredItemsRightScene;
	
	public string requiredItemLeftScene = string.Empty;

	public string requiredEventRightScene = string.Empty;
	
	public string requiredEventLeftScene = string.Empty;

	public Transition.TransitionType leftTransitionType = Transition.TransitionType.TRANSITION_LEFT;
	/// <summary>
	/// This field has no initializer, so it takes the enum's zero value, whereas the left side
	/// defaults to TRANSITION_LEFT.
	/// </summary>
	public Transition.TransitionType rightTransitionType;

	public Transform[] speechObjects;
	public GameObject[] hintObjects;

	public string[] musicPaths;

	public float[] musicStartVolumes;
	
	public bool[] musicLoops;
	
	public float vignetteValue;

	public bool adjustPosition = true;

	public bool cameraScrollY = false;
	public bool cameraScrollX = true;

	public bool showUI = true;

	public bool saveOnExit = false;
}
