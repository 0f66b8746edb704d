/*
 * Computes a standalone light map around this object's tile, on demand from the context menu.
 * Execute copies a square window of wall flags centred on the object's cell from the walls
 * tilemap, floods light outward from the centre in four mirrored quadrants, then smooths the
 * centre cross. Results stay in m_lightValues, indexed [x, y] within the window.
 */
using CreativeSpore.SuperTilemapEditor;
using System.Collections.Generic;
using UnityEngine;



public class LightSource2D : MonoBehaviour
{
    struct Point
    {
        public int x;
        public int y;
        public Point(int x, int y) { this.x = x; this.y = y; }
        public override string ToString(){ return "(" + x + "," + y + ")"; }
    }


    
	/// <summary>
	/// Radius counts the centre cell, so the window is 2 * Radius - 1 cells wide.
	/// </summary>
	[Range(1, 32)]
	public int Radius = 10;
    /// <summary>
    /// Subtracted per step from the value leaving a cell: WallDispersion when that cell is a wall,
    /// StraightDispersion otherwise, with DiagonalDispersion added on diagonal steps. With these
    /// defaults and LightValue 255, a neighbour gets 253 and a diagonal neighbour 251.
    /// </summary>
    public byte WallDispersion = 4;
    public byte StraightDispersion = 2;
    public byte DiagonalDispersion = 2;
    public byte LightValue = 255;
	[Range(0, 15)]
	public int Smooth;

	public bool DisplayValues;

    [SerializeField]
    Tilemap m_fogOfWarTilemap;

    [SerializeField]
    Tilemap m_wallsTilemap;

    byte[,] m_lightValues;
    bool[,] m_mapWalls;

    [ContextMenu("Execute Light")]
    void Execute()
    {
        Point center = new Point(BrushUtil.GetGridX(transform.position, m_wallsTilemap.CellSize), BrushUtil.GetGridY(transform.position,m_wallsTilemap.CellSize));

        // Window index i maps to tile center + i - (Radius - 1), putting the centre at index
        // Radius - 1; Radius 10 gives a 19 by 19 window over tiles center - 9 to center + 9. A
        // tile counts as a wall when it exists and its collider type is not None.
        int dim = 2 * Radius - 1;
        m_lightValues = new byte[dim, dim];
        m_mapWalls = new bool[dim, dim];
        for(int y = 0; y < dim; ++y)
        {
            for(int x = 0; x < dim; ++x)
            {
                Tile tile = m_wallsTilemap.GetTile(center.x + x - Radius + 1, center.y + y - Radius + 1);
                m_mapWalls[x, y] = (tile != null) && (tile.collData.type != eTileCollider.None);
            }
        }

        // Local coordinates stay below Radius, so every index from the centre lands within 0 to 2
        // * Radius - 2.
        CalculateQuadrant(new Point(Radius - 1, Radius - 1), false, false);
        CalculateQuadrant(new Point(Radius - 1, Radius - 1), true, false);
        CalculateQuadrant(new Point(Radius - 1, Radius - 1), false, true);
        CalculateQuadrant(new Point(Radius - 1, Radius - 1), true, true);

        SmoothCross();
    }

    /// <summary>
    /// Replaces the centre row and column with the average of the lines on either side, hiding the
    /// seams where quadrants meet. For example 100 and 60 give 80. Radius 1 is the centre alone,
    /// with no cross to smooth.
    /// </summary>
    void SmoothCross()
    {
        if (Radius < 2) return;
        int dim = 2 * Radius - 1;
        int rm1 = Radius - 2;
        int r = Radius - 1;
        int rp1 = Radius;

        // The centre column is done first, so the row pass below reads the already smoothed column
        // entries; the truncating shift turns 101 and 60 into 80. The centre cell is restored to
        // LightValue at the end.
        for (int i = 0; i < dim; ++i)
        {
            m_lightValues[r, i] = (byte) ((m_lightValues[rm1, i] + m_lightValues[rp1, i]) >> 1);
        }
        for (int i = 0; i < dim; ++i)
        {
            m_lightValues[i, r] = (byte)((m_lightValues[i, rm1] + m_lightValues[i, rp1]) >> 1);
        }
		m_lightValues[r, r] = LightValue;
    }

