/*
 * Plays a pop-up for collected power-ups, reached through the static Instance. ShowPowerUp appends
 * a type to a pending list, and Update starts the PowerUps coroutine whenever the list is
 * non-empty and nothing is playing. Each run shows the icon and message for the first pending
 * type, folds every pending entry of that type into one pop-up with a count, and after 1.5 seconds
 * hides the canvas and reports the type and count through onComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpAnimScript : MonoBehaviour
{
    private static PowerUpAnimScript _instance;
    public Action<PowerUpType, int> onComplete;

    public RectTransform PowerUpIcon;
    public TextMeshProUGUI PowerUpDescription;
    public TextMeshProUGUI PowerUpCount;
    public Animator PowerUpAnimController;
    public CanvasGroup _canvas;
    public PowerUpsIcons[] powerUpIcons;


    private Dictionary<PowerUpType, PowerUpsIcons> powerUpIconMap = new Dictionary<PowerUpType, PowerUpsIcons>();
    private List<PowerUpType> _powerUpsQueue = new List<PowerUpType>();
    private bool isAnimationPlaying = false;
    public static PowerUpAnimScript Instance
    {
        get { return _instance; }
    }

    private void FireOnComplete(PowerUpType p, int c)
    {
        if (onComplete != null)
        {
            onComplete(p, c);
        }
    }
    private void Awake()
    {
        _instance = this;
        if (powerUpIcons.Length > 0)
        {
            foreach (var icon in powerUpIcons)
            {
                // When several icon entries share a type, the first in the array is kept.
                if (!powerUpIconMap.ContainsKey(icon.Type))
                {
                    powerUpIconMap.Add(icon.Type, icon);
                }
            }
        }
    }

    private void OnEnable()
    {
        PowerUpAnimController.SetBool("isPlaying", true);
        PowerUpIcon.gameObject.SetActive(true);
        PowerUpDescription.gameObject.SetActive(true);
        
        _canvas.alpha = 0;
    }

    private void OnDisable()
    {
        PowerUpAnimController.Play("TakePowerUpAnim", 0, 0f);
        PowerUpAnimController.SetBool("isPlaying", false);
        _powerUpsQueue = new List<PowerUpType>();
        isAnimationPlaying = false;
        _canvas.alpha = 0;
      
        
    }

    private void Update()
    {
        if (_powerUpsQueue.Count > 0 && !isAnimationPlaying)
        
            StartCoroutine(PowerUps());
        
    }

    public void ShowPowerUp(PowerUpType p)
    {
        _powerUpsQueue.Add(p);
    }

    private IEnumerator PowerUps()
    {
        PowerUpAnimController.SetBool("isPlaying", true);
        isAnimationPlaying = true;

        PowerUpType p = _powerUpsQueue.First();
        _canvas.alpha = 1;

        // The indexer throws KeyNotFoundException when no icon entry was given for the type.
        PowerUpIcon.GetComponent<Image>().sprite = powerUpIconMap[p].Icon;
        PowerUpDescription.text = powerUpIconMap[p].Message;
        
        int count = _powerUpsQueue.Count(x => x == p);
        
        PowerUpCount.text = count.ToString();
        
        PowerUpAnimController.Play("TakePowerUpAnim", 0, 0f);

        // The matches are copied with ToList first because removing from the list while
        // enumerating the lazy Where would throw; each Remove drops one match. Example: pending A,
        // B, A gives one A pop-up with count 2 and leaves B.
        var list = _powerUpsQueue.Where(x => x == p).ToList();
        foreach (var x in list)
        {
            _powerUpsQueue.Remove(x);
        }

        yield return new WaitForSeconds(1.5f);
        _canvas.alpha = 0;
        isAnimationPlaying = false;
        PowerUpAnimController.SetBool("isPlaying", false);
        FireOnComplete(p, count);
    }
}
