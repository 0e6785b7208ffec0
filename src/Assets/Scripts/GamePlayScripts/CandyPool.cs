/*
 * Keeps a pool of candy objects for the Halloween map and launches them on request. CreateCandies
 * fills the inactive list once, with forty copies per prefab, and only when the map type for the
 * current event is HalloweenEvent. On other maps the pool stays empty and SpreadCandy does
 * nothing. SpreadCandy moves a random inactive candy to the active list and launches it, and
 * DeactivateCandy or ReturnAll move candies back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CandyPool : MonoBehaviour
{
    private static CandyPool _instance;

    public static CandyPool Instance { get => _instance; }

    public GameObject[] Candies;

    private List<Candy> _deActiveCandies = new List<Candy>();
    private List<Candy> _activeCandies = new List<Candy>();

    private Vector2 initialPosition;

    private float directionChangeValue = 2.5f;

    private void Awake()
    {
        _instance = this;
        // Parked candies sit at (-200,-200).
        initialPosition = Vector2.one * -200f;
    }

    private void Start()
    {
        CreateCandies();
    }

    private void CreateCandies()
    {
        if(MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName).ToString().Equals("HalloweenEvent") &&
            Candies.Length > 0)
        {
            for(int i = 0; i < Candies.Length; i++)
            {
                for(int k = 0; k < 40; k++)
                {
                    CreateCandy(Candies[i]);
                }
            }
        }
    }

    private void CreateCandy(GameObject candyOrig)
    {
        GameObject candy = Instantiate(candyOrig, initialPosition, Quaternion.identity, transform);
        candy.SetActive(false);
        _deActiveCandies.Add(candy.GetComponent<Candy>());
    }

    public void SpreadCandy(Vector3 pos, Vector3 direction)
    {
        if(_deActiveCandies.Count > 0)
        {
            int r = Random.Range(0, _deActiveCandies.Count);

            Candy c = _deActiveCandies.ElementAt(r);
            c.transform.localPosition = pos;
            c.gameObject.SetActive(true);
            // Each axis is jittered by up to 2.5 either way before Candy normalizes the result. A
            // direction of (1,0) becomes x in [-1.5,3.5] and y in [-2.5,2.5], so a candy can fly
            // well away from the given way.
            Vector3 _direction = new Vector2(Random.Range(direction.x - directionChangeValue, direction.x + directionChangeValue), Random.Range(direction.y - directionChangeValue, direction.y + directionChangeValue));
            c.CandyMovementBegin(pos, _direction);
            _deActiveCandies.Remove(c);
            _activeCandies.Add(c);
        }
    }

    public void DeactivateCandy(Candy c)
    {
        c.gameObject.SetActive(false);
        c.transform.localPosition = initialPosition;
        _activeCandies.Remove(c);
        _deActiveCandies.Add(c);
    }

    public void ReturnAll()
    {
        // Walks backwards because DeactivateCandy removes each candy from _activeCandies.
        for(int i = _activeCandies.Count - 1; i >= 0; i--)
        {
            DeactivateCandy(_activeCandies[i]);
        }
    }
}
