// Stand-in for the Plugin.FirebasePushNotification package: the push service's token refresh, which the phone raises.
using System;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        // The phone calls this when the push service hands it a new token.
        public void RefreshToken(string token) => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
    }
}
