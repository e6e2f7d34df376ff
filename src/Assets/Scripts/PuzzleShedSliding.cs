/*
 * Holds the start of a sliding-tile puzzle: a key object that can be held with the mouse and a set
 * of tiles that report clicks by index. Tiles sit on a 3-wide grid, and a click is turned into
 * column and row and compared with the empty tile's position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A grid point; connectedNodes lists the points it is linked to, with each link added in both
/// directions by PuzzleShedSlidingTile.ConnectNodes.
/// </summary>
public struct SlidingTileNode
{
    public int x;
    public int y;

    public List<SlidingTileNode> connectedNodes;

    public SlidingTileNode(int _x, int _y)
    {
        this.x = _x;   
        this.y = _y;     
        this.connectedNodes = new List<SlidingTileNode>(); 
    }
}

public class PuzzleShedSliding : MonoBehaviour
{
    public ColliderClick key;
    public PuzzleShedSlidingTile[] tiles;
    public PuzzleShedSlidingTile   emptyTile;

    protected PuzzleShedSlidingTile m_currentTile;
    protected SlidingTileNode m_currentNode;

    protected bool m_keyMoving;

    void Start()
    {
        key.onDownCallback = OnKeyItemDown;

        foreach(PuzzleShedSlidingTile tile in tiles)
        {
            tile.onDown = OnTileDown;
        }
    }
    void OnKeyItemDown()
    {
        // Set when the key is pressed and cleared on the next left-button release in Update.
        m_keyMoving = true;
    }
	
	void Update ()
	{
        if (m_keyMoving)
        {
            if (Input.GetMouseButtonUp(0))
            {
                m_keyMoving = false;
            }
        }

        if (m_keyMoving)
        {
            Vector3 mousePosition = Input.mousePosition;
        }
	}

    void OnTileDown(int _index)
    {
        Utils.Log("OnTileDown: " + _index);

        // Index to grid position on a 3-wide grid: index 5 gives x = 2, y = 1.
        int x = _index % 3;
        int y = _index / 3;

        int currentX = emptyTile.slidingTileIndex % 3;
        int currentY = emptyTile.slidingTileIndex / 3;
    }
}
