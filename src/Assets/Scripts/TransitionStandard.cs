using UnityEngine;
using UnityEngine.SceneManagement;

// On the prefab fade_black_transition: fades to black, loads a scene, fades back and removes itself
[RequireComponent(typeof(Transition))]
public class TransitionStandard : MonoBehaviour
{
	public void Initialize(string _scene)
	{
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
		GetComponent<Transition>().Initialize(SceneManager.GetActiveScene().name, _scene, OnTransitionComplete);
	}

	void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		GetComponent<Transition>().OnSceneLoaded();
	}

	void OnTransitionComplete()
	{
		Destroy(gameObject);
	}
}
