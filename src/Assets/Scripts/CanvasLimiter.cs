using UnityEngine;

// Keeps the UI inside the widest aspect the game is laid out for; the rest are black bars
public class CanvasLimiter : MonoBehaviour
{
	public float m_maxAspectRatio = 16.0f / 9.0f;

	void Awake()
	{
		float blackbarWidth = GetBlackbarWidth();
		RectTransform rect = GetComponent<RectTransform>();
		rect.offsetMin = new Vector2(blackbarWidth, rect.offsetMin.y);
		rect.offsetMax = new Vector2(-blackbarWidth, rect.offsetMax.y);
	}

	// Width of one black bar, in canvas units
	public float GetBlackbarWidth()
	{
		Rect canvas = transform.parent.GetComponent<RectTransform>().rect;
		float maxWidth = canvas.height * m_maxAspectRatio;
		return canvas.width > maxWidth ? (canvas.width - maxWidth) * 0.5f : 0.0f;
	}
}
