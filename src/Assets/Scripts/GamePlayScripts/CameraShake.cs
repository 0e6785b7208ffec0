/*
 * Shakes the camera around a target for a short time, as a coroutine the caller has to start.
 */
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private static CameraShake _instance;
    public static CameraShake Instance { get => _instance; }

    [HideInInspector]
    public bool isShaking;

    public Transform Target;

    private float shake = 0.1f;
    private float shakeAmount = 0.15f;
    private float decreaseFactor = 1.0f;

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Each frame places the camera at Target plus a random offset of up to 0.15 units, at z of
    /// -10. shake counts down from 0.1 by deltaTime, so the shake lasts about 0.1 seconds, then it
    /// is reset for the next call.
    /// </summary>
    public IEnumerator Shake()
    {
        isShaking = true;
        yield return new WaitUntil(() =>
        {
            if(shake > 0)
            {
                Vector3 pos = Random.insideUnitSphere * this.shakeAmount;

                transform.localPosition = new Vector3(
                    (Target.position.x + pos.x),
                     (Target.position.y + pos.y),
                     -10);

                shake -= Time.deltaTime * decreaseFactor;

                return false;
            }
            else
            {
                isShaking = false;
                shake = 0.1f;
                return true;
            }
        });
    }
}
