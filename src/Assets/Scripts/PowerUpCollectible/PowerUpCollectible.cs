/*
 * A pooled pickup on the map that is either a box or a bubble. Initialize places it and records
 * its two kinds: a box shows boxVisual, and a bubble shows the icon from powerUpBubbleDataStore.
 * Collect returns a box to PowerUpPool at once. A bubble first plays Splash and goes back only
 * when that clip calls OnSplashAnimEnd.
 */
using UnityEngine;

public class PowerUpCollectible : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Rigidbody2D rigidbody;
    [SerializeField]
    private SpriteRenderer iconSpriteRenderer;
    [SerializeField]
    private Sprite boxVisual;
    [SerializeField]
    private PowerUpBubbleDataStore powerUpBubbleDataStore;
    [SerializeField]
    private Animator animator;

    private PowerUpType powerUpType;
    private PowerUpCollectibleType powerUpCollectibleType;

    public Rigidbody2D Rigidbody => rigidbody;
    public PowerUpType PowerUpType => powerUpType;
    public PowerUpCollectibleType PowerUpCollectibleType => powerUpCollectibleType;

    public void Initialize(Vector3 pos, PowerUpCollectibleType powerUpCollectibleType, PowerUpType powerUpType)
    {
        transform.localPosition = pos;

        if (powerUpCollectibleType == PowerUpCollectibleType.Box)
        {
            spriteRenderer.sprite = boxVisual;
            this.powerUpCollectibleType = powerUpCollectibleType;
            this.powerUpType = powerUpType;
            PlayAnimation("Box");
        }
        else
        {
            this.powerUpCollectibleType = powerUpCollectibleType;
            this.powerUpType = powerUpType;
            iconSpriteRenderer.sprite = powerUpBubbleDataStore.GetVisual(powerUpType);
            PlayAnimation("Spawn");
        }
    }

    public void Collect()
    {
        if (powerUpCollectibleType == PowerUpCollectibleType.Box)
        {
            PowerUpPool.Instance.ReturnItem(this);
        }
        else
        {
            PlayAnimation("Splash");
        }
    }

    #region AnimatorEvents
    /// <summary>
    /// Animation event at the end of Splash, and the only path here that returns a collected bubble
    /// to the pool.
    /// </summary>
    public void OnSplashAnimEnd()
    {
        PowerUpPool.Instance.ReturnItem(this);
    }

    /// <summary>
    /// Animation event that turns the animator off; PlayAnimation turns it back on before each
    /// clip.
    /// </summary>
    public void OnCloseAnimator()
    {
        animator.enabled = false;
    }

    void PlayAnimation(string animName)
    {
        animator.enabled = true;
        // Restarts the clip on layer 0 from normalized time 0, even if that clip is already
        // playing.
        animator.Play(animName, 0, 0f);
    }
    #endregion
}
