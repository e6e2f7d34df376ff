/*
 * Stores a fuse piece's settings (blocks, item identifier, xAxis/yAxis position, orientation and
 * fuse flags) and the grid cells it covers, which AddOccupied fills and ResetOccupiedTiles
 * empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleC3A2Fuse : MonoBehaviour
{
    public int blocks = 2;
    public string itemIdentifier = string.Empty;
    public int xAxis = -1;
    public int yAxis = -1;

    public bool horizontal;
    public bool vertical;
    public bool fuse;

    private List<TileIndex> m_occupiedTileIndices;

    private void Awake()
    {
        m_occupiedTileIndices = new List<TileIndex>();
    }

    public void AddOccupied(int _x, int _y)
    {
        m_occupiedTileIndices.Add(new TileIndex(_x, _y));
    }

    public List<TileIndex> GetOccupiedTileIndices()
    {
        // Returns the stored list itself, not a copy.
        return m_occupiedTileIndices;
    }

    public void ResetOccupiedTiles()
    {
        m_occupiedTileIndices.Clear();
    }
}
