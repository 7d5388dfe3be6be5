// Stand-in for the OneSignal push notification SDK: it does nothing.
public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static OSInFocusDisplayOption inFocusDisplayType;

    public class UnityBuilder
    {
        /// <summary>
        /// Drops the delegate; the SDK calls it when a notification opens.
        /// </summary>
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) { return this; }
        public void EndInit() { }
    }

    public static UnityBuilder StartInit(string appID) { return new UnityBuilder(); }

    public static void SyncHashedEmail(string email) { }
}
