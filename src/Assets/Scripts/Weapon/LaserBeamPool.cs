/*
 * Scene singleton pool of laser beams. The first instance registers itself, and a later one
 * destroys its game object. It then passes the base pool a start position of 2000 on each axis and
 * a warm-up count from Values.
 */
using UnityEngine;

public class LaserBeamPool : Pool<LaserBeam>
{
    static LaserBeamPool instance;

    public static LaserBeamPool Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Passes a point far from the play area as the beams' initial position.
        SetInitialPosition(Vector3.one * 2000);
        Warm(Values.Instance.LaserBeamCount);
    }
}
