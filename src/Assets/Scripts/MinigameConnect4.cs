/*
 * Runs the overlay animation in a minigame scene. Awake hooks whichever of the three game
 * components is assigned so that finishing the game plays the "show" animation, which the back
 * button also triggers. Replay reloads the scene named by minigameScene and Exit returns to the
 * main menu, both behind a black fade.
 */
using UnityEngine;

public class MinigameConnect4 : MonoBehaviour
{
    /// <summary>
    /// Scene name under scenes/Minigames/ that OnReplayPressed reloads.
    /// </summary>
    public string minigameScene;

    public PuzzleC2A1Connect4 connect4;
    public PuzzleC3A3LukeGame sticks;
    public MinigameMusic musicGame;

    private Animator m_animator;

    /// <summary>
    /// Unassigned game fields are skipped, so one component works with whichever game is assigned.
    /// </summary>
    void Awake()
    {
        m_animator = GetComponent<Animator>();

        if (connect4 != null)
        {
            connect4.onMinigameComplete = OnMinigameComplete;
        }

        if (sticks != null)
        {
            sticks.onMinigameComplete = OnMinigameComplete;
        }

        if (musicGame != null)
        {
            musicGame.onMinigameComplete = OnMinigameComplete;
        }
    }

    public void OnBackPressed()
    {
        Debug.Log("Mainmenu::OnBackPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        m_animator.SetTrigger("show");

        // Only the music game is stopped when back is pressed.
        if(musicGame != null)
        {
            musicGame.StopGame();
        }
    }

    public void OnReplayPressed()
    {
        Debug.Log("Mainmenu::OnPlayPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        GameObject fadeGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
        Fade fade = fadeGO.GetComponent<Fade>();
        fade.Initialize(() =>
        {
            // The scene reloads only after the fade has covered the screen, and then the overlay
            // fades out.
            UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/" + minigameScene);
            fade.FadeOutSolid();
        });
    }

    public void OnExitPressed()
    {
        Debug.Log("Mainmenu::OnExitPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        GameObject fadeGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
        Fade fade = fadeGO.GetComponent<Fade>();
        fade.Initialize(() =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/mainmenu");
            fade.FadeOutSolid();
        });
    }

    void OnMinigameComplete()
    {
        Debug.Log("Mainmenu::OnMinigameComplete");

        m_animator.SetTrigger("show");
    }

    public void OnHideAnimationComplete()
    {
        Debug.Log("Mainmenu::OnHideAnimationComplete");
    }

    public void OnShowAnimationComplete()
    {
        Debug.Log("Mainmenu::OnShowAnimationComplete");
    }
}
