/*
 * Static vector helpers, most of them working in the x-y plane, plus a small struct for analog
 * stick input. The distance and direction helpers feed the midpoint, scaling and angle helpers.
 * PolygonCreator builds closed outlines.
 */
using UnityEngine;

public static class GameMath
{
    /// <summary>
    /// Uses only x and y: the distance from (0,0,5) to (3,4,0) is 5.
    /// </summary>
    public static float DistanceCalculate(Vector3 v1, Vector3 v2)
    {
        float x = Mathf.Pow(v2.x - v1.x, 2);
        float y = Mathf.Pow(v2.y - v1.y, 2);

        return Mathf.Abs(Mathf.Sqrt(x + y));
    }

    /// <summary>
    /// The result is v2 - v1, pointing from v1 to v2.
    /// </summary>
    public static Vector3 DirectionCalculate(Vector3 v1, Vector3 v2)
    {
        Vector3 result = Vector3.zero;

        Vector3 pos1 = v1;
        Vector3 pos2 = v2;

        result = new Vector3(pos1.x - pos2.x, pos1.y - pos2.y, pos1.z - pos2.z);

        return -result;
    }

    public static Vector3 MedianOfVector(Vector3 v1,Vector3 v2)
    {
        // Gives the halfway point: (0,0,0) and (4,2,0) give (2,1,0).
        Vector3 vector = DirectionCalculate(v1, v2);

        float x = vector.x / 2;
        float y = vector.y / 2;
        float z = vector.z / 2;

        return v1 + new Vector3(x, y, z);
    }

    ///<summary>
    ///Returns the 2D vector with the same angle as  mousePos 
    ///and center of rotation but length of r
    ///</summary>
    public static Vector2 HeuristicVector(Vector3 center, Vector3 mousePos, float r)
    {
        // Center (0,0), mouse (3,4) and r 10 give (6,8); equal points divide 0 by 0 and give NaN.
        return new Vector2(r * (mousePos.x - center.x) / DistanceCalculate(center, mousePos), r * (mousePos.y - center.y) / DistanceCalculate(center, mousePos));
    }

    public static float AngleOfPoints(Vector3 v1, Vector3 v2)
    {
        Vector3 p1 = new Vector3(v2.x - v1.x, v2.y - v1.y, v2.z - v1.z);
        Vector3 p2 = new Vector3(1, 0, 0);

        // Acos gives 0 to 180 degrees from +x, shifted here to -90..90. Direction (1,0,0) gives
        // -90 and (0,1,0) gives 0; (0,-1,0) also gives 0, since acos drops the sign.
        return (Mathf.Acos(VectorDot(p1, p2) / (VectorNorm(p1) * VectorNorm(p2)))) * Mathf.Rad2Deg - 90;
    }

    public static float AngleOfVectors(Vector3 v1, Vector3 v2)
    {
        float dotProduct = VectorDot(v1, v2);
        float multiplication = VectorNorm(v1) * VectorNorm(v2);
        // Returns the cosine of the angle, not degrees.
        float result = dotProduct / multiplication;

        return result;
    }

    public static float AngleRotation(Vector3 v)
    {
        // (0,1) gives 0 and (1,0) gives -90.
        return (Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg) - 90;
    }

    public static float VectorDot(Vector3 v1, Vector3 v2)
    {
        return (v1.x * v2.x) + (v1.y * v2.y) + (v1.z * v2.z);
    }

    public static float VectorNorm(Vector3 v)
    {
        return Mathf.Sqrt(Mathf.Pow(v.x, 2) + Mathf.Pow(v.y, 2) + Mathf.Pow(v.z, 2));
    }

    /// <summary>
    /// Returns a closed polygon (Vector2 array) according to entered number of edge, and radius.
    /// </summary>
    public static Vector2[] PolygonCreator(int edgeCount, float radius = 1f)
    {
        // One extra slot repeats the first point to close the shape. Four edges with radius 1 give
        // (1,0), (0,1), (-1,0), (0,-1), (1,0) up to rounding.
        Vector2[] _vec = new Vector2[edgeCount + 1];
        for (int i = 0; i < edgeCount; i++)
        {
            float angle = 2.0f * Mathf.PI * i / edgeCount;

            float x = radius * Mathf.Cos(angle);
            float y = radius * Mathf.Sin(angle);

            _vec[i] = new Vector2(x, y);
        }

        _vec[edgeCount] = _vec[0];

        return _vec;
    }
}

public struct AnalogData
{
    public Vector2 axes;
    public Vector2 deltaPosition;
    public bool isActive;

    public AnalogData(Vector2 axes, Vector2 deltaPosition, bool isActive)
    {
        this.axes = axes;
        this.deltaPosition = deltaPosition;
        this.isActive = isActive;
    }
}
