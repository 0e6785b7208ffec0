/*
 * Shows queued pop-up notifications one at a time on a single animated panel, reached through the
 * static Instance. Each PushNotification overload takes the template Notification for a type from
 * the Notifications list, fills in what it was given, activates the panel and queues the entry.
 * Update starts NotificationAnimation for the next entry whenever nothing is playing, and
 * deactivates the panel once the queue is empty and the last pop-up has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotificationSystem : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so Instance is null until a copy has woken.
    /// </summary>
    private static NotificationSystem _instance;
    public Animator NotificationAnimController;
    public Image NotificationIcon;
    public TextMeshProUGUI NotificationStaticText;
    public Text NotificationDynamicText;
    public List<Notification> Notifications;

    private Queue<Notification> _notificationQueue = new Queue<Notification>();

    private bool isAnimationPlaying = false;

    public static NotificationSystem Instance {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this; 
    }

    private void OnEnable()
    {
        NotificationAnimController.SetBool("isPlaying", true);
    }

    private void OnDisable()
    { 
        NotificationAnimController.SetBool("isPlaying", false);
        // When the object is deactivated its coroutines stop, so the flag is cleared here;
        // otherwise a stopped coroutine would leave isAnimationPlaying true and no later entry
        // would ever be shown.
        _notificationQueue = new Queue<Notification>();
        this.isAnimationPlaying = false;
    }

    private void Update()
    {
        if (_notificationQueue.Count > 0 && !isAnimationPlaying)
            StartCoroutine(NotificationAnimation());

        // StartCoroutine runs the coroutine up to its first yield at once, so a pop-up started
        // above has already set isAnimationPlaying and the panel is not hidden under it.
        if (_notificationQueue.Count == 0 && !isAnimationPlaying)
            gameObject.SetActive(false);
    }

    private Notification GetNotification(NotificationType _type)
    {
        // Single throws if no entry, or more than one, has the requested type.
        return Notifications.Single(n => n._type == _type);
    }
    
    public void PushNotification(NotificationType _type)
    {
        gameObject.SetActive(true);
        Notification notification = GetNotification(_type);
        // Overloads without an icon use size 25 and those with one use 30; fields an overload does
        // not set keep the values the entry already holds.
        notification._fontSize = 25;
        _notificationQueue.Enqueue(notification);
    }
    
    public void PushNotification(NotificationType _type, string _name)
    {
        gameObject.SetActive(true);
        Notification notification = GetNotification(_type);
        notification._messageDynamic = _name;
        notification._fontSize = 25;
        _notificationQueue.Enqueue(notification);
    }
    
    public void PushNotification(NotificationType _type ,string _name, Sprite _icon)
    {
        gameObject.SetActive(true);
        Notification notification = GetNotification(_type);
        notification._image = _icon;
        notification._messageDynamic = _name;
        notification._fontSize = 30;
        _notificationQueue.Enqueue(notification);
    }
    
    public void PushNotification(NotificationType _type, string _name, Sprite _icon, string _staticText)
    {
        gameObject.SetActive(true);
        Notification notification = GetNotification(_type);
        notification._image = _icon;
        notification._messageDynamic = _name;
        notification._messageStatic = _staticText;
        notification._fontSize = 30;
        _notificationQueue.Enqueue(notification);
    }
    //coroutine
    private IEnumerator NotificationAnimation()
    {
    
        isAnimationPlaying = true;
      
        
        Notification pushedNotification = _notificationQueue.Dequeue();
        
        NotificationIcon.sprite = pushedNotification._image;
        NotificationDynamicText.fontSize = pushedNotification._fontSize;
        NotificationStaticText.text = pushedNotification._messageStatic;
        NotificationDynamicText.text = pushedNotification._messageDynamic;
        
        NotificationAnimController.Play("NotificationPopupAnim", -1,0f);
        // Each pop-up holds the panel for 1.55 seconds before Update can start the next entry.
        yield return new WaitForSeconds(1.55f);
        
        isAnimationPlaying = false;
    }
}
