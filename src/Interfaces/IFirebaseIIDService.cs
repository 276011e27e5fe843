namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// The push notification token of this device.
    /// </summary>
    public interface IFirebaseIIDService
    {
        string GetToken();

        void RefrescarTokenPushNotification();
    }
}
