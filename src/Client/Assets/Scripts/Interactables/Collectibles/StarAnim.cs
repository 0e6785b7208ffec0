/*
 * Moves a collectible star along a curved path from a start point to an end point, then plays its
 * vanish animation and marks it completed. SetPositions places the star, picks a random arc offset
 * and turns motion on. Update then slerps the star toward the end each frame, and within 1.5 units
 * it starts a coroutine once. That coroutine plays "CollectibleStarDie", waits for its length,
 * then deactivates the star and sets isCompleted. OnDisable and StopStarAnim clear the running
 * state.
 */
using System.Collections;
using UnityEngine;

public class StarAnim : MonoBehaviour
{
    public bool isAnimationActive;
    public bool isCompleted;
    public Animator StarAnimController;

    private Vector3 _endPos;

    private bool isAnimationPlaying;
    WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    /// <summary>
    /// Vertical offset of the arc's pivot below the midpoint. A positive value bows the path upward
    /// and a negative one bows it downward; SetPositions replaces it.
    /// </summary>
    float r = 20;

    /// <summary>
    /// Restores scale 1 and opaque white so the next use starts from those values, and clears both
    /// flags so Update stops moving the star.
    /// </summary>
    private void OnDisable()
    {
        gameObject.SetActive(false);
        isAnimationActive = false;
        GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
        isAnimationPlaying = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isAnimationActive)
        {
            // The pivot is recomputed from the current position every frame, so it drifts as the
            // star moves.
            Vector3 center = (transform.position + _endPos) * 0.5f;
            center -= new Vector3(0, r, 0);
            Vector3 riseRelCenter = transform.position - center;
            Vector3 setRelCenter = _endPos - center;
            // A fraction of 4*deltaTime (about 0.067 at 60 fps) covers part of the remaining arc
            // each frame, so the star nears the end without landing on it exactly; the 1.5
            // distance check below handles that.
            transform.position = Vector3.Slerp(riseRelCenter, setRelCenter, 4 * Time.deltaTime);
            transform.position += center;

            // Update keeps running during the die animation, so this flag keeps the coroutine from
            // starting again every frame.
            if (GameMath.DistanceCalculate(transform.position, _endPos) <= 1.5f && !isAnimationPlaying)
            {
                StartCoroutine(StarAnimation());
            }
        }
    }

    public void SetPositions(Vector3 startPos, Vector3 endPos)
    {
        transform.position = startPos;
        _endPos = endPos;

        // The integer Range excludes its max, so this is a 50/50 choice between bowing up and
        // bowing down.
        int i = Random.Range(0, 2);
        if (i == 0)
        {
            r = Random.Range(20f, 80f);
        }
        else
        {
            r = Random.Range(-20f, -80f);
        }

        isAnimationActive = true;
    }


    public void StopStarAnim()
    {
        gameObject.SetActive(false);
        isAnimationActive = false;
        isCompleted = false;
        transform.position = Vector3.zero;
    }

    IEnumerator StarAnimation()
    {
        isAnimationPlaying = true;
        StarAnimController.Play("CollectibleStarDie", -1, 0);
        // Waits one frame so the state info below reports the newly played state's length.
        yield return wfef;
        yield return new WaitForSeconds(StarAnimController.GetCurrentAnimatorStateInfo(0).length);
        gameObject.SetActive(false);
        isAnimationActive = false;
        isCompleted = true;
        isAnimationPlaying = false;
    }
}
