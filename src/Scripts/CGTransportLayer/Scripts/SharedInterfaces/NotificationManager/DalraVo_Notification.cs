using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Groups the permission, push subscription and email subscription states in one snapshot.
    /// </summary>
    public class CGOSPermissionSubscriptionState
    {
        public CGOSPermissionState permissionStatus;
        public CGOSSubscriptionState subscriptionStatus;
        public CGOSEmailSubscriptionState emailSubscriptionStatus;
    }

    /// <summary>
    /// hasPrompted records whether the user has already been asked, and status holds the resulting
    /// permission.
    /// </summary>
    public class CGOSPermissionState
    {
        public bool hasPrompted;
        public CGOSNotificationPermission status;
    }

    /// <summary>
    /// userSubscriptionSetting and subscribed are separate flags and are not derived from each
    /// other here.
    /// </summary>
    public class CGOSSubscriptionState
    {
        public bool userSubscriptionSetting;
        public string userId;
        public string pushToken;
        public bool subscribed;
    }

    public class CGOSEmailSubscriptionState
    {
        public string emailUserId;
        public string emailAddress;
        public bool subscribed;
    }

    /// <summary>
    /// Describes one received notification: whether the app was in focus, how it was displayed, and
    /// its payload.
    /// </summary>
    public class CGOSNotification
    {
        public bool isAppInFocus;
        public bool shown;
        public bool silentNotification;
        public int androidNotificationId;
        public CGOSNotification.DisplayType displayType;
        public CGOSNotificationPayload payload;

        /// <summary>
        /// Values are explicit, so reordering the members does not change their numbers.
        /// </summary>
        public enum DisplayType
        {
            Notification = 0,
            InAppAlert = 1,
            None = 2
        }
    }

    public class CGOSNotificationPayload
    {
        /** Always included <b>unless</b> it's an internal notification for updating a user's device information. */
        public string notificationID;
        /** Notification sound filename to play instead of the default. */
        public string sound;
        /** Notification title. */
        public string title;
        /** Notification body. */
        public string body;
        /** Notification subtitle (iOS 10+ only) */
        public string subtitle;
        /** Launch URL to open when the user taps on the notification. */
        public string launchURL;
        /** Custom key/value data set on the notification. */
        public Dictionary<string, object> additionalData;
        /** Custom buttons set on the notification. */
        public Dictionary<string, object> actionButtons;
        /** iOS 10+ Only: Set to true to enable Notification Service Extension to be executed even if the payload does not include "mutable-content:true". */
        public bool contentAvailable;
        /** iOS Badge count for the notification. When opened, the value of this property will be added to the current badge count and displayed on the icon. For example, if the current badge count is 14 and this property is set to either 2 or -2, after the notification has been opened, the badge count would be set to 16 and 12 respectively. */
        public int badge;
        /** The name of the icon in an Android project's res/drawable folder to display on the left side of the notification. */
        public string smallIcon;
        /** The icon to display in the notification drawer for an Android app. The icon is looked for in an Android project's res/drawable folder. */
        public string largeIcon;
        /** The image to display as the content of the notification when viewing the content in the notification drawer on Android. In other words, how to display in expanded form. */
        public string bigPicture;
        /** Used to tint the small icon on Android. Format: ARGB. */
        public string smallIconAccentColor;
        /** Used to display a custom color LED on the Android device that received the notification. Support for notification LED color depends on the hardware. Format: RGB with lower case hex values. Example: Red would be "ff0000". */
        public string ledColor;
        /** Android: You can set a notification group to have multiple notification under a collapsed view instead of having one notification per message in the notification tray, you set this field to a string that will be used to identify a group. */
        public string groupKey;
        /** Android: When notifications are grouped using group_key, if the group_message field is included in the notification payload, a summary message will be displayed when the group is collapsed.<br />Example: If the shirt beer is the group_key, a good group_message might be: "You have $[notif_count] new messages."<br />Example message: "You have 3 new messages about beer." <br />Android only. */
        public string groupMessage;
        /** Override the project number (otherwise set from Android IntitializationBuilder) which is used in FCM/GCM. */
        public string fromProjectNumber;

        /// <summary>
        /// Defaults to 1 when a payload does not set it. All other fields default to null, false or
        /// 0.
        /// </summary>
        public int lockScreenVisibility = 1;
    }

    /// <summary>
    /// Pairs the user's action with the notification it came from.
    /// </summary>
    public class CGOSNotificationOpenedResult
    {
        public CGOSNotificationAction action;
        public CGOSNotification notification;
    }

    public class CGOSNotificationAction
    {
        public string actionID;
        public CGOSNotificationAction.ActionType type;

        /// <summary>
        /// Values are explicit, so reordering the members does not change their numbers.
        /// </summary>
        public enum ActionType
        {
            Opened = 0,
            ActionTaken = 1
        }
    }
}
