using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An 8x8 path puzzle. The player drags from a node to the other node of the same colour, and the
/// puzzle is complete when all seven colour pairs are joined.
/// </summary>
public class PuzzleC3A2Fusebox : MonoBehaviour
{
    public ColliderClick door;
    public ColliderClick[] fuses;
    public GameObject[] fuseImages;
    public PuzzleC3A2FuseboxTile tileTopLeft;
    public PuzzleC3A2FuseLock fuseLock;

    private PuzzleC3A2FuseboxTile[,] m_tiles;

    private enum State
    {
        STATE_LOCKED,
        STATE_UNLOCKED,
        STATE_OPEN,
        STATE_COMPLETE,
        STATE_EXIT
    }

    private List<PuzzleC3A2FuseboxTile> m_currentPath;
    private List<List<PuzzleC3A2FuseboxTile>> m_completedPaths;

    private int m_puzzleWidth = 8;
    private int m_puzzleHeight = 8;
    /// <summary>
    /// World-space gap added between neighbouring tiles, both across and down.
    /// </summary>
    private float m_spacing = 0.021f;

    private State m_state = State.STATE_LOCKED;

    /// <summary>
    /// Used only in STATE_COMPLETE, to hold the finished board on screen before the scene exit.
    /// </summary>
    private Timer m_timer = new Timer(3.0f);

    private void Start()
    {
        CreateTiles();

        foreach (ColliderClick fuse in fuses)
        {
            // The index passed back must match both the fuseImages slot and the suffix of the fuse
            // item name.
            fuse.onClickIndexCallback += new OnCallbackIndex(OnEmptyFuseCallback);
        }

        for (int i = 0; i < fuseImages.Length; i++)
        {
            // Restores installed fuses from saved item use.
            fuseImages[i].SetActive(Model.Instance.IsItemUsed("item_c3a2_fuse_" + i));
        }

        // Open is checked before unlocked because an opened box has completed both events.
        if (Model.Instance.IsEventComplete(Events.EVENT_ID_C3A2_FUSEBOX_OPEN))
        {
            SetState(State.STATE_OPEN);
        }
        else if (Model.Instance.IsEventComplete(Events.EVENT_ID_C3A2_FUSEBOX_UNLOCKED))
        {
            SetState(State.STATE_UNLOCKED);
        }
        else
        {
            SetState(State.STATE_LOCKED);
        }
    }
    
