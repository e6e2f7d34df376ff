/*
 * Draws one cell of the fusebox grid, which is either a fixed coloured node or a path cell that
 * takes on a colour as a line passes through it. Initialize stores the cell's grid coordinates and
 * hooks its ColliderClick. A press is passed to the down callback only on nodes, while pointer
 * entry is always passed to the enter callback. SetTile and UpdateTile rotate and show the
 * incoming and outgoing segments toward the neighbouring cells, and Clear and RemoveEnd hide them
 * again.
 */
using UnityEngine;

public class PuzzleC3A2FuseboxTile : MonoBehaviour
{
    public SpriteRenderer m_node;
    public SpriteRenderer m_lineEnter;
    public SpriteRenderer m_lineExit;
    public GameObject m_lineEnterObject;
    public GameObject m_lineExitObject;

    public enum TileType
    {
        INVALID,
        TILE_0,
        TILE_1,
        TILE_2,
        TILE_3,
        TILE_4,
        TILE_5,
        TILE_6
    }

    /// <summary>
    /// Holds the last colour applied, which is shared by the node dot and both line segments.
    /// </summary>
    private Color m_colour = Color.white;

    /// <summary>
    /// Set only by SetAsNode, where INVALID means an ordinary path cell. m_type is the type
    /// currently drawn, and on path cells it changes as lines pass.
    /// </summary>
    private TileType m_nodeType;
    private TileType m_type;

    private int m_tileX = -1;
    private int m_tileY = -1;

    private OnFuseTileCallback m_callbackDown;
    private OnFuseTileCallback m_callbackEnter;

    /// <summary>
    /// Must run before any click, since the stored callbacks are invoked without null checks.
    /// </summary>
    public void Initialize(int _tileX, int _tileY, OnFuseTileCallback _down, OnFuseTileCallback _enter)
    {
        m_tileX = _tileX;
        m_tileY = _tileY;

        ColliderClick cc = GetComponent<ColliderClick>();
        cc.onDownCallback = OnDownCallback;
        cc.onEnterCallback = OnEnterCallback;

        m_callbackDown = _down;
        m_callbackEnter = _enter;
    }

    public int GetTileX()
    {
        return m_tileX;
    }

    public int GetTileY()
    {
        return m_tileY;
    }

    public TileType GetNodeType()
    {
        return m_nodeType;
    }

    public TileType GetTileType()
    {
        return m_type;
    }

    public bool IsNode()
    {
        return m_nodeType != TileType.INVALID;
    }

    private void OnDownCallback()
    {
        // Presses on path cells are ignored, so only a node can report a press.
        if (m_nodeType != TileType.INVALID)
        {
            m_callbackDown(this);
        }
    }

    void OnEnterCallback()
    {
        m_callbackEnter(this);
    }

    public void SetAsNode(TileType _type)
    {
        m_nodeType = _type;
        m_type = _type;
        UpdateColour(m_nodeType);
        m_node.gameObject.SetActive(true);
    }

    public void Clear()
    {
        Utils.Log("Clearing tile.");
        m_lineEnterObject.SetActive(false);
        m_lineExitObject.SetActive(false);
        // Nodes keep their type and colour, and only path cells go back to white INVALID.
        if (m_nodeType == TileType.INVALID)
        {
            m_type = PuzzleC3A2FuseboxTile.TileType.INVALID;
            UpdateColour(PuzzleC3A2FuseboxTile.TileType.INVALID);
        }
    }

    public void SetTile(int _previousX, int _previousY, TileType _tileType)
    {
        Debug.Log("SetTile");
        // Turns the incoming segment toward the previous cell: larger x gives 270, smaller x gives
        // 90, larger y gives 180 and smaller y gives 0. Because x is tested first, a previous cell
        // at (3,2) entering (2,2) gives 270, and a previous cell equal to this one leaves the
        // rotation unchanged.
        if (_previousX > m_tileX)
        {
            m_lineEnterObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
        }
        else if (_previousX < m_tileX)
        {
            m_lineEnterObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
        }
        else if (_previousY > m_tileY)
        {
            m_lineEnterObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
        }
        else if (_previousY < m_tileY)
        {
            m_lineEnterObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        }
        // Passing INVALID hides the incoming segment and turns the cell white.
        m_lineEnterObject.SetActive(_tileType != PuzzleC3A2FuseboxTile.TileType.INVALID);
        m_type = _tileType;
        UpdateColour(m_type);
    }

    public void RemoveEnd()
    {
        m_lineExitObject.SetActive(false);
    }

    public void UpdateTile(int _nextX, int _nextY)
    {
        Debug.Log("UpdateTile");
        // Nodes never draw an outgoing segment. Path cells use the same angle mapping as SetTile,
        // aimed at the next cell.
        if (m_nodeType == PuzzleC3A2FuseboxTile.TileType.INVALID)
        {
            if (_nextX > m_tileX)
            {
                m_lineExitObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
            }
            else if (_nextX < m_tileX)
            {
                m_lineExitObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
            }
            else if (_nextY > m_tileY)
            {
                m_lineExitObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
            }
            else if (_nextY < m_tileY)
            {
                m_lineExitObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            }
            m_lineExitObject.SetActive(true);
        }
    }

    private void UpdateColour(TileType _type)
    {
        // Each type maps to a fixed RGB colour given in 0–255 and divided by 255, and INVALID maps
        // to white.
        switch (_type)
        {
            case TileType.INVALID: m_colour = Color.white; break;
            case TileType.TILE_0: m_colour = new Color(222.0f / 255.0f, 164.0f / 255.0f, 72.0f / 255.0f, 1.0f); break;
            case TileType.TILE_1: m_colour = new Color(224.0f / 255.0f, 98.0f / 255.0f, 72.0f / 255.0f, 1.0f); break;
            case TileType.TILE_2: m_colour = new Color(221.0f / 255.0f, 72.0f / 255.0f, 121.0f / 255.0f, 1.0f); break;
            case TileType.TILE_3: m_colour = new Color(153.0f / 255.0f, 85.0f / 255.0f, 212.0f / 255.0f, 1.0f); break;
            case TileType.TILE_4: m_colour = new Color(107.0f / 255.0f, 90.0f / 255.0f, 229.0f / 255.0f, 1.0f); break;
            case TileType.TILE_5: m_colour = new Color(97.0f / 255.0f, 189.0f / 255.0f, 229.0f / 255.0f, 1.0f); break;
            case TileType.TILE_6: m_colour = new Color(99.0f / 255.0f, 225.0f / 255.0f, 111.0f / 255.0f, 1.0f); break;
        }

        // All three renderers get the same colour, so the cell shows the colour of one line.
        m_node.color = m_colour;
        m_lineEnter.color = m_colour;
        m_lineExit.color = m_colour;
    }
}
