/*
 * Plays a scripted cutscene loaded as a JSON array of nodes; each node may close dialogue boxes,
 * wait, show dialogue, fire an animator trigger or play a sound. NextNode runs one node and chains
 * straight into the next only when the node has play_next set and nothing makes it wait. Otherwise
 * progress resumes from the delay timer in Update, from a dialogue box finishing
 * (OnDialogueBoxComplete), or from OnAnimationComplete. Holding the mouse for the skip time,
 * running out of nodes, or a click in the COMPLETE state all go through SetState(EXITING), which
 * decides where the game goes next.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// One parsed cutscene node. A closeBox of -1 closes no box, and delay, dialogueId,
/// animationTrigger and sfx are acted on only when positive or non-empty.
/// </summary>
public struct CinematicData
{
    public int dialogueBoxIndex;
    public float delay;
    public string dialogueId;
    public string animationTrigger;
    public string sfx;
    public int closeBox;
    public bool playNext;
    public bool closeAll;
    public bool fadeMusicOut;

    public CinematicData(int _dialogueBoxIndex, float _delay, string _dialogueId, string _animationTrigger, string _sfx, int _closeBox, bool _playNext, bool _closeAll, bool _fadeMusic = false)
    {
        dialogueBoxIndex = _dialogueBoxIndex;
        delay = _delay;
        dialogueId = _dialogueId;
        animationTrigger = _animationTrigger;
        sfx = _sfx;
        closeBox = _closeBox;
        playNext = _playNext;
        closeAll = _closeAll;
        fadeMusicOut = _fadeMusic;
    }
}

public class Cinematic : MonoBehaviour
{
    /// <summary>
    /// PLAYING ticks the delay timer and forwards clicks, WAITING_ON_ANIMATION does neither until
    /// OnAnimationComplete, COMPLETE waits for a click to exit, and EXITING stops further skipping.
    /// </summary>
    private enum State
    {
        PLAYING,
        WAITING_ON_ANIMATION,
        COMPLETE,
        EXITING
    }

    /// <summary>
    /// Scene name used by the final exit branch when none of m_isGameComplete, m_exitToMenu or
    /// m_intro is set.
    /// </summary>
    public string m_nextScane = string.Empty;
    public Transition.TransitionType m_nextSceneTransition = Transition.TransitionType.TRANSITION_NOTHING;

    public List<CinematicDialogueBox> m_dialogueBoxes;

    public bool m_intro = true;
    public bool m_exitToMenu = false;

    public string m_cinematicPath = string.Empty;
    public bool m_isActComplete = false;
    public bool m_isGameComplete = false;
    public int m_act = -1;
    public int m_chapter = -1;


    public string musicPath = string.Empty;
    public bool musicLoop = true;

    public CinematicC1A1Car[] cinematicSFX;

    public Animator m_holdToSkip;
    public Image m_holdProgressBar;
    private bool m_attemptToSkip;
    private float m_screenWidth;
    /// <summary>
    /// Seconds of play before the skip hint is shown.
    /// </summary>
    private Timer m_showSkipTimer = new Timer(3f);
    /// <summary>
    /// Seconds the mouse must stay held to skip.
    /// </summary>
    private Timer m_holdToSkipTimer = new Timer(2f);

    /// <summary>
    /// Counts down a node's delay; each delayed node replaces its duration.
    /// </summary>
    private Timer m_cinematicTimer = new Timer(0f);
    private List<CinematicData> m_cinematicData;
    private int m_cinematicDataIndex = 0;

    private CinematicDialogueBox m_currentDialogueBox;
    /// <summary>
    /// Dialogue from a delayed node, held back until m_cinematicTimer finishes.
    /// </summary>
    private DialogueData m_waitingDialogueData;
    private bool m_hasWaitingDialogueData = false;

    private Animator m_animator;

    private State m_state;

    void Awake()
    {
        //NOT NICE
        if(m_holdProgressBar != null)
        {
            // Reads the reference width from the canvas two levels above the progress bar so the
            // bar can be stretched across that width; the bar starts invisible.
            CanvasScaler scaler = m_holdProgressBar.transform.parent.parent.GetComponent<CanvasScaler>();
            m_screenWidth = scaler.referenceResolution.x;
            m_holdProgressBar.color = Color.clear;
        }


        if (musicPath.Length > 0)
        {
            SoundManager.Instance.PlayMusic(musicPath, 0, 1f, musicLoop);
        }
        else
        {
            // A cutscene without its own music fades out music source 0.
            SoundManager.Instance.FadeOutMusicSource(0, 1f);
        }

        m_animator = GetComponent<Animator>();

        foreach (CinematicDialogueBox db in m_dialogueBoxes)
        {
            // Every box reports finished dialogue back here so the script can advance.
            db.Initiailize(OnDialogueBoxComplete);
        }

        if (m_cinematicPath.Length > 0)
        {
            LoadCinematic();
            SetState(State.PLAYING);

            NextNode();
        }
        else
        {
            // With no script, the cutscene is marked complete at once and waits for a click to
            // exit.
            SetState(State.COMPLETE);
        }
    }

    private void LoadCinematic()
    {
        m_cinematicData = new List<CinematicData>();

        TextAsset cinematic_asset = Resources.Load<TextAsset>(m_cinematicPath);
        // The asset must exist under a Resources folder at m_cinematicPath; otherwise
        // Resources.Load gives null and reading its text throws.
        JSONNode root = JSON.Parse(cinematic_asset.text);

        JSONArray cinematicQuery = root["cinematic"].AsArray;

        for (int i = 0; i < cinematicQuery.Count; ++i)
        {
            JSONNode cinematicNode = cinematicQuery[i];

            CinematicData data = new CinematicData
            (
                 cinematicNode["dialogue_box_index"].AsInt,
                 cinematicNode["delay"].AsFloat,
                 cinematicNode["dialogue_id"],
                 cinematicNode["animation"],
                 cinematicNode["sfx"],
                 cinematicNode["close_box"].AsInt,
                 cinematicNode["play_next"].AsBool,
                 cinematicNode["close_all"].AsBool,
                 cinematicNode["fade_music"].AsBool
            );

            m_cinematicData.Add(data);
        }
    }

    private void NextNode()
    {
        // Running past the last node ends the cutscene.
        if(m_cinematicDataIndex >= m_cinematicData.Count)
        {
            SetState(State.EXITING);
            return;
        }

        bool nextNode = true;

        CinematicData cd = m_cinematicData[m_cinematicDataIndex];
        // The index advances before the node is acted on, so any later NextNode continues with the
        // following node.
        m_cinematicDataIndex++;

        // Boxes are closed first, so a node can clear boxes and then open one in the same step.
        if(cd.closeAll)
        {
            foreach(CinematicDialogueBox db in m_dialogueBoxes)
            {
                db.Close();
            }
        }

        if(cd.closeBox != -1)
        {
            m_dialogueBoxes[cd.closeBox].Close();
        }

        if (cd.delay > 0f)
        {
            // A delay stops chaining; when the timer ends, Update either shows the held dialogue
            // or calls NextNode.
            m_cinematicTimer.duration = cd.delay;
            m_cinematicTimer.Reset();
            nextNode = false;
        }

        if (cd.dialogueId != null && cd.dialogueId.Length > 0)
        {
            DialogueData data = Model.Instance.GetDialogueData(cd.dialogueId);
            m_currentDialogueBox = m_dialogueBoxes[cd.dialogueBoxIndex];

            // With a delay, the dialogue is held back and Update shows it once the timer finishes.
            if (cd.delay > 0f)
            {
                m_waitingDialogueData = data;
                m_hasWaitingDialogueData = true;
            }
            else
            {
                m_currentDialogueBox.Show(data.speech, data.name, Color.yellow);
            }

            // Without play_next, the script waits for the box to report completion through
            // OnDialogueBoxComplete.
            if(!cd.playNext)
            {
                nextNode = false;
            }
        }

        if(cd.animationTrigger != null && cd.animationTrigger.Length > 0 && m_animator != null)
        {
            m_animator.SetTrigger(cd.animationTrigger);
            // The state is set directly rather than through SetState, and Update neither ticks the
            // delay timer nor forwards clicks until OnAnimationComplete.
            m_state = State.WAITING_ON_ANIMATION;
            nextNode = false;
        }

        if(cd.sfx != null && cd.sfx.Length > 0)
        {
            SoundManager.Instance.PlayOneShot(cd.sfx, 1f);
        }

        // The chain is recursive, so a run of play_next nodes with nothing to wait on all execute
        // within this one call.
        if(nextNode && cd.playNext)
        {
            NextNode();
        }
    }

    private void OnDialogueBoxComplete()
    {
        NextNode();
    }

    public void PlaySFX(string _sfx)
    {
        SoundManager.Instance.PlayOneShot(_sfx, 1f);
    }

    public void PlayMusic(string _music) //index|loop|music_path
    {
        // Expects three '|'-separated parts; e.g. "1|0|path" plays path on music source 1 without
        // looping. Fewer parts, or a non-numeric index or loop value, throw.
        string[] data = _music.Split('|');
        string key = data[2];
        int musicIndex = int.Parse(data[0]);
        bool loop = int.Parse(data[1]) == 1;
        SoundManager.Instance.PlayMusic(key, musicIndex, 1f, loop);
    }

    //stop the song stupid
    public void StopMusicImmediately(int _musicIndex)
    {
        SoundManager.Instance.StopMusicSourceImmediately(_musicIndex);
    }

    public void StopMusic(int _musicIndex)
    {
        SoundManager.Instance.FadeOutMusicSource(_musicIndex, 1f);
    }

    void Update()
    {
        if(m_holdProgressBar != null)
        {
            if(m_attemptToSkip && m_state != State.EXITING)
            {
                // Once the hold timer finishes, the cutscene exits, fading the music only if the
                // last node asks for it.
                if(m_holdToSkipTimer.Update(Time.deltaTime))
                {
                    m_attemptToSkip = false;
                    if(m_cinematicData != null && m_cinematicData.Count > 0 && m_cinematicData[m_cinematicData.Count - 1].fadeMusicOut)
                    {
                        SoundManager.Instance.FadeOutMusicSource(0, 1f);
                    }
                    SetState(State.EXITING);
                }

                // The bar's right edge moves from -m_screenWidth to 0 as the hold progresses, so
                // the bar grows across the screen while fading in; e.g. halfway with width 960
                // gives offset -480 and alpha 0.5.
                m_holdProgressBar.rectTransform.offsetMax = new Vector2(-m_screenWidth + m_screenWidth * m_holdToSkipTimer.Percent(), 5f);
                m_holdProgressBar.color = new Color(1f, 1f, 1f, m_holdToSkipTimer.Percent());
            }
            if(Input.GetMouseButtonDown(0))
            {
                m_attemptToSkip = true;
                // Each new press restarts the hold from zero.
                m_holdToSkipTimer.Reset();

                m_holdProgressBar.rectTransform.offsetMax = Vector2.zero;
                m_holdProgressBar.color = Color.clear;
            }
            if(Input.GetMouseButtonUp(0))
            {
                m_attemptToSkip = false;
                m_holdProgressBar.color = Color.clear;
            }
        }

        switch (m_state)
        {
            case State.PLAYING:
            {
                // The skip hint is triggered only once, when this timer first completes.
                if (!m_showSkipTimer.IsComplete())
                {
                    if(m_showSkipTimer.Update(Time.deltaTime))
                    {
                        if(m_holdToSkip != null)
                        {
                            m_holdToSkip.SetTrigger("show");
                        }
                    }
                }

                if (!m_cinematicTimer.IsComplete())
                {
                    if (m_cinematicTimer.Update(Time.deltaTime))
                    {
                        if(m_hasWaitingDialogueData)
                        {
                            // The other boxes are dimmed so only the speaking box stands out.
                            foreach(CinematicDialogueBox db in m_dialogueBoxes)
                            {
                                if(db != m_currentDialogueBox)
                                {
                                    db.ForceBackground();
                                }
                            }

                            m_hasWaitingDialogueData = false;
                            m_currentDialogueBox.Show(m_waitingDialogueData.speech, m_waitingDialogueData.name, Color.yellow);
                        }
                        else
                        {
                            NextNode();
                        }
                    }
                }
                else if(!m_hasWaitingDialogueData)
                {
                    // Clicks advance dialogue only when no node delay is running and no dialogue
                    // is being held back.
                    if (Input.GetMouseButtonUp(0) && m_currentDialogueBox != null)
                    {
                        m_currentDialogueBox.HandleClick();
                    }
                }
                break;
            }

            case State.COMPLETE:
            {
                if(Input.GetMouseButtonUp(0))
                {
                    SetState(State.EXITING);
                }

                break;
            }

            default:
            {
                break;
            }
        }
    }

    public void OnAnimationComplete()
    {
        Utils.Log("OnAnimationComplete");
        // Returns to PLAYING without going through SetState and continues with the next node.
        m_state = State.PLAYING;
        NextNode();
    }

    public void CinematicComplete()
    {
        SetState(State.COMPLETE);
    }

    private void SetState(State _state)
    {
        m_state = _state;

        switch (m_state)
        {
            case State.EXITING:
            {
                // Car radio sounds fade out over one second whenever the cutscene exits.
                if(cinematicSFX != null)
                {
                    foreach(CinematicC1A1Car car in cinematicSFX)
                    {
                        car.FadeOut(1f);
                    }
                }

                // The level-end event is sent only if the model has not already recorded this
                // level as ended.
                if (m_isActComplete && Model.Instance.HasEndedLevel(Model.Instance.GetCurrentLevel()) == false)
                {
                    Utils.TrackEvent("LevelEnd_" + Model.Instance.GetCurrentLevel().ToString());
                }


                // Destinations are checked in this order: credits, level select, the intro's act,
                // then m_nextScane.
                if(m_isGameComplete)
                {
                    Model.Instance.ChapterComplete();
                    Mainmenu.TO_CREDITS = true;
                    Level.Instance.CloseToMenu();
                }
                else if (m_exitToMenu)
                {
                    Model.Instance.ChapterComplete();
                    Mainmenu.TO_LEVEL_SELECT = true;
                    Level.Instance.CloseToMenu();
                }
                else if (m_intro)
                {
                    Model.Instance.LoadAct(m_chapter, m_act, true);
                }
                else
                {
                    if (!Level.Instance.TransitionToScene(m_nextScane, m_nextSceneTransition, Vector2.zero))
                    {
                        // If the transition is refused, the state drops back to COMPLETE so the
                        // next click tries again.
                        m_state = State.COMPLETE;
                    }
                }

                break;
            }

            default:
            {
                break;
            }
        }
    }
}