    static Queue<Point> pointsToBeCalculated = new Queue<Point>(50);
    /// <summary>
    /// The same flood as the grid version, run on the window. The array starts at zero on each
    /// Execute, and SetLightValue writes without comparing, so only the adjvalue tests decide what
    /// is kept. Cells on the centre row or column are rewritten even when not brighter, which lets
    /// each later quadrant restart along the shared axis.
    /// </summary>
    void CalculateQuadrant(Point offset, bool flipX, bool flipY)
    {
		pointsToBeCalculated.Clear ();
		pointsToBeCalculated.Enqueue(new Point (0, 0));
        m_lightValues[offset.x, offset.y] = LightValue;

        int iterCount = 0;

        while (pointsToBeCalculated.Count > 0)
        {
            Point p = pointsToBeCalculated.Dequeue();
			var adj_straight = new Point (p.x, p.y + 1);
			var adj_diagonal = new Point (p.x + 1, p.y + 1);
            var adj_straight2 = new Point(p.x + 1, p.y);
            if (flipX )
            {
                p.x = -p.x;
            }
            if (flipY)
            {
                p.y = -p.y;
            }

			int mapvalue = GetLightValue(p, offset);

            // A wall cell is still lit itself; only light passing out of it loses WallDispersion
            // instead of StraightDispersion.
            if(GetMapWalls(p, offset))
            {
                mapvalue -= WallDispersion;
            }
            else
            {
                mapvalue -= StraightDispersion;
            }

			if(adj_straight.x < Radius && adj_straight.y < Radius)
            {
                if(flipX)
                {
                    adj_straight.x = -adj_straight.x;
                }
                if (flipY)
                {
                    adj_straight.y = -adj_straight.y;
                }

                byte adjvalue = GetLightValue(adj_straight, offset);
                if (adjvalue < mapvalue || adj_straight.x == 0 || adj_straight.y == 0)
                {
					SetLightValue(adj_straight, offset, mapvalue); 
					if(flipX)
                    {
                        adj_straight.x = -adj_straight.x;
                    }
                    if (flipY)
                    {
                        adj_straight.y = -adj_straight.y;
                    }
					pointsToBeCalculated.Enqueue(adj_straight); iterCount++;
				}
			}

            if (adj_straight2.x < Radius && adj_straight2.y < Radius)
            {
                if (flipX)
                {
                    adj_straight2.x = -adj_straight2.x;
                }
                if (flipY)
                {
                    adj_straight2.y = -adj_straight2.y;
                }

                byte adjvalue = GetLightValue(adj_straight2, offset);
                if (adjvalue < mapvalue || adj_straight2.x == 0 || adj_straight2.y == 0)
                {
                    SetLightValue(adj_straight2, offset, mapvalue);
                    if (flipX)
                    {
                        adj_straight2.x = -adj_straight2.x;
                    }
                    if (flipY)
                    {
                        adj_straight2.y = -adj_straight2.y;
                    }
                    pointsToBeCalculated.Enqueue(adj_straight2); iterCount++;
                }
            }

            mapvalue -= DiagonalDispersion;

            if (adj_diagonal.x < Radius && adj_diagonal.y < Radius)
			{
				if(flipX)
				{
					adj_diagonal.x = -adj_diagonal.x;
				}
				if (flipY)
				{
					adj_diagonal.y = -adj_diagonal.y;
				}

				byte adjvalue = GetLightValue(adj_diagonal, offset);
				if (adjvalue < mapvalue) 
				{
					SetLightValue(adj_diagonal, offset, mapvalue);
					if(flipX)
					{
						adj_diagonal.x = -adj_diagonal.x;
					}
					if (flipY)
					{
						adj_diagonal.y = -adj_diagonal.y;
					}
					pointsToBeCalculated.Enqueue(adj_diagonal); iterCount++;
				}
			}
		}
    }

	bool GetMapWalls(Point p, Point offset)
    {
        return m_mapWalls[p.x + offset.x, p.y + offset.y];
    }

	byte GetLightValue(Point p, Point offset)
	{
		return m_lightValues[p.x + offset.x, p.y + offset.y]; 
	}

	/// <summary>
	/// Negative values clamp to 0 so the byte cast cannot wrap. Values come from a byte minus
	/// dispersions, so they never exceed 255.
	/// </summary>
	void SetLightValue(Point p, Point offset, int value)
	{
        if (value < 0) value = 0;
		m_lightValues[p.x+offset.x,p.y+offset.y] = (byte)value;
	}
}
