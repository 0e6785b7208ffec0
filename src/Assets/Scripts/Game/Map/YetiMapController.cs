/*
 * Shows one marker per yeti on a map view. Start creates a hidden marker for every yeti in
 * YetiManager's pool. On each game start, event play places markers on the current field yetis
 * with random rotations, and otherwise all markers are hidden off-screen. Marker i follows the
 * yeti at field index i.
 */
using System.Collections.Generic;
using UnityEngine;

public class YetiMapController : MonoBehaviour
{
    public GameObject YetiSignature;
    private List<Transform> initializedSigantures = new List<Transform>();

    private void OnEnable()
    {
        GameManager.OnGameStart += GameInit;
    }
    private void OnDisable()
    {
        GameManager.OnGameStart -= GameInit;
    }

    private void Start()
    {
        CreateYeti();
    }

    private void GameInit()
    {
        
        if (GameManager.Instance.isEventPlayActive)
        {
            transform.localPosition = Vector2.zero;
            // Builds markers here if none exist yet, so placement does not depend on Start having
            // run first.
            if (initializedSigantures.Count == 0)
                CreateYeti();

            if (initializedSigantures.Count > 0)
            {
                // The field count must not exceed the marker count, which came from the pool size
                // when the markers were built.
                int count = YetiManager.Instance.yetiCountOnField;
                for (int i = 0; i < count; i++)
                {
                    initializedSigantures[i].localPosition = YetiManager.Instance.GetYetiFromField(i).position;
                    // The int overload of Random.Range yields a whole angle from 0 to 359.
                    initializedSigantures[i].rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                    initializedSigantures[i].gameObject.SetActive(true);
                }
            }
        }
        else
            SetInitialState();
    }

    private void CreateYeti()
    {
        int yetiCount = YetiManager.Instance.GetItemCount();
        for (int i = 0; i < yetiCount; i++)
        {
            CreateSignatureObject();
        }
    }

    void CreateSignatureObject()
    {
        Transform obj = Instantiate(YetiSignature, Vector3.zero, Quaternion.identity).transform;
        obj.parent = transform;
        obj.gameObject.SetActive(false);
        initializedSigantures.Add(obj);
    }

    private void SetInitialState()
    {
        for (int i = 0; i < initializedSigantures.Count; i++)
        {
            initializedSigantures[i].localPosition = Utilities.v3_one * -2000;
            initializedSigantures[i].gameObject.SetActive(false);
        }
    }
}
