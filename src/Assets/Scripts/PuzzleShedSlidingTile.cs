/*
 * Builds a 7 by 7 grid of SlidingTileNode points for one sliding tile and links neighbours
 * according to a text layout picked by slidingTileType. Start fills the grid, then one CreateTile
 * method passes its layout string to ParseConnections, which calls ConnectNodes for each drawn
 * edge. A click on a tile that is not the empty one reports slidingTileIndex through onDown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleShedSlidingTile : MonoBehaviour
{
	public OnCallbackIndex onDown;
    /// <summary>
    /// Position in the 3-wide puzzle grid; PuzzleShedSliding turns it into column and row.
    /// </summary>
    public int slidingTileIndex;
    public int slidingTileType;
    public bool isEmpty;

    const int m_maxNodesX = 7;
    const int m_maxNodesY = 7;

    /// <summary>
    /// Indexed [x, y], matching the vertical and horizontal counters in ParseConnections.
    /// </summary>
    SlidingTileNode[,] m_nodes;

	void Start ()
    {
        // Every node must exist before ParseConnections runs, since ConnectNodes adds to their
        // lists.
        m_nodes = new SlidingTileNode[m_maxNodesX, m_maxNodesY];

        for (int x = 0; x < m_maxNodesX; x++)
        {
            for (int y = 0; y < m_maxNodesY; y++)
            {
                m_nodes[x,y] = new SlidingTileNode(x,y);
            }
        }

        // A type outside 0 to 7 leaves the tile with no connections.
        switch (slidingTileType)
        {
            case 0: CreateTile0(); break;
            case 1: CreateTile1(); break;
            case 2: CreateTile2(); break;
            case 3: CreateTile3(); break;
            case 4: CreateTile4(); break;
            case 5: CreateTile5(); break;
            case 6: CreateTile6(); break;
            case 7: CreateTile7(); break;
        }
	}
    /// <summary>
    /// Reads a layout drawing after stripping tabs and spaces. The drawing has two kinds of lines.
    /// Dot lines hold '.' for each x with '_' between two dots linking x and x+1 at the current y.
    /// Lines with 'y' hold '|' or '.' per x, where '|' links (x, y) to (x, y+1), and the 'y' at the
    /// end moves on to the next y.
    /// </summary>
    void ParseConnections( string _data )
    {
        // vertical is the current x; it starts at -1 because each '.' or '|' advances it before
        // use, so the first mark lands on x = 0.
        int vertical = -1;
        int horizontal = 0;

        _data = _data.Replace("\t", string.Empty);
        _data = _data.Replace(" ", string.Empty);

        for (int i = 0; i < _data.Length; i++)
        {
            if( _data[i] == '\n' )
            {
                // Each new line starts over at the left edge.
                vertical = -1;
            }
            else if (_data[i] == 'y' )
            {
                horizontal++;
            }
            else if( _data[i] == '.' )
            {
                vertical++;
            }
            else if( _data[i] == '_' )
            {
                // '_' does not advance x itself; it links the node of the dot before it to the
                // next one. Example: at y = 1, ". _ ." links (0,1) with (1,1).
                ConnectNodes(vertical, horizontal, vertical + 1, horizontal);
            }
            else if (_data[i] == '|')
            {
                // '|' takes the place of a dot, so it advances x first and then links downward to
                // the next y.
                vertical++;
                ConnectNodes(vertical, horizontal, vertical, horizontal + 1);
            }
        }
    }

    void CreateTile0()
    {
        // Seven dot lines and six 'y' lines give y values 0 to 6, matching the 7 by 7 grid; the
        // leading newline only resets x.
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   .   .   .   .y\n" +
                    "\t\t . _ . _ . _ . _ .   .   .\n" +
                    "\t\t .   .   |   .   |   .   .y\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   |   .   |   .   .y\n" +
                    "\t\t .   .   . _ . _ .   .   .\n" +
                    "\t\t .   .   .   .   |   .   .y\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   .   |   .   .y\n" +
                    "\t\t . _ . _ . _ . _ . _ . _ .\n" +
                    "\t\t .   .   .   .   .   .   .y\n" +
                    "\t\t .   .   .   .   .   .   .";

        ParseConnections(sz);
    }

    void CreateTile1()
    {
        string sz = "\n" +
                    "         .   .   .   .   .   .   .\n" +
                    "         .   .   .   |   .   .   .y\n" +
                    "         .   . _ . _ .   . _ . _ .\n" +
                    "         .   |   .   |   |   .   .y\n" +
                    "         . _ . _ .   . _ . _ . _ .\n" +
                    "         .   .   |   .   .   |   .y\n" +
                    "         .   .   .   . _ .   .   .\n" +
                    "         .   .   |   |   |   |   .y\n" +
                    "         .   .   . _ .   .   .   .\n" +
                    "         .   .   |   .   |   |   .y\n" +
                    "         . _ . _ . _ .   . _ .   .\n" +
                    "         .   .   .   |   .   |   .y\n" +
                    "         .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    void CreateTile2()
    {
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   |   .   .   .   .   .y\n" +
                    "\t\t .   .   .   . _ . _ .   .\n" +
                    "\t\t .   |   .   |   .   |   .y \n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   |   .   |   .   |   .y \n" +
                    "\t\t .   .   .   .   .   . _ .\n" +
                    "\t\t .   |   .   |   .   .   .y \n" +
                    "\t\t .   . _ . _ .   .   .   .\n" +
                    "\t\t .   .   .   .   .   .   .y       \n" +
                    "\t\t .   . _ . _ . _ . _ .   .\n" +
                    "\t\t .   |   .   .   .   |   .y\n" +
                    "\t\t .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    void CreateTile3()
    {
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   |   |   .   .   .   .y\n" +
                    "\t\t .   .   .   .   . _ . _ .\n" +
                    "\t\t .   |   |   .   |   .   .y \n" +
                    "\t\t .   .   . _ . _ .   .   .\n" +
                    "\t\t .   |   .   .   |   .   .y \n" +
                    "\t\t . _ .   .   .   .   .   .\n" +
                    "\t\t .   .   .   .   |   .   .y \n" +
                    "\t\t .   .   .   .   . _ . _ .\n" +
                    "\t\t .   .   .   .   |   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   .   |   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    void CreateTile4()
    {
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   |   .   .   .   .y \n" +
                    "\t\t . _ .   . _ . _ . _ .   .\n" +
                    "\t\t .   |   |   .   .   |   .y \n" +
                    "\t\t .   .   .   .   .   . _ .\n" +
                    "\t\t .   |   |   .   .   |   .y \n" +
                    "\t\t .   . _ . _ .   .   .   .\n" +
                    "\t\t .   |   .   |   .   |   .y \n" +
                    "\t\t . _ .   .   .   .   . _ .\n" +
                    "\t\t .   |   .   |   .   |   .y \n" +
                    "\t\t .   . _ . _ . _ . _ .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    void CreateTile5()
    {
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   |   .   .   .   .y \n" +
                    "\t\t . _ .   . _ . _ . _ .   .\n" +
                    "\t\t .   |   |   .   .   |   .y \n" +
                    "\t\t .   .   .   .   .   . _ .\n" +
                    "\t\t .   |   |   .   .   |   .y \n" +
                    "\t\t .   . _ . _ .   .   .   .\n" +
                    "\t\t .   |   .   |   .   |   .y \n" +
                    "\t\t . _ .   .   .   .   . _ .\n" +
                    "\t\t .   |   .   |   .   |   .y \n" +
                    "\t\t .   . _ . _ . _ . _ .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    void CreateTile6()
    {
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   . _ . _ . _ .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t . _ . _ . _ .   .   .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   |   .   .   .y \n" +
                    "\t\t .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    void CreateTile7()
    {
        string sz = "\n" +
                    "\t\t .   .   .   .   .   .   .\n" +
                    "\t\t .   .   .   .   .   |   .y \n" +
                    "\t\t .   .   . _ . _ . _ .   .\n" +
                    "\t\t .   .   |   .   .   .   .y \n" +
                    "\t\t . _ .   .   .   .   .   .\n" +
                    "\t\t .   |   |   .   .   .   .y \n" +
                    "\t\t .   .   . _ . _ . _ . _ .\n" +
                    "\t\t .   |   |   .   .   .   .y \n" +
                    "\t\t .   .   . _ .   .   .   .\n" +
                    "\t\t .   |   .   |   .   .   .y \n" +
                    "\t\t .   . _ . _ . _ . _ . _ .\n" +
                    "\t\t .   .   .   .   .   .   .y      \n" +
                    "\t\t .   .   .   .   .   .   .";
        ParseConnections(sz);
    }

    /// <summary>
    /// Adds the link on both nodes so it can be followed from either end.
    /// </summary>
    public void ConnectNodes(int _x1, int _y1, int _x2, int _y2)
    {
        m_nodes[_x1,_y1].connectedNodes.Add(m_nodes[_x2,_y2]);
        m_nodes[_x2,_y2].connectedNodes.Add(m_nodes[_x1,_y1]);
    }

    void OnMouseDown()
    {
        // The empty tile never reports clicks.
        if( !isEmpty)
        {
            if (onDown != null)
            {
                onDown(slidingTileIndex);
            }
        }
    }

}
