/*
 * Pool of blood sprite objects. Start instantiates 501 inactive copies of the Blood prefab under
 * this object. SpreadBlood takes a free one, colors it, starts its burst along a randomly varied
 * direction and moves it to the active list. Blood.BloodMovementEnd brings it back through
 * DeactivateBlood, and ResetIcons returns every active sprite at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodPool : MonoBehaviour
{
    private static BloodPool _instance;
    private float directionChangeValue = 2.5f;
    public GameObject Blood;
    private Color bloodColor = new Color(1,0.2705882f,0.2705882f,1);
    private List<Blood> _deActiveBloods = new List<Blood>();
    private List<Blood> _activeBloods = new List<Blood>();

    public static BloodPool Instance { get { return _instance; } }

    void Awake()
    {
        // Each instance overwrites the static reference, so the last BloodPool to wake is the one
        // Instance returns.
        _instance = this;
    }

    void Start()
    {
        CreateBloods();
    }

    void CreateBloods()
    {
        // 500 + 1 creates 501 sprites. Once all are active, further SpreadBlood calls do nothing
        // until some return.
        for (int i = 0; i < 500 +1; i++)
        {
            CreateBlood();
        }
    }

    void CreateBlood()
    {
        GameObject b = Instantiate(Blood, this.transform.localPosition, Quaternion.identity, this.transform);
        b.SetActive(false);
        _deActiveBloods.Add(b.GetComponent<Blood>());
    }

    public void SpreadBlood(Vector3 pos, Vector3 direction, bool noViolance = false)
    {
        if (_deActiveBloods.Count > 0)
        {
            Blood b = _deActiveBloods[0];
            b.transform.localPosition = pos;
            b.gameObject.SetActive(true);

            // Each axis is jittered by up to 2.5 either way. A direction of (1,0) becomes x from
            // -1.5 to 3.5 and y from -2.5 to 2.5, and Blood normalizes the result, so the spread
            // in angle is wide.
            Vector3 temporaryDirection = new Vector2(Random.Range(direction.x-directionChangeValue,direction.x+directionChangeValue),Random.Range(direction.y-directionChangeValue,direction.y+directionChangeValue));

            if (noViolance)
            {
                // noViolance shows the particle in plain white instead of the red tint.
                b.GetComponent<SpriteRenderer>().color = Color.white;


            }
            else
            {
                b.GetComponent<SpriteRenderer>().color = bloodColor;

            }
            
            b.BloodMovementBegin(pos, temporaryDirection);
            _deActiveBloods.Remove(b);
            _activeBloods.Add(b);

        }

    }
    public void ResetIcons()
    {
        if (_activeBloods.Count > 0)
        {
            int count = _activeBloods.Count;
            // Always takes element 0 and removes it, so the loop runs a fixed count while the list
            // shrinks. Returned sprites are moved to the local origin, not Blood's parking
            // position.
            for (int i = 0; i < count; i++)
            {
                _activeBloods[0].gameObject.SetActive(false);
                _activeBloods[0].gameObject.transform.localPosition = Vector3.zero;
                _deActiveBloods.Add(_activeBloods[0]);
                _activeBloods.RemoveAt(0);
            }
        }
    }
    
    /// <summary>
    /// Called from Blood.BloodMovementEnd. It hides the object and moves it from the active list to
    /// the free list.
    /// </summary>
    public void DeactivateBlood(Blood b)
    {
        b.gameObject.SetActive(false);
        _activeBloods.Remove(b);
        _deActiveBloods.Add(b);
    }
}
