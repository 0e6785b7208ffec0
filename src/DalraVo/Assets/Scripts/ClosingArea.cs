/*
 * Builds a flat mesh that shades the band between an outer square and a movable inner rectangle in
 * translucent red, leaving the middle clear. A 4 by 4 table of points splits the square into 3 by
 * 3 cells, and every cell gets its own four vertices, giving 9 quads, 36 vertices and 54 triangle
 * indices. Awake builds the whole mesh once. SetInnerSize later moves only the points, because the
 * triangles, UVs and colors stay the same.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ClosingArea : MonoBehaviour
{
    private Mesh mesh;
    private Vector3[] outers;
    private Vector3[][] table;
    private Vector3[] vertices;
    private int[] triangles;
    private Vector2[] uv;
    private Vector2[] uvs;
    private Color32[] colors;

    public string sortingLayerName;
    public int sortingOrder;

    /// <summary>
    /// Point count per side of the table; the cell count per side is one less.
    /// </summary>
    int xSize = 4, ySize = 4;

    private void Awake()
    {
        uv = new Vector2[4];
        uv[0] = new Vector2(0f, 1f);
        uv[1] = new Vector2(1f, 1f);
        uv[2] = new Vector2(0f, 0f);
        uv[3] = new Vector2(1f, 0f);

        Generate();

        GetComponent<MeshRenderer>().sortingLayerName = sortingLayerName;
        GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
    }

    void Generate()
    {
        int minX, minY;
        // Half the grid size, truncated toward zero: a GridSize of 10 gives -5, so the outer
        // corners sit at (-5,-5), (5,-5), (-5,5) and (5,5), while a GridSize of 9 gives -4.
        minX = minY = (int)(-Values.Instance.GridSize / 2f);

        // Order is bottom-left, bottom-right, top-left, top-right; SetTablePoints reads its inner
        // corners in the same order.
        outers = new Vector3[] {
            new Vector3(minX, minY),
            new Vector3(-minX, minY),
            new Vector3(minX, -minY),
            new Vector3(-minX, -minY)
        };

        GetComponent<MeshFilter>().mesh = mesh = new Mesh();
        mesh.name = "ClosingArea";

        table = new Vector3[xSize][];
        for (int ex = 0; ex < xSize; ex++)
        {
            table[ex] = new Vector3[ySize];
        }

        vertices = new Vector3[(xSize - 1) * (ySize - 1) * 4];
        uvs = new Vector2[vertices.Length];
        colors = new Color32[vertices.Length];
        triangles = new int[(xSize -1) * (ySize - 1) * 6];

        // The inner corners start equal to the outer ones, so every border cell has zero area
        // until SetInnerSize moves them.
        SetTablePoints(outers);
        SetVertices();
        SetTriangles();
        SetUVandColor();
    }

    /// <summary>
    /// The first index is the row from bottom to top and the second is the column from left to
    /// right; each corner block mixes outer and inner coordinates, so the cells between them form
    /// the frame.
    /// </summary>
    void SetTablePoints(Vector3[] inners)
    {
        table[0][0] = outers[0];
        table[0][1].Set(inners[0].x, outers[0].y, 0f);
        table[1][0].Set(outers[0].x, inners[0].y, 0f);
        table[1][1] = inners[0];

        table[0][3] = outers[1];
        table[0][2].Set(inners[1].x, outers[1].y, 0f);
        table[1][3].Set(outers[1].x, inners[1].y, 0f);
        table[1][2] = inners[1];

        table[3][0] = outers[2];
        table[3][1].Set(inners[2].x, outers[2].y, 0f);
        table[2][0].Set(outers[2].x, inners[2].y, 0f);
        table[2][1] = inners[2];

        table[3][3] = outers[3];
        table[3][2].Set(inners[3].x, outers[3].y, 0f);
        table[2][3].Set(outers[3].x, inners[3].y, 0f);
        table[2][2] = inners[3];
    }

    void SetVertices()
    {
        // Walks the cells row by row; cell (z, i) takes table[z][i], the point to its right, the
        // point above and the diagonal one, in that order.
        for (int z = 0, v = 0; z < xSize - 1; z++)
        {
            for (int i = 0; i < ySize -1; i++)
            {
                vertices[v] = table[z][i];
                vertices[v + 1] = table[z][i + 1];
                vertices[v + 2] = table[z + 1][i];
                vertices[v + 3] = table[z + 1][i + 1];
                v += 4;
            }
        }
        mesh.vertices = vertices;
    }

    void SetTriangles()
    {
        // Two triangles per cell, (0,2,1) and (1,2,3) relative to the cell's first vertex, both
        // clockwise in the xy plane.
        for (int ts = 0, v = 0; ts < vertices.Length; ts += 4, v += 6)
        {
            triangles[v] = ts;
            triangles[v + 1] = ts + 2;
            triangles[v + 2] = ts + 1;
            triangles[v + 3] = ts + 1;
            triangles[v + 4] = ts + 2;
            triangles[v + 5] = ts + 3;
        }
        mesh.triangles = triangles;
    }

    void SetUVandColor()
    {
        Color32 color = Color.red;
        // Alpha 128 of 255 makes the frame about half transparent.
        color.a = 128;
        for (int i = 0; i < vertices.Length; i += 4)
        {
            uvs[i] = uv[0];
            uvs[i + 1] = uv[1];
            uvs[i + 2] = uv[2];
            uvs[i + 3] = uv[3];

            // Vertex 16 starts the fifth cell (row 1, column 1), which is the middle one; it keeps
            // the default all-zero Color32 and so is fully transparent.
            if (i != 16)
            {
                colors[i] = color;
                colors[i + 1] = color;
                colors[i + 2] = color;
                colors[i + 3] = color;
            }
        }

        mesh.uv = uvs;
        mesh.colors32 = colors;
    }

    /// <summary>
    /// Expects the four inner corners in the same order as outers. Only positions change, so the
    /// triangle indices set in Generate still match the vertex count.
    /// </summary>
    public void SetInnerSize(Vector3[] inner)
    {
        SetTablePoints(inner);
        SetVertices();
    }
}
