using UnityEngine;
using Firebase.Messaging;

public class FirebaseController {
    public string fireBaseTokenID {
        get;
        set;
    }

    public FirebaseController()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }
        
    public void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    // トークン受信時に呼ばれるイベント
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        fireBaseTokenID = token.Token;
    }

    // メッセージ受信時に呼ばれるイベント
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
    }
    
    public void SwitchPushNotification() 
    {
        int PushNotify = SaveData.GetInt("PushNotify", 1);
        bool switchIOS = (PushNotify == 0) ? false : true;
    
#if UNITY_IOS && !UNITY_EDITOR

        if( switchIOS )
        {
            Firebase.SwitchPushNotificationDllIOSCorrespondence.StartNotification();
        }
        else
        {
            Firebase.SwitchPushNotificationDllIOSCorrespondence.StopNotification();
        }
#elif UNITY_ANDROID && !UNITY_EDITOR

        if( switchIOS )
        {
            OpenFirebase();
        }
        else
        {
            CloseFirebase();
        }

#else
        // エディタ上の場合

#endif
    }

    // ここからは Android専用メソッド

    public void CloseFirebase()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("jp.caltenex.hiradan.mainactivity.MainUnityActivity"))
        {
            jc.CallStatic("CloseFirebase");
        }

    }

    public void OpenFirebase()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("jp.caltenex.hiradan.mainactivity.MainUnityActivity"))
        {
            jc.CallStatic("OpenFirebase");
        }

    }

}
