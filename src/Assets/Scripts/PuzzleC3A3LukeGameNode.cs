/*
 * Lets the player draw one line from a grid node by pressing on it and dragging. A press reported
 * through ColliderClick records which directions are already drawn or have no line. While the
 * button stays held, Update turns the pointer's offset from the node into a direction, and
 * UpdateLine previews that line at half opacity. Releasing restores the line's colour and, if a
 * direction is selected, passes that line to the callback set by Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////

public delegate void OnLineSelected(GameObject _object);

//////////////////////////////////////////////////////////////////////////

public class PuzzleC3A3LukeGameNode : MonoBehaviour
{
	/// <summary>
	/// The enum values index lines and lineRenderers, so those arrays must be ordered UP, DOWN,
	/// LEFT, RIGHT.
	/// </summary>
	public enum LineDirection
	{
		UP,
		DOWN,
		LEFT,
		RIGHT,
		INVALID
	}

	public GameObject[] lines;
	public SpriteRenderer[] lineRenderers;

	private LineDirection m_currentDirection = LineDirection.INVALID;
	private OnLineSelected m_lineSelectedCallback;
	private List<LineDirection> m_invalidDirections;

	private Color m_clearColour;
	private float m_threshold = 1F;
	private bool m_down;

	//////////////////////////////////////////////////////////////////////

	private void Start()
	{
		m_invalidDirections = new List<LineDirection>();
		m_clearColour = new Color(1F, 1F, 1F, 0.5F);

		// Start rebuilds the renderers from lines, and a null line gives a null renderer.
		lineRenderers = new SpriteRenderer[lines.Length];
		for(int i = 0; i < lines.Length; i++)
		{
			lineRenderers[i] = lines[i] == null ? null : lines[i].GetComponent<SpriteRenderer>();
		}

		GetComponent<ColliderClick>().onDownCallback += OnDown;
	}

	//////////////////////////////////////////////////////////////////////

	public void Initialize(OnLineSelected _callback)
	{
		m_lineSelectedCallback = _callback;
	}

	//////////////////////////////////////////////////////////////////////

	private void Update()
	{
		if (m_down)
		{
			if (!Input.GetMouseButton(0))
			{
				m_down = false;

				if(m_currentDirection != LineDirection.INVALID)
				{
					lineRenderers[(int)m_currentDirection].color = Color.white;
				}

				if (m_currentDirection != LineDirection.INVALID && m_lineSelectedCallback != null)
				{
					// The line is left active, so it stays drawn; the callback then decides the
					// turn.
					m_lineSelectedCallback(lines[(int)m_currentDirection]);
				}
			}
		}

		if (m_down)
		{
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
			mousePosition.z = 0F;

			// A pointer within one world unit of the node clears the preview.
			if (mousePosition.magnitude < m_threshold)
			{
				UpdateLine(LineDirection.INVALID);
			}
			else
			{
				mousePosition.Normalize();

				// Rounding each normalized component gives -1, 0 or 1. An offset of (0.3, -2)
				// normalizes to about (0.15, -0.99) and rounds to (0, -1), which is DOWN. Near a
				// diagonal both components round to ±1: (0.71, 0.71) calls RIGHT, then UP, so the
				// vertical direction wins.
				mousePosition.x = Mathf.RoundToInt(mousePosition.x);
				mousePosition.y = Mathf.RoundToInt(mousePosition.y);

				if (mousePosition.x == -1F)
				{
					UpdateLine(LineDirection.LEFT);
				}

				if (mousePosition.x == 1F)
				{
					UpdateLine(LineDirection.RIGHT);
				}

				if (mousePosition.y == 1F)
				{
					UpdateLine(LineDirection.UP);
				}

				if (mousePosition.y == -1F)
				{
					UpdateLine(LineDirection.DOWN);
				}
			}
		}
	}

	/////////////////////////////////////////////////////////////////////

	private void UpdateLine(LineDirection _direction)
	{
		if(m_currentDirection == _direction)
		{
			return;
		}

		if(m_currentDirection != LineDirection.INVALID)
		{
			lineRenderers[(int)m_currentDirection].color = Color.white;
		}

		// A direction that is already taken becomes INVALID, so nothing is previewed.
		m_currentDirection = IsInvalid(_direction) ? LineDirection.INVALID : _direction;
		if (lines[0] != null)
		{
			// Lines that are already drawn are skipped, so switching the preview never hides them.
			if (!IsInvalid(LineDirection.UP))
			{
				lines[0].SetActive(m_currentDirection == LineDirection.UP);
			}
		}

		if (lines[1] != null)
		{
			if (!IsInvalid(LineDirection.DOWN))
			{
				lines[1].SetActive(m_currentDirection == LineDirection.DOWN);
			}
		}
		
		if (lines[2] != null)
		{
			if (!IsInvalid(LineDirection.LEFT))
			{
				lines[2].SetActive(m_currentDirection == LineDirection.LEFT);
			}
		}
		
		if (lines[3] != null)
		{
			if (!IsInvalid(LineDirection.RIGHT))
			{
				lines[3].SetActive(m_currentDirection == LineDirection.RIGHT);
			}
		}

		if(m_currentDirection != LineDirection.INVALID)
		{
			lineRenderers[(int)m_currentDirection].color = m_clearColour;
		}
	}

	/////////////////////////////////////////////////////////////////////

	private bool IsInvalid(LineDirection _direction)
	{
		foreach(LineDirection direction in m_invalidDirections)
		{
			if(direction == _direction)
			{
				return true;
			}
		}
		
		return false;
	}

	//////////////////////////////////////////////////////////////////////

	public void OnDown()
	{
		m_invalidDirections.Clear();

		// A null line marks a grid edge, and an active line is already drawn.
		if(lines[0] == null || lines[0].activeSelf)
		{
			m_invalidDirections.Add(LineDirection.UP);
		}

		if(lines[1] == null || lines[1].activeSelf)
		{
			m_invalidDirections.Add(LineDirection.DOWN);
		}

		if(lines[2] == null || lines[2].activeSelf)
		{
			m_invalidDirections.Add(LineDirection.LEFT);
		}

		if(lines[3] == null || lines[3].activeSelf)
		{
			m_invalidDirections.Add(LineDirection.RIGHT);
		}

		// When all four directions are unavailable, the press is ignored.
		if(m_invalidDirections.Count < 4)
		{
			m_down = true;
		}
	}
}
