/*
 * Shows a hit overlay by setting the alpha of DamagedImage. IncreaseDamage raises the alpha and
 * stamps the hit time. Once a second passes with no new hit while the player lives, Update starts
 * DecreaseDamage to fade the alpha out. A new hit sets isDamaged, which ends a running fade at its
 * next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DamageScreen : MonoBehaviour
{
    private static DamageScreen _instance;

    public static DamageScreen Instance => _instance;

    public Image DamagedImage;

    private float DamageAmount = .001f;
    private float _currentDamageAmount = 0f;
    private float _maxDamageAmount = .8f;
    private float _initialDamageAmount = .4f;

    private float damageStartTime;
    private float delay = 1f;
    private bool isDamaged = false;
    private WaitForSeconds wfs = new WaitForSeconds(.05f);

    void Awake()
    {
        _instance = this;
        DamagedImage.color = new Color(1, 1, 1, 0);
    }

    void Update()
    {
        // Clearing isDamaged below lets only one fade start per burst of hits.
        if (GameManager.Instance.playerCharacter.IsAlive)
            if (Time.time - damageStartTime > delay)
                if (isDamaged)
                {
                    isDamaged = false;
                    StartCoroutine(DecreaseDamage());
                }
    }

    public void IncreaseDamage(int damage)
    {
        isDamaged = true;
        damageStartTime = Time.time;

        if (_currentDamageAmount < _maxDamageAmount)
        {
            // The first hit jumps to 0.4 plus the scaled damage, and later hits add to it: damage
            // 50 from 0 gives 0.45, and another 50 gives 0.5. Adding stops once alpha has reached
            // 0.8.
            if (_currentDamageAmount < _initialDamageAmount)
                _currentDamageAmount = _initialDamageAmount + DamageAmount * damage;
            else
                _currentDamageAmount += DamageAmount * damage;
        }

        DamagedImage.color = new Color(1, 1, 1, _currentDamageAmount);
    }

    public void ResetDamageScreen()
    {
        isDamaged = false;
        _currentDamageAmount = 0f;
        DamagedImage.color = new Color(1, 1, 1, _currentDamageAmount);
    }

    IEnumerator DecreaseDamage()
    {
        while (true)
        {
            // The alpha drops 0.02 every 0.05 s, so 0.45 fades out in about 23 steps.
            _currentDamageAmount -= .02f;
            DamagedImage.color = new Color(1, 1, 1, _currentDamageAmount);
            if (_currentDamageAmount < 0 || isDamaged)
                yield break;
            yield return wfs;
        }
    }
}
