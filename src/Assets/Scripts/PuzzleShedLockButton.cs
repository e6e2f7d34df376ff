/*
 * Holds one grid cell's state for the shed lock and shows it, either by tinting the sprite or by
 * turning and showing the arrow child. The lock reads and changes the state only through these
 * methods.
 */
using UnityEngine;

public class PuzzleShedLockButton : MonoBehaviour
{
	public enum ButtonState
	{
		OFF,
		ON,
		SELECTED,
		BLOCKED,
		LEFT,
		RIGHT,
		UP,
		DOWN
	}
	private GameObject m_arrow;
	private SpriteRenderer m_renderer;
	private ButtonState m_state;
	private Color m_colorSelected;
	private Color m_colorOn;

	private void Awake()
	{
		m_renderer = GetComponent<SpriteRenderer>();
		m_colorSelected = new Color(148F / 255F, 231F / 255F, 243F / 255F, 1F);
		m_colorOn = new Color(121F / 255F, 192F / 255F, 225F / 255F, 1F);
		// The first child is taken as the arrow graphic and starts hidden.
		m_arrow = transform.GetChild(0).gameObject;
		m_arrow.SetActive(false);
	}

	private void Update()
	{
	}

	public ButtonState GetState()
	{
		return m_state;
	}

	public bool IsArrow()
	{
		return m_state == ButtonState.LEFT || m_state == ButtonState.RIGHT || m_state == ButtonState.UP || m_state == ButtonState.DOWN;
	}

	public bool CanTurnOn()
	{
		// True for OFF, SELECTED and the four arrow states.
		return m_state != ButtonState.ON && m_state != ButtonState.BLOCKED;
	}

	public void SetState(ButtonState _state)
	{
		m_state = _state;
		// The arrow is hidden for every state and shown again only by the arrow cases.
		m_arrow.SetActive(false);
		switch(m_state)
		{
			case ButtonState.OFF:
				m_renderer.color = Color.white;
			break;
			case ButtonState.ON:
				m_renderer.color = m_colorOn;
			break;
			case ButtonState.SELECTED:
				m_renderer.color = m_colorSelected;
			break;
			case ButtonState.BLOCKED:
				m_renderer.color = Color.grey;
			break;
			// Arrow states leave the tint unchanged; the lock only sets them on OFF cells, which
			// are white. Right is 0 degrees, up 90, left 180 and down 270.
			case ButtonState.LEFT:
				m_arrow.SetActive(true);
				m_arrow.transform.rotation = Quaternion.Euler(0, 0, 180F);
			break;
			case ButtonState.RIGHT:
				m_arrow.SetActive(true);
				m_arrow.transform.rotation = Quaternion.Euler(0, 0, 0);
			break;
			case ButtonState.UP:
				m_arrow.SetActive(true);
				m_arrow.transform.rotation = Quaternion.Euler(0, 0, 90F);
			break;
			case ButtonState.DOWN:
				m_arrow.SetActive(true);
				m_arrow.transform.rotation = Quaternion.Euler(0, 0, 270F);
			break;
		}
	}
}
