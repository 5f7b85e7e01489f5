/*
 * Keeps one notification component alive across scenes that subscribes to Firebase messaging token
 * and message events and logs each one. With Debug set, it also shows a text panel and appends the
 * token or the message sender to it.
 */
using Firebase.Messaging;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationHandler : MonoBehaviour
{
    public static NotificationHandler Main;

    /// <summary>
    /// This field hides UnityEngine.Debug inside the class, which is why logging spells out
    /// UnityEngine.Debug in full.
    /// </summary>
    public bool Debug;
    public Text TextField;

    public void Start()
    {
        if (Main == null)
        {
            Main = this;
            DontDestroyOnLoad(this.gameObject);

            //subscribe to the event
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            if (Debug)
                TextField.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    //handle the event 
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.Log("Received Registration Token");
        if (Debug)
            TextField.text += String.Format("Token: {0}", token.Token);
    }
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        UnityEngine.Debug.Log("Received a new message from: " + e.Message.From);
        if (Debug)
            TextField.text += String.Format("Message: {0}", e.Message.From);
    }


}
