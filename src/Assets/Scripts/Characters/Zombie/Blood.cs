/*
 * Moves one pooled blood sprite for a short burst and then hands it back to BloodPool. BloodPool
 * calls BloodMovementBegin, Update slides the sprite along a unit direction for lifeTime seconds,
 * and BloodMovementEnd parks it at a distant fixed position and calls BloodPool.DeactivateBlood.
 * The isMovementActive flag gates both calls, so a second begin or end while already in that state
 * does nothing.
 */
using UnityEngine;

public  class Blood : MonoBehaviour
{
    private bool isMovementActive;
    private Vector2 initialPos = new Vector2(1000,1000);
    
    private float speed = 10f;
    private float lifeTime = 0.25f;
    float beginTime = 0;
    
    private Vector3 _direction  =  Vector2.zero;

     void Update()
     {
         if (isMovementActive)
         {
             if (Time.time - beginTime < lifeTime)
             {
                 // With speed 10 and lifeTime 0.25 the sprite travels about 2.5 units in total,
                 // whatever the frame rate, because each step is scaled by deltaTime.
                 base.transform.localPosition += _direction * speed * Time.deltaTime;
             }
             else
             {
                 BloodMovementEnd();
             }
         }
     }

    public    void BloodMovementBegin(Vector2 beginPos, Vector2 direction)
    {
        if (!isMovementActive)
        {
            isMovementActive = true;
            transform.localPosition = beginPos;

            // The 2f argument selects the float overload, so the uniform scale falls anywhere from
            // 1 to 2 rather than being an integer.
            float random = Random.Range(1,2f);
            transform.localScale = new Vector3(random,random,1f);
            
            // Normalizing means only the angle of the jittered direction matters. A zero vector
            // stays zero, so that sprite stays where it spawned.
            _direction = direction.normalized;
            beginTime = Time.time;
        }
        
    }

    public    void BloodMovementEnd()
    {
        if (isMovementActive)
        {
            isMovementActive = false;
            transform.localPosition = initialPos;
            
            BloodPool.Instance.DeactivateBlood(this);

            beginTime = 0;
        }


    }
}
