/*
 * Runs a sliding-block puzzle on an 8 by 6 grid of tiles cloned from one template sprite, where
 * each fuse slides along one axis and a fuse that reaches the exit row's last two columns can be
 * collected. The shared state is the occupied flag on each tile. OnFuseMoved sets the flags when a
 * fuse snaps to the grid, OnFuseDown clears a fuse's cells when it is grabbed, and
 * UpdateIncomplete reads them every frame to clamp the dragged fuse between blockers. Start must
 * build the tiles before it snaps each fuse once. After the winning fuse is clicked, Update waits
 * on a timer and then changes scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleC3A2FuseSlider : MonoBehaviour
{
	public SpriteRenderer tileTopLeft;
	public string eventIdentifier = string.Empty;
	public PuzzleC3A2Fuse[] fuseSliders;
	public string exitScene = string.Empty;

	/// <summary>
	/// A grid cell wrapping one cloned sprite; the edge helpers compute world-space borders from
	/// the sprite's current position plus or minus half its bounds size.
	/// </summary>
	public struct Tile {

		public SpriteRenderer tile;
		public bool occupied;		

		public Tile(SpriteRenderer _tile) {
			tile = _tile;
			occupied = false;
		}

		public float Left() { return tile.transform.position.x - tile.bounds.size.x * 0.5f; }
		public float Right() { return tile.transform.position.x + tile.bounds.size.x * 0.5f; }
		public float Up() { return tile.transform.position.y + tile.bounds.size.y * 0.5f; }
		public float Down() { return tile.transform.position.y - tile.bounds.size.y * 0.5f; }
	}

	private enum State 
	{
		STATE_INCOMPLETE,
		STATE_COMPLETE,
		STATE_EXIT
	}

	private Tile[,] m_tiles;
	private PuzzleC3A2Fuse m_movingFuse;
	private PuzzleC3A2Fuse m_completeFuse;
	private Vector3 m_lastPosition = Vector3.zero;
	private Vector3 m_originalPosition = Vector3.zero;
	/// <summary>
	/// Columns from m_puzzleWidthBounds (6) onward are walls except in m_exitRow, so only row 2
	/// reaches columns 6 and 7, the cells OnFuseMoved checks for completion.
	/// </summary>
	private int m_puzzleWidth = 8;
	private int m_puzzleHeight = 6;
	private int m_puzzleWidthBounds = 6;
	private int m_exitRow = 2;
	private Timer m_timer = new Timer(1f);
	private float m_tileWidth = 0f;
	private float m_tileHeight = 0f;
	private State m_state = State.STATE_INCOMPLETE;
	private bool m_movedSFXPlayed = false;

	private void Start()
	{
		m_tileWidth = tileTopLeft.bounds.size.x;
		m_tileHeight = tileTopLeft.bounds.size.y;

		CreateTiles();

		// Each fuse's click component gets its array index so OnFuseDown can find the fuse, and
		// the first OnFuseMoved snaps it and marks its starting cells occupied.
		for(int i=0;i<fuseSliders.Length;++i)
		{
			PuzzleC3A2Fuse fuse = fuseSliders[i];

			ColliderClick click = fuse.GetComponent<ColliderClick>();
			click.index = i;
			click.onDownIndexCallback += OnFuseDown;

			this.OnFuseMoved(fuse);
		}
	}

	/// <summary>
	/// Lays out tiles left to right, then top to bottom, starting from the template, which becomes
	/// [0,0]; j grows downward, so row 0 is the top, and the vertical clamps and OnFuseMoved's
	/// neighbour choice rely on that.
	/// </summary>
	private void CreateTiles()
	{
		m_tiles = new Tile[m_puzzleWidth, m_puzzleHeight];
		
		float startX = tileTopLeft.transform.position.x;
		float lastY = tileTopLeft.transform.position.y;
		float width = tileTopLeft.bounds.size.x;

		m_tiles[0,0] = new Tile(tileTopLeft);

		float iPos = startX;
		float jPos = lastY;
		float z = tileTopLeft.transform.position.z;

		for(int j=0;j<m_puzzleHeight;++j)
		{
			for(int i=0;i<m_puzzleWidth;++i)
			{
				if(i == 0 && j == 0)
				{
					iPos += width;
					continue;
				}
				else
				{
					SpriteRenderer newTile = GameObject.Instantiate(tileTopLeft);
					newTile.transform.position = new Vector3(iPos, jPos, z);

					newTile.transform.parent = tileTopLeft.transform.parent;

					m_tiles[i, j] = new Tile(newTile);

					// Cells right of the bounds column are pre-blocked walls; for example [6,0] is
					// occupied, but [6,2] stays free as the exit lane.
					if(i >= m_puzzleWidthBounds && j != m_exitRow)
					{
						m_tiles[i, j].occupied = true;
					}

					iPos += width;
				}
			}

			iPos = startX;
			jPos -= width;
		}
	}

	private void Update()
	{
		switch(m_state)
		{
		case State.STATE_INCOMPLETE:			
			this.UpdateIncomplete();
			break;

		case State.STATE_COMPLETE:
			if(m_timer.Update(Time.deltaTime))
			{
				Level.Instance.TransitionToScene(exitScene, Transition.TransitionType.TRANSITION_ZOOM_OUT, Vector2.zero, false);
				m_state = State.STATE_EXIT;
			}
			break;
		}
	}

	private void UpdateIncomplete()
	{
		// Release is handled before dragging, so the fuse snaps on the first frame the button is
		// up instead of moving once more.
		if(!Input.GetMouseButton(0) && m_movingFuse != null)
		{
			this.OnFuseMoved(m_movingFuse);
			m_movingFuse = null;
		}

		if(m_movingFuse != null)
		{
			// The drag delta is the world-space distance between this frame's and last frame's
			// mouse points; it is applied to the fuse after the cross axis is zeroed.
			Vector3 diff = Camera.main.ScreenToWorldPoint(Input.mousePosition) - 
				Camera.main.ScreenToWorldPoint(m_lastPosition);

			m_lastPosition = Input.mousePosition;

			if(m_movingFuse.horizontal)
			{
				diff.y = 0f;
			}
			
			if(m_movingFuse.vertical)
			{
				diff.x = 0f;
			}

			Vector3 newPosition = m_movingFuse.transform.position + diff;

			// xAxis and yAxis hold the anchor tile from the last snap; OnFuseDown freed the fuse's
			// own cells, so the scans start at the anchor and stop at the first real blocker.
			int i = m_movingFuse.xAxis;
			int j = m_movingFuse.yAxis;
			
			if(m_movingFuse.horizontal)
			{
				float min = m_tiles[0, j].Left();
				float max = m_tiles[m_puzzleWidth - 1, j].Right();

				// Half the fuse's span in world units; for example a 2-block fuse on 1-unit tiles
				// gives 1, so a centre at 3.5 spans 2.5 to 4.5.
				float halfBlockWidth = m_tileWidth * (m_movingFuse.blocks * 0.5f);

				float newXMin = newPosition.x - halfBlockWidth;
				float newXMax = newPosition.x + halfBlockWidth;

				// Walking left finds the nearest occupied cell, and the fuse may go no further
				// than that cell's right edge; the rightward scan sets the matching maximum from a
				// blocker's left edge.
				for(int k=i;k>=0;--k)
				{
					if(m_tiles[k,j].occupied)
					{
						min = m_tiles[k, j].Right();
						break;
					}
				}
				
				for(int k=i;k<m_puzzleWidth;++k)
				{
					if(m_tiles[k,j].occupied)
					{
						max = m_tiles[k, j].Left();
						break;
					}
				}

				// Clamping moves the centre so the fuse's edge sits on the limit; for example min
				// 2 and half-width 1 put the centre at 3.
				if(newXMin < min)
				{
					newPosition.x = min + halfBlockWidth;
				}
				
				if(newXMax > max)
				{
					newPosition.x = max - halfBlockWidth;
				}
			}
			else
			{
				float min = m_tiles[i, m_puzzleHeight - 1].Down();
				float max = m_tiles[i, 0].Up();

				float halfBlockHeight = m_tileHeight * (m_movingFuse.blocks * 0.5f);

				float newYMin = newPosition.y - halfBlockHeight;
				float newYMax = newPosition.y + halfBlockHeight;

				// Because j grows downward, scanning toward 0 finds the blocker above, whose lower
				// edge caps the top, and scanning up in j finds the one below, whose upper edge
				// becomes the floor.
				for(int k=j;k>=0;--k)
				{
					if(m_tiles[i,k].occupied)
					{
						max = m_tiles[i, k].Down();
						break;
					}
				}
				
				for(int k=j;k<m_puzzleHeight;++k)
				{
					if(m_tiles[i,k].occupied)
					{
						min = m_tiles[i, k].Up();
						break;
					}
				}
				
				if(newYMax > max)
				{
					newPosition.y = max - halfBlockHeight;
				}
				
				if(newYMin < min)
				{
					newPosition.y = min + halfBlockHeight;
				}
			}

			newPosition.z = m_movingFuse.transform.position.z;
			m_movingFuse.transform.position = newPosition;

			// The drag sound plays once per grab, after the fuse has moved at least 0.25 world
			// units from where it was picked up.
			if(m_movedSFXPlayed == false)
			{
				float dist = (m_originalPosition - newPosition).magnitude;

				if(dist >= 0.25f)
				{
					m_movedSFXPlayed = true;
					SoundManager.Instance.PlayOneShot("audio/sfx_drag_cloth", 1.0f);
				}
			}
		}
	}

	/// <summary>
	/// Freeing the grabbed fuse's cells lets the clamping scans ignore the fuse itself; the stored
	/// mouse and start positions seed the delta and the sound's distance check.
	/// </summary>
	private void OnFuseDown(int _index)
	{
		m_movingFuse = fuseSliders[_index];

		// Not occupied
		List<TileIndex> indices = m_movingFuse.GetOccupiedTileIndices();
		foreach(TileIndex index in indices)
		{
			m_tiles[index.x, index.y].occupied = false;
		}
		m_movingFuse.ResetOccupiedTiles();

		m_lastPosition = Input.mousePosition;
		m_originalPosition = m_movingFuse.transform.position;
		m_movedSFXPlayed = false;
	}

	/// <summary>
	/// Snaps a fuse to the grid: the tile centre nearest the fuse centre, compared in 2D, becomes
	/// its anchor, more cells are claimed by block count, and the fuse moves onto the resulting
	/// centre.
	/// </summary>
	private void OnFuseMoved(PuzzleC3A2Fuse _fuse)
	{
		Vector3 closest = Vector3.zero;
		
		float closestMag = 100000000f;
		int indexI = 0;
		int indexJ = 0;

		for(int i=0;i<m_puzzleWidth;++i)
		{
			for(int j=0;j<m_puzzleHeight;++j)
			{
				Vector2 diff = _fuse.transform.position - m_tiles[i, j].tile.transform.position;

				if(diff.sqrMagnitude < closestMag)
				{
					closestMag = diff.sqrMagnitude;
					closest = m_tiles[i,j].tile.transform.position;
					indexI = i;
					indexJ = j;
				}
			}
		}

		_fuse.AddOccupied(indexI, indexJ);
		m_tiles[indexI, indexJ].occupied = true;
		_fuse.xAxis = indexI;
		_fuse.yAxis = indexJ;

		// An even-length fuse centres on a tile edge: the anchor centre shifts half a tile toward
		// the side the fuse centre lies on, and that neighbour is claimed. For example, a fuse at
		// x 3.2 near a tile centred at 3.5 snaps to 3.0 and claims i-1. Vertically, "below" is
		// j+1.
		if(_fuse.blocks % 2 == 0)
		{
			float addition = 0f;

			if(_fuse.horizontal)
			{
				addition = tileTopLeft.bounds.size.x;

				bool bLeft = _fuse.transform.position.x < closest.x;

				closest.x = bLeft ? closest.x - addition * 0.5f : closest.x + addition * 0.5f;

				int k = bLeft ? indexI - 1 : indexI + 1;
				_fuse.AddOccupied(k, indexJ);
				m_tiles[k,indexJ].occupied = true;
			}
			else if(_fuse.vertical)
			{
				addition = tileTopLeft.bounds.size.y;

				bool bBottom = _fuse.transform.position.y < closest.y;

				closest.y = bBottom ? closest.y - addition * 0.5f : closest.y + addition * 0.5f;

				int k = bBottom ? indexJ + 1 : indexJ - 1;
				_fuse.AddOccupied(indexI, k);
				m_tiles[indexI,k].occupied = true;
			}
		}
		else
		{
			// An odd-length fuse stays centred on its anchor and claims one neighbour on each side
			// along its axis.
			if(_fuse.horizontal)
			{
				_fuse.AddOccupied(indexI - 1, indexJ);
				_fuse.AddOccupied(indexI + 1, indexJ);
				m_tiles[indexI - 1,indexJ].occupied = true;
				m_tiles[indexI + 1,indexJ].occupied = true;
			}
			else
			{
				_fuse.AddOccupied(indexI, indexJ - 1);
				_fuse.AddOccupied(indexI, indexJ + 1);
				m_tiles[indexI,indexJ - 1].occupied = true;
				m_tiles[indexI,indexJ + 1].occupied = true;
			}
		}

		closest.z = _fuse.transform.position.z;
		_fuse.transform.position = closest;

		// Completion needs a fuse whose fuse flag is set, with both [6,2] and [7,2] occupied;
		// every drag callback is then cleared so nothing else moves, and the winning fuse waits
		// for a click.
		if(_fuse.fuse && m_tiles[6, m_exitRow].occupied && m_tiles[7, m_exitRow].occupied)
		{
			foreach(PuzzleC3A2Fuse fuse in fuseSliders)
			{
				fuse.GetComponent<ColliderClick>().onDownIndexCallback = null;
			}

			m_completeFuse = _fuse;
			m_completeFuse.GetComponent<ColliderClick>().onClickCallback += this.OnComplete;
		}
	}

	/// <summary>
	/// Collecting the fuse grants its item, unhooks its click, hides its first child and records
	/// the event; Update then runs the exit timer.
	/// </summary>
	private void OnComplete()
	{
		Model.Instance.AddInventoryItem(m_completeFuse.itemIdentifier);
		SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1.0f);
	
		m_completeFuse.GetComponent<ColliderClick>().onClickCallback = null;
		m_completeFuse.transform.GetChild(0).gameObject.SetActive(false);

		Model.Instance.EventComplete(eventIdentifier);

		m_state = State.STATE_COMPLETE;
	}

}
