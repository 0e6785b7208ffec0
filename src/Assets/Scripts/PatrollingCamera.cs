/*
 * Moves the camera around the play area while isPatrolling is set, at 5 units per second toward
 * random targets inside a circle whose radius is GameManager's CurrentLivingAreaSize, with z kept
 * at -10. A new target is drawn when the camera nears its target, reaches the area's radius from
 * the origin, or no players remain; once the area is 50 or less the target becomes finalPos.
 * Patrolling ends when the area is 10 or less and the camera is at finalPos, or when interrupt is
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PatrollingCamera : MonoBehaviour {
    
    private static PatrollingCamera _instance;

    [HideInInspector]
    public bool interrupt = false;
    public bool isPatrolling = false;
    private Vector3 targetPos;
    private Vector3 finalPos = new Vector3(0, 0, -10);
    public static PatrollingCamera Instance {
        get { return _instance; }
    }

    private void Awake() {
        _instance = this; 
    }
    
    private void Update()
    {
        if (isPatrolling)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition,targetPos,5*Time.deltaTime);
           
            // Example: with an area of 120 a target is drawn anywhere within 120 units of the
            // origin; at 50 or below nothing is drawn here and the check below pins the target to
            // finalPos.
            if (GameMath.DistanceCalculate(transform.localPosition, targetPos) < 1f || GameMath.DistanceCalculate(transform.localPosition, Vector3.zero) >= GameManager.Instance.CurrentLivingAreaSize || GameManager.Instance.PlayerCount == 0)
            {
                if (GameManager.Instance.CurrentLivingAreaSize > 50)
                {
                    targetPos = Random.insideUnitCircle * GameManager.Instance.CurrentLivingAreaSize;
                    targetPos = new Vector3(targetPos.x, targetPos.y, -10);
                }
                
            }
            if(GameManager.Instance.CurrentLivingAreaSize <= 50){
                targetPos = finalPos;
            }
            if (GameManager.Instance.CurrentLivingAreaSize <= 10f  && transform.position == finalPos || interrupt)
            {
                interrupt = false;
                isPatrolling = false;
            }
        }
    }

    /// <summary>
    /// Runs the same per-frame steps as Update inside a WaitUntil predicate, which is evaluated
    /// once per frame until it returns true, then clears both flags.
    /// </summary>
    private IEnumerator Patrol(){
        isPatrolling = true;
        targetPos = Random.insideUnitCircle * GameManager.Instance.CurrentLivingAreaSize;
        targetPos = new Vector3(targetPos.x, targetPos.y, -10);
        yield return new WaitUntil(() =>
        {
            
            transform.localPosition = Vector3.MoveTowards(transform.localPosition,targetPos,5*Time.deltaTime);
           
            if (GameMath.DistanceCalculate(transform.localPosition, targetPos) < 1f || GameMath.DistanceCalculate(transform.localPosition, Vector3.zero) >= GameManager.Instance.CurrentLivingAreaSize || GameManager.Instance.PlayerCount == 0)
            {
                if (GameManager.Instance.CurrentLivingAreaSize > 50)
                {
                    targetPos = Random.insideUnitCircle * GameManager.Instance.CurrentLivingAreaSize;
                    targetPos = new Vector3(targetPos.x, targetPos.y, -10);
                }
                
            }
            if(GameManager.Instance.CurrentLivingAreaSize <= 50){
                targetPos = finalPos;
            }
            if (GameManager.Instance.CurrentLivingAreaSize <= 10f  && transform.position == finalPos || interrupt)
            {
                return true;
            }
            return false;
        });
        interrupt = false;
        isPatrolling = false;
    }

    /// <summary>
    /// Only sets the flag, so the first leg heads to whatever targetPos already holds, Vector3.zero
    /// before any target was drawn.
    /// </summary>
    public void StartCamPatrol(){
        
        isPatrolling = true;
    }

    public void StopCamPatrol(){
        isPatrolling = false;
    }
}
