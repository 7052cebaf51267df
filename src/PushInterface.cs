/*
 * Listens to Firebase Messaging for the registration token and incoming notifications, and to
 * Firebase Invites for invitations and deep links. Notifications join a queue, and FixedUpdate
 * animates only the head entry as a banner. QUEUE fills the texts, OPENING slides the banner from
 * closeSwitch to openSwitch over 0.6 s, WAITING holds it for 5 s, and CLOSING slides it back and
 * removes it so the next entry starts. The static status becomes READY when a token arrives or 3 s
 * after Start. SendInvite builds a localized invite whose deep link carries the level id and user
 * name, and received deep links are stored in urlScheme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Messaging;
using Firebase.Invites;
using System.Threading.Tasks;
using System;

public class PushInterface : MonoBehaviour
{
    private bool debug = false;

    public static PushInterface instance;

    public enum STATUS { WAITING, READY };
    /// <summary>
    /// Stays WAITING until a token arrives or the token timeout passes.
    /// </summary>
    public static STATUS status = STATUS.WAITING;

    /// <summary>
    /// Stays empty when the timeout makes status READY before any token arrives.
    /// </summary>
    public static string pushToken = string.Empty;
    public static string urlScheme= string.Empty;

    public RectTransform dialogPosition;
    public Text dialogTitle;
    public Text dialogTextWithTitle;
    public Text dialogText;
    /// <summary>
    /// Anchored Y positions of the banner when hidden and when shown.
    /// </summary>
    public float closeSwitch = 0.0f;
    public float openSwitch;
    enum PUSH_STATUS { QUEUE, OPENING, WAITING, CLOSING };
    const float speed = 0.2f;
    /// <summary>
    /// Seconds the banner stays fully open.
    /// </summary>
    const float delayOpen = 5.0f;
    /// <summary>
    /// Seconds each slide, in or out, takes.
    /// </summary>
    const float delayOpening = 0.6f;

    List<WaitingPush> pushList = new List<WaitingPush>();

    /// <summary>
    /// Time marks the start of the current phase and is reset at each state change.
    /// </summary>
    class WaitingPush
    {
        public PUSH_STATUS status;
        public float time;
        public string title;
        public string texte;
    }

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Not a null singleton!");
        }
        instance = this;

        // Messaging handlers are attached in Awake, while the invite handlers wait until Start.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    public void Start()
    {
        FirebaseInvites.InviteReceived += OnInviteReceived;
        FirebaseInvites.InviteNotReceived += OnInviteNotReceived;
        FirebaseInvites.ErrorReceived += OnErrorReceived;

        // After 3 s without a token, FixedUpdate marks the status READY anyway.
        timeOutGetPushToken = Time.time + 3.0f;
    }

    /// <summary>
    /// MaxValue keeps the timeout from firing before Start sets a real deadline.
    /// </summary>
    public float timeOutGetPushToken = float.MaxValue;

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        if (debug == true)
        {
            UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
        }
        pushToken = token.Token;

        status = STATUS.READY;
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        if (e.Message == null)
        {
            Debug.Log("e.Message NULL");
            return;
        }

        if (debug == true)
        {
            Debug.Log("Data.Count '" + e.Message.Data.Count+"'");

            foreach (KeyValuePair<string, string> kvp in e.Message.Data)
            {
                Debug.Log("Dictionary[" + kvp.Key + "]=" + kvp.Value);
            }
        }

        // Data-only messages without a Notification never produce a banner.
        if (e.Message.Notification == null)
        {
            Debug.Log("e.Message.Notification NULL");
            return;
        }

        if (debug == true)
        {
            Debug.Log("Received a new message Title : " + e.Message.Notification.Title);
            Debug.Log("Received a new message Body : " + e.Message.Notification.Body);
        }

        string title = e.Message.Notification.Title;
        string texte = e.Message.Notification.Body;
        AddPush(title, texte);
    }

    public void AddPush(string title, string texte)
    {
        WaitingPush push = new WaitingPush();

        push.status = PUSH_STATUS.QUEUE;
        push.title = title;
        push.texte = texte;
        // This time is replaced when the entry reaches the head and leaves QUEUE.
        push.time = Time.time;

        pushList.Add(push);
        if (debug == true)
        {
            Debug.Log("PUSH '" + title + "' = " + texte);
        }
    }

    /// <summary>
    /// With no title, the banner uses the single untitled text field.
    /// </summary>
    public void AddPush(string texte)
    {
        AddPush(null, texte);
    }

    void FixedUpdate()
    {
        if (pushList.Count > 0)
        {
            WaitingPush push = pushList[0];

            switch (push.status)
            {
                case PUSH_STATUS.QUEUE:
                    // Untitled pushes use dialogText and titled ones use dialogTitle and
                    // dialogTextWithTitle; the unused fields are cleared so text from the previous
                    // banner does not remain.
                    if (string.IsNullOrEmpty(push.title))
                    {
                        dialogText.text = push.texte;
                        dialogTextWithTitle.text = string.Empty;
                        dialogTitle.text = string.Empty;
                    }
                    else
                    {
                        dialogText.text = string.Empty;
                        dialogTextWithTitle.text = push.texte;
                        dialogTitle.text = push.title;
                    }

                    push.time = Time.time;
                    push.status = PUSH_STATUS.OPENING;
                    break;
                case PUSH_STATUS.OPENING:
                    // Fraction of the slide done; for example, 0.3 s in gives 0.5, and SmoothStep
                    // then puts the banner halfway between closeSwitch and openSwitch.
                    float delta = (Time.time - push.time) / delayOpening;

                    if (delta > 1.0f)
                    {
                        push.time = Time.time;
                        push.status = PUSH_STATUS.WAITING;
                        // Once past 1 the banner snaps exactly to openSwitch before the hold
                        // starts.
                        dialogPosition.anchoredPosition = new Vector2(dialogPosition.anchoredPosition.x, openSwitch);
                    }
                    else
                    {
                        dialogPosition.anchoredPosition = new Vector2(dialogPosition.anchoredPosition.x, Mathf.SmoothStep(closeSwitch, openSwitch, delta));
                    }
                    break;
                case PUSH_STATUS.WAITING:
                    if (Time.time > push.time + delayOpen)
                    {
                        push.time = Time.time;
                        push.status = PUSH_STATUS.CLOSING;
                    }
                    break;
                case PUSH_STATUS.CLOSING:
                    float delta2 = (Time.time - push.time) / delayOpening;

                    if (delta2 > 1.0f)
                    {
                        // Removing the head lets the next queued push start on a later
                        // FixedUpdate.
                        pushList.RemoveAt(0);
                        dialogPosition.anchoredPosition = new Vector2(dialogPosition.anchoredPosition.x, closeSwitch);
                    }
                    else
                    {
                        dialogPosition.anchoredPosition = new Vector2(dialogPosition.anchoredPosition.x, Mathf.SmoothStep(openSwitch, closeSwitch, delta2));
                    }
                    break;
            }
        }   

        if (Time.time > timeOutGetPushToken)
        {
            // The deadline is moved into the past, so each later FixedUpdate keeps setting READY.
            timeOutGetPushToken = -1.0f;

            status = STATUS.READY;
        }
    }

    /// <summary>
    /// Moves the head banner into CLOSING from any earlier state and restarts its timer, so it
    /// slides from openSwitch to closeSwitch over 0.6 s; a banner already closing keeps its timer.
    /// </summary>
    public void OnClickClosePush()
    {
        if (pushList.Count > 0)
        {
            WaitingPush push = pushList[0];

            if (push.status != PUSH_STATUS.CLOSING)
            {
                push.time = Time.time;
                push.status = PUSH_STATUS.CLOSING;
            }
        }
    }

    /// <summary>
    /// A non-empty invitation id is converted asynchronously, and any non-empty deep link is kept
    /// in urlScheme in either case.
    /// </summary>
    private void OnInviteReceived(object sender, InviteReceivedEventArgs e)
    {
        if (e.InvitationId != string.Empty)
        {
            FirebaseInvites.ConvertInvitationAsync(e.InvitationId).
                ContinueWith(HandleConversionResult);
        }

        if (e.DeepLink.ToString() != string.Empty)
        {
            urlScheme = e.DeepLink.ToString();
        }
    }

    private void OnInviteNotReceived(object sender, EventArgs e)
    {
        UnityEngine.Debug.Log("No Invite or Deep Link received on start up");
    }

    private void OnErrorReceived(object sender, InviteErrorReceivedEventArgs e)
    {
        UnityEngine.Debug.LogError("Error occurred received the invite: " + e.ErrorMessage);
    }

    /// <summary>
    /// Only logs the conversion outcome; nothing else depends on it.
    /// </summary>
    void HandleConversionResult(Task convertTask)
    {
        if (convertTask.IsCanceled)
        {
            UnityEngine.Debug.Log("Conversion canceled.");
        }
        else if (convertTask.IsFaulted)
        {
            UnityEngine.Debug.Log("Conversion encountered an error:");
            UnityEngine.Debug.Log(convertTask.Exception.ToString());
        }
        else if (convertTask.IsCompleted)
        {
            UnityEngine.Debug.Log("Conversion completed successfully!");
            UnityEngine.Debug.Log("ConvertInvitation: Successfully converted invitation");
        }
    }

    /// <summary>
    /// isMine chooses the wording, and the quoted level name replaces %s in the message. The
    /// deep-link path is the level id followed by the current user name.
    /// </summary>
    public void SendInvite(PW_Level level, bool isMine = true)
    {
        String titleText;
        String messageText;

        if (isMine)
        {
            titleText = Local.Get("Check out my world on Draw Your Game!");
            messageText = Local.Get("I draw a wonderful world on DrawYourGame named %s try it now", "\""+level.name+"\"");
        }
        else
        {
            titleText = Local.Get("Come and try this world on 'Draw Your Game'!");
            messageText = Local.Get("I just played a super cool world on 'Draw Your Game' named %s, come and try it now!", "\"" + level.name + "\"");
        }

        // Build the invite.
        Invite inv = new Invite()
        {
            TitleText = titleText,
            MessageText = messageText,
            CallToActionText = Local.Get("PLAY!"),
            DeepLinkUrl = new Uri("https://dyg.example/"+level._id+"/"+ Game.instance.gameData.user.name)
        };

        if (debug == true)
        {
            UnityEngine.Debug.Log("Scheme = https://dyg.example/" + level._id + "/" + Game.instance.gameData.user.name);
        }

        // Send the invite and wait for a result.
        FirebaseInvites.SendInviteAsync(inv)
          .ContinueWith(HandleSentInvite);
    }

    /// <summary>
    /// On success, logs how many invitation ids were returned and then each id.
    /// </summary>
    private void HandleSentInvite(Task<SendInviteResult> sendTask)
    {
        if (sendTask.IsCanceled)
        {
            UnityEngine.Debug.Log("Invitation canceled.");
        }
        else if (sendTask.IsFaulted)
        {
            UnityEngine.Debug.Log("Invitation encountered an error:");
            UnityEngine.Debug.Log(sendTask.Exception.ToString());
        }
        else if (sendTask.IsCompleted)
        {
            UnityEngine.Debug.Log("SendInvite: " + new System.Collections.Generic.List<string>(sendTask.Result.InvitationIds).Count +
              " invites sent successfully.");
            foreach (string id in sendTask.Result.InvitationIds)
            {
                UnityEngine.Debug.Log("SendInvite: Invite code: " + id);
            }
        }
    }
}
