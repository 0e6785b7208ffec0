using System;
using UnityEngine;

// One entry of NotificationSystem.Notifications, found by its type; PushNotification fills in the texts and the icon.
[Serializable]
public class Notification
{
    public NotificationType _type;
    public Sprite _image;
    public string _messageStatic;
    public string _messageDynamic;
    public int _fontSize;
}