    private void CreateTiles()
    {
        // Create paths
        m_currentPath = new List<PuzzleC3A2FuseboxTile>();
        m_completedPaths = new List<List<PuzzleC3A2FuseboxTile>>();

        // Calculate initial spacing
        m_tiles = new PuzzleC3A2FuseboxTile[m_puzzleWidth, m_puzzleHeight];

        float xStart = tileTopLeft.transform.position.x;
        float yStart = tileTopLeft.transform.position.y;
        // The step is tileSize + m_spacing in both directions, which assumes square tiles. For
        // example, tileSize 0.1 gives a step of 0.121, so column 7 sits at xStart + 0.847.
        float tileSize = tileTopLeft.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds.size.x;

        tileTopLeft.Initialize(0, 0, OnTileDown, OnTileEnter);
        m_tiles[0, 0] = tileTopLeft;
        float xPos = xStart;
        float yPos = yStart;
        float zPos = tileTopLeft.transform.position.z;

        // Create tiles using given spacing
        for (int i = 0; i < m_puzzleHeight; i++)
        {
            for (int j = 0; j < m_puzzleWidth; j++)
            {
                // The top-left tile already exists in the scene. It is only skipped here, and the
                // position moves on.
                if (j == 0 && i == 0)
                {
                    xPos += (tileSize + m_spacing);
                }
                else
                {
                    // Parent new tile to first tile's parent and add it to the tile array
                    PuzzleC3A2FuseboxTile fuseboxTile = Instantiate(tileTopLeft);
                    // Clones are made before any SetAsNode call, so each one starts as a plain
                    // tile.
                    fuseboxTile.transform.position = new Vector3(xPos, yPos, zPos);
                    fuseboxTile.transform.SetParent(tileTopLeft.transform.parent);
                    fuseboxTile.Initialize(j, i, OnTileDown, OnTileEnter);
                    // Indexed [column, row]. The row index rises as the world y position falls.
                    m_tiles[j, i] = fuseboxTile;

                    xPos += (tileSize + m_spacing);
                }
            }

            xPos = xStart;
            // Each new row is placed lower in world space.
            yPos -= (tileSize + m_spacing);
        }

        // Set tile nodes
        m_tiles[0, 3].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_0);
        // With the line above, every TileType gets exactly two endpoints. That gives seven pairs,
        // the count IsComplete waits for.
        m_tiles[0, 7].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_0);
        m_tiles[1, 1].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_1);
        m_tiles[7, 6].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_1);
        m_tiles[6, 3].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_2);
        m_tiles[6, 6].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_2);
        m_tiles[5, 0].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_3);
        m_tiles[5, 6].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_3);
        m_tiles[0, 2].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_4);
        m_tiles[2, 6].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_4);
        m_tiles[5, 2].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_5);
        m_tiles[7, 5].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_5);
        m_tiles[6, 0].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_6);
        m_tiles[7, 3].SetAsNode(PuzzleC3A2FuseboxTile.TileType.TILE_6);
    }

    private bool IsComplete()
    {
        // Seven is the number of node pairs placed in CreateTiles.
        return m_completedPaths.Count == 7;
    }

    private void PathComplete(List<PuzzleC3A2FuseboxTile> _path)
    {
        // Copied because the caller clears m_currentPath right after this returns.
        List<PuzzleC3A2FuseboxTile> completedPath = new List<PuzzleC3A2FuseboxTile>();

        foreach (PuzzleC3A2FuseboxTile fuseboxTile in _path)
        {
            completedPath.Add(fuseboxTile);
        }

        // Add path
        m_completedPaths.Add(completedPath);

        // Feedback
        SoundManager.Instance.PlayOneShot("audio/sfx_safe_click", 1.0f);

        // Check if game is complete
        if (IsComplete())
        {
            Utils.Log("Fusebox complete!");
            SoundManager.Instance.PlayOneShot("audio/sfx_fusebox_down", 1.0f);
            Model.Instance.EventComplete(Events.EVENT_ID_C3A2_FUSEBOX_COMPLETE);
            SetState(State.STATE_COMPLETE);
        }

        return;
    }

    private bool CanUseTile(PuzzleC3A2FuseboxTile.TileType _type)
    {
        // Colours 4 to 6 need no fuse. Colours 0 to 3 need the fuse at the same index in
        // fuseImages to be installed.
        if (_type == PuzzleC3A2FuseboxTile.TileType.TILE_4 ||
            _type == PuzzleC3A2FuseboxTile.TileType.TILE_5 ||
            _type == PuzzleC3A2FuseboxTile.TileType.TILE_6)
        {
            return true;
        }

        if (_type == PuzzleC3A2FuseboxTile.TileType.TILE_0 && fuseImages[0].activeSelf)
        {
            return true;
        }

        if (_type == PuzzleC3A2FuseboxTile.TileType.TILE_1 && fuseImages[1].activeSelf)
        {
            return true;
        }

        if (_type == PuzzleC3A2FuseboxTile.TileType.TILE_2 && fuseImages[2].activeSelf)
        {
            return true;
        }

        if (_type == PuzzleC3A2FuseboxTile.TileType.TILE_3 && fuseImages[3].activeSelf)
        {
            return true;
        }

        return false;
    }

    private void OnTileDown(PuzzleC3A2FuseboxTile _tile)
    {
        if (!CanUseTile(_tile.GetNodeType()))
        {
            return;
        }

        // Starting from a node whose colour already has a finished path removes that path, so the
        // colour can be redrawn.
        for (int i = 0; i < m_completedPaths.Count; i++)
        {
            if (m_completedPaths[i][0].GetTileType() == _tile.GetTileType())
            {
                // Clear path
                ClearPath(m_completedPaths[i]);
                m_completedPaths.RemoveAt(i);
            }
        }

        // Only one path is drawn at a time. Starting a new one drops any unfinished one.
        if (m_currentPath.Count > 0)
        {
            ClearPath(m_currentPath);
        }

        // Add tile to the path
        m_currentPath.Add(_tile);
    }

    private void OnTileEnter(PuzzleC3A2FuseboxTile _tile)
    {
        Utils.Log("OnTileEnter");

        // If not moving, abort
        if (m_currentPath.Count == 0)
        {
            return;
        }

        // Check if tile is a valid target
        if (m_currentPath.Count > 0)
        {
            PuzzleC3A2FuseboxTile fuseboxTile = m_currentPath[m_currentPath.Count - 1];

            int tileOffsetX = fuseboxTile.GetTileX() - _tile.GetTileX();
            int tileOffsetY = fuseboxTile.GetTileY() - _tile.GetTileY();

            // Clear the path if the tile is not next to the last tile
            if (Mathf.Abs(tileOffsetX) + Mathf.Abs(tileOffsetY) > 1)
            {
                ClearPath(m_currentPath);
                return;
            }
        }

        // Check for backtracking
        if (m_currentPath.Count >= 2)
        {
            // Re-entering the previous tile undoes the last step. The last tile is cleared, and
            // the new end loses its exit line.
            if (m_currentPath[m_currentPath.Count - 2] == _tile)
            {
                m_currentPath[m_currentPath.Count - 1].Clear();
                m_currentPath.RemoveAt(m_currentPath.Count - 1);
                _tile.RemoveEnd();
                return;
            }
        }

        PuzzleC3A2FuseboxTile lastTile = m_currentPath[m_currentPath.Count - 1];

        // If tile is node
        if (_tile.IsNode())
        {
            // Node is same as last tile
            if (_tile.GetNodeType() == lastTile.GetTileType())
            {
                // Check if node is same as start node
                if (_tile == m_currentPath[0])
                {
                    return;
                }
                
                // Complete path
                lastTile.UpdateTile(_tile.GetTileX(), _tile.GetTileY());
                PathComplete(m_currentPath);
                m_currentPath.Clear();
                return;
            }
            else
            {
                return;
            }
        }

        // If tile is empty
        if (_tile.GetTileType() == PuzzleC3A2FuseboxTile.TileType.INVALID)
        {
            SoundManager.Instance.PlayOneShot("audio/sfx_safe_click", 1.0f);

            lastTile.UpdateTile(_tile.GetTileX(), _tile.GetTileY());
            // The tile takes the path colour and points its entry line back at the previous tile.
            _tile.SetTile(lastTile.GetTileX(), lastTile.GetTileY(), lastTile.GetTileType());
            m_currentPath.Add(_tile);
        }
    }

    private void Update()
    {
        switch (m_state)
        {
            case State.STATE_OPEN:
                {
                    // Releasing the button mid-drag throws away the unfinished path. Finished
                    // paths are kept in m_completedPaths and stay drawn.
                    if (!Input.GetMouseButton(0))
                    {
                        if (m_currentPath.Count > 0)
                        {
                            ClearPath(m_currentPath);
                        }
                    }
                }
                break;

            case State.STATE_COMPLETE:
                {
                    if (m_timer.Update(Time.deltaTime))
                    {
                        SetState(State.STATE_EXIT);
                    }
                }
                break;
        }
    }

    private void ClearPath(List<PuzzleC3A2FuseboxTile> _path)
    {
        Debug.Log("ClearPath: " + _path.Count);

        foreach (PuzzleC3A2FuseboxTile fuseboxTile in _path)
        {
            fuseboxTile.Clear();            
        }
        _path.Clear();
    }

    private void OnEmptyFuseCallback(int _index)
    {
        // Only the fuse whose index matches this slot fits. Any other selected item is ignored.
        if (Model.Instance.GetInventoryItemSelected() == "item_c3a2_fuse_" + _index)
        {
            Model.Instance.UseSelectedInventoryItem();
            fuseImages[_index].SetActive(true);
            SoundManager.Instance.PlayOneShot("audio/sfx_item_placed", 1.0f);
        }
    }

    private void OnDoorClick()
    {
        Utils.Log("OnDoorClick");
        // The door opens only after the lock has been destroyed.
        if (fuseLock.IsRemoved())
        {
            SoundManager.Instance.PlayOneShot("audio/sfx_gun_door_open", 1.0f);
            Model.Instance.EventComplete(Events.EVENT_ID_C3A2_FUSEBOX_OPEN);
            SetState(State.STATE_OPEN);
        }
    }

    private void SetState(State _state)
    {
        m_state = _state;

        switch (m_state)
        {
            case State.STATE_LOCKED:
                {
                    door.gameObject.SetActive(true);
                    door.onClickCallback += OnDoorClick;
                }
                break;

            case State.STATE_UNLOCKED:
                {
                    door.gameObject.SetActive(true);

                    // Add callback if hasnt already been added
                    if (door.onClickCallback == null)
                    {
                        door.onClickCallback += OnDoorClick;
                    }
                }
                break;

            case State.STATE_OPEN:
                {
                    // The handler is removed before the door is hidden, so an opened door takes no
                    // more clicks.
                    door.onClickCallback = null;
                    door.gameObject.SetActive(false);
                }
                break;

            case State.STATE_COMPLETE:
                {
                    // Restarts the timer so the exit delay counts from the moment of completion.
                    m_timer.Reset();
                }
                break;

            case State.STATE_EXIT:
                {
                    Level.Instance.TransitionToScene("c3a2_basement", Transition.TransitionType.TRANSITION_ZOOM_OUT, Vector2.zero, false);
                }
                break;
        }

    }
}
