/*
 * Draws a shadow under solidObject that shrinks and fades as the object rises above its starting
 * height, and hides it whenever the object is inactive.
 */
using UnityEngine;

public class PuzzleC2A1CookingShadow : MonoBehaviour {
    public GameObject solidObject;
    public float maxDistance = 1;
    public float minScale = 0.5f;

    private float m_initialDistance;
    private SpriteRenderer m_renderer;

	// Use this for initialization
	void Start () {
	    m_initialDistance = solidObject.transform.position.y;
        m_renderer = GetComponent<SpriteRenderer>();

        m_renderer.enabled = solidObject.activeSelf;
    }
	
	// Update is called once per frame
	void Update () {
        if (solidObject.activeSelf != m_renderer.enabled) {
            m_renderer.enabled = solidObject.activeSelf;
        }

	    // diff is the rise above the starting y, capped at maxDistance. For example, with minScale
	    // 0.5, a diff of 0 gives scale 1 and a diff of 1 gives scale 0.5.
	    float diff = solidObject.transform.position.y - m_initialDistance;
	    if (diff > maxDistance) {
	        diff = maxDistance;
	    }

        transform.localScale = Vector3.one * (minScale + ((1 - minScale) * (1 - diff)));

	    Color c = m_renderer.color;
	    // The alpha reuses the scale, so the shadow becomes fainter at the same rate that it
	    // shrinks.
	    c.a = transform.localScale.x;
	    m_renderer.color = c;
	}
}
