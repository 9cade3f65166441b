/*
 * Declares two native functions, bound through __Internal for iOS builds, that start and stop push
 * notifications.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Firebase
{
    public class SwitchPushNotificationDllIOSCorrespondence
    {
        [DllImport ("__Internal")]
        public static extern void  StopNotification();

        [DllImport ("__Internal")]
        public static extern void  StartNotification();

    }

} // namespace Firebase
