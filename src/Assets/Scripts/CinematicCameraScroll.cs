/*
 * Pans the level camera right at one unit per second, independent of frame rate, and disables the
 * player's camera input in Start.
 */
using UnityEngine;

public class CinematicCameraScroll : MonoBehaviour
{
    private Transform m_cameraTransform;
    private float m_cameraSpeed = 1f;

    void Start()
    {
        m_cameraTransform = Level.Instance.GetCameraTransform();
        Level.Instance.EnableCameraInput(false);
    }

	// Update is called once per frame
	void Update ()
    {
        Vector3 position = m_cameraTransform.position;
        position.x += m_cameraSpeed * Time.deltaTime;
        m_cameraTransform.position = position;
	}
}
