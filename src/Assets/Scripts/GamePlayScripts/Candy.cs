/*
 * Moves a pooled candy in a straight line for a short time after it is launched.
 */
using UnityEngine;

public class Candy : MonoBehaviour
{
    private bool isMovementActive;

    private float speed = 7f;
    private float beginTime;
    private float lifeTime = 0.6f;

    private Vector3 _direction = Vector2.zero;

    private void Update()
    {
        // Motion stops after 0.6 seconds at 7 units per second, about 4.2 units, but the candy
        // stays active.
        if(isMovementActive && (Time.time - beginTime) < lifeTime)
            transform.localPosition += _direction * speed * Time.deltaTime;
    }

    private void OnDisable()
    {
        isMovementActive = false;
    }

    public void CandyMovementBegin(Vector2 beginPos, Vector2 direction)
    {
        // A launch while already moving is ignored; OnDisable clears the flag so a pooled candy
        // can be launched again.
        if(!isMovementActive)
        {
            isMovementActive = true;
            transform.localPosition = beginPos;
            transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
            _direction = direction.normalized;
            beginTime = Time.time;
        }
    }
}
