/*
 * Checks axe cuts across a log. Each drag made with the axe selected draws a line, and on release
 * every group of cut-location markers is split by which side of that line each marker lies on.
 * After four lines, the cut succeeds if no group holds more than one marker; success completes the
 * event, uses the axe and fires the registered callback. Otherwise the lines and groups reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleC3A3Log : MonoBehaviour 
{
	public GameObject[] cutLocations;
	public GameObject linePrefab;
	public GameObject mask = null;

	private List<List<GameObject>> m_splitLocations;
	private OnCallback m_completeCallback = null;
	private GameObject m_currentLine;
	private Vector3 m_point0 = Vector3.zero;
	private Vector3 m_point1 = Vector3.zero;
	private List<GameObject> m_lines;
	private int m_lineCount = 0;
	private bool m_down;

	private void Start()
	{
		List<GameObject> list = new List<GameObject>();

		foreach(GameObject location in cutLocations)
		{
			list.Add(location);
		}

		m_splitLocations = new List<List<GameObject>>();
		m_splitLocations.Add(list);

		m_lines = new List<GameObject>();

		ColliderClick click = this.GetComponent<ColliderClick>();
		click.onDownCallback += this.OnDown;
	}

	public void RegisterCompleteCallback(OnCallback _callback)
	{
		m_completeCallback = _callback;
	}

	private void OnDown()
	{
		if(Model.Instance.GetInventoryItemSelected() == "item_c3a3_axe")
		{
			m_down = true;

			// Pressing stores the start point at the mask's depth and spawns a line there under
			// the mask.
			m_point0 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			m_point0.z = mask.transform.position.z;
			
			m_currentLine = Instantiate(linePrefab);
			m_currentLine.transform.position = m_point0;
			m_currentLine.transform.parent = mask.transform;
		}
	}

	/// <summary>
	/// Uses the sign of the 2D cross product of a→b and a→c: true when c lies counter-clockwise of
	/// the direction a→b, so points on the line count as right.
	/// </summary>
	public bool isLeft(Vector3 a, Vector3 b, Vector3 c)
	{
		return ((b.x - a.x)*(c.y - a.y) - (b.y - a.y)*(c.x - a.x)) > 0;
	}

	private bool IsComplete()
	{	
		foreach(List<GameObject> list in m_splitLocations)
		{
			if(list.Count > 1)
			{
				return false;
			}
		}

		return true;
	}

	private void Update()
	{
		// The split runs before m_point1 is refreshed, so it uses the end point from the last
		// frame the button was held.
		if(m_down == true && Input.GetMouseButton(0) == false)
		{
			m_down = false;

			m_lines.Add(m_currentLine);
		
			// New groups are appended after the current ones, and the first count entries are
			// removed afterwards; for example one group of five split 2 and 3 leaves two groups,
			// [2] and [3], and empty halves are never added.
			int count = m_splitLocations.Count;
			
			// Check if a point is left of the line
			for(int i=0;i<count;++i)
			{
				List<GameObject> list = m_splitLocations[i];

				List<GameObject> newListLeft = new List<GameObject>();
				List<GameObject> newListRight = new List<GameObject>();

				for(int j=0;j<list.Count;++j)
				{
					if(isLeft(m_point0, m_point1, list[j].transform.position) == true)
					{
						newListLeft.Add(list[j]);
					}
					else
					{
						newListRight.Add(list[j]);
					}
				}

				if(newListLeft.Count > 0)
				{
					m_splitLocations.Add(newListLeft);
				}
				
				if(newListRight.Count > 0) 
				{
					m_splitLocations.Add(newListRight);
				}
			}

			m_splitLocations.RemoveRange(0, count);

			m_lineCount++;

			if(m_lineCount == 4)
			{
				if(this.IsComplete() == true)
				{
					Model.Instance.EventComplete(Events.EVENT_ID_C3A3_TWIGS_MADE);
					Model.Instance.UseSelectedInventoryItem();
					
					if(m_completeCallback != null)
					{
						m_completeCallback();
					}
				}
				else
				{
					// reset
					m_lineCount = 0;
					m_splitLocations = new List<List<GameObject>>();
					m_splitLocations.Add(new List<GameObject>(cutLocations));

					foreach(GameObject line in m_lines)
					{
						Destroy(line);
					}
					m_lines.Clear();
				}
			}
		}

		// While held, the end point follows the mouse, and the line rotates to face it from the
		// start point.
		if(m_down == true)
		{
			m_point1 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			m_point1.z = mask.transform.position.z;

			Vector3 diff = m_point1 - m_point0;
			m_currentLine.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);
		}
	}
}
