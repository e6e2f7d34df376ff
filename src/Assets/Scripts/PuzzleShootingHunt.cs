/*
 * Runs the hunting shot: the first click on the gun spawns a cinematic as a child of this object.
 * It also plays the gunshot sound, kicks the gun and triggers the flash. The state then moves to
 * FIRING_SHOT, so later clicks are ignored. When the cinematic calls back, the scene changes to
 * the grandpa fall cinematic.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleShootingHunt : MonoBehaviour
{
    public ColliderClick gunClick;
    public PuzzleShootingGunBop gun;
    public Animator gunFlash;

    public GameObject m_huntshotCinematicPrefab;

    enum State
    {
        WAITING_FOR_SHOT,
        FIRING_SHOT
    }


    State m_state;

    void Start()
    {
        gunClick.onClickCallback = OnGunClick;
    }


    void OnGunClick()
    {
        // WAITING_FOR_SHOT is the enum's default, so the first click always fires;
        // gun.IsReadyToShoot is not checked here.
        if (m_state == State.WAITING_FOR_SHOT )
        {
            GameObject cinematicObj = Instantiate(m_huntshotCinematicPrefab);

            cinematicObj.transform.SetParent(transform);

            CinematicHuntShot cinematic =  cinematicObj.GetComponent<CinematicHuntShot>();

            // OnShotComplete runs when the cinematic calls the callback it is given here.
            cinematic.Initialize(OnShotComplete);

            SoundManager.Instance.PlayOneShot("audio/sfx_gunshot", 1f);

            gun.Shoot();

            gunFlash.SetTrigger("shoot");

            m_state = State.FIRING_SHOT;
        }
    }

    void OnShotComplete()
    {
        Level.Instance.TransitionToScene("cinematic_grandpafall", Transition.TransitionType.TRANSITION_ZOOM, UnityEngine.Vector2.zero, true);
    }
}
