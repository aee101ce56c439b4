/*
 * Shows queued text notifications one at a time by sliding a banner in and out. Calls to
 * showNotification only enqueue. Update shows the queue's head whenever the banner object is
 * inactive, and OnTweenFinished dequeues the head and deactivates the banner, which lets the next
 * one through. The queue is created in Start, so enqueuing before Start runs throws.
 */
using UnityEngine;
using System.Collections;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Collections.Generic;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviour {
    private Queue<NotificationStruct> notificationQueue;
    public GameObject notificaitonObj;
    public GameObject notificationBottomTweenTarget, notificationTopTweenTarget;
    public Text notificationText;
    /// <summary>
    /// Used as the duration of both the slide-in and slide-out tweens.
    /// </summary>
    public int tweenDuration;
    /// <summary>
    /// Used as the slide-out tween's delay, so it is how long an auto-hiding banner stays put.
    /// </summary>
    public int notificationStayDuration;
	// Use this for initialization
	void Start () {
        notificationQueue = new Queue<NotificationStruct>();
        notificaitonObj.SetActive(false);
	}

    IEnumerator test()
    {
        yield return new WaitForSeconds(2);
    }
	// Update is called once per frame
	void Update () {
        if (!isAnyNotificationActive() && notificationQueue.Count >0)
        {
            showNotificationToUI();
        }
	}
    private void showNotificationToUI()
    {
        if (notificationQueue.Count > 0)
        {
            // Peek, not Dequeue: the head stays queued while it is on screen and is removed in
            // OnTweenFinished.
            var notification_ = notificationQueue.Peek();
            notificationText.text = notification_.msg;
            activateNotification(notification_.isAutoHide);
        }
    }

    private void activateNotification(bool isAutoHide_)
    {
        var tweenPositions_ = this.notificaitonObj.GetComponents<TweenPosition>();
        this.notificaitonObj.SetActive(true);
        foreach (var tweenPos_ in tweenPositions_)
        {
            // Group 1 slides the banner in from the top target to the bottom target.
            if (tweenPos_.tweenGroup == 1)
            {
                tweenPos_.from = notificationTopTweenTarget.transform.localPosition;
                tweenPos_.to = notificationBottomTweenTarget.transform.localPosition;
                tweenPos_.tweenFactor = 0;
                tweenPos_.duration = this.tweenDuration;
                tweenPos_.delay = 0;
                tweenPos_.PlayForward();
            }
            else if (tweenPos_.tweenGroup == 2)
            {
                tweenPos_.to = notificationTopTweenTarget.transform.localPosition;
                tweenPos_.from = notificationBottomTweenTarget.transform.localPosition;
                tweenPos_.tweenFactor = 0;
                tweenPos_.duration = tweenDuration;
                // Group 2 slides it back out. It starts only for auto-hiding notifications; others
                // wait for HideCurrentNotification.
                if (isAutoHide_)
                {
                    tweenPos_.delay = notificationStayDuration;
                    tweenPos_.PlayForward();
                }
            }
        }
    }

    private bool isAnyNotificationActive()
    {
        // The banner being active is what marks a notification as showing.
        return notificaitonObj.activeSelf;
    }

    public void showNotification(object obj, GenericEventArgs2<string,bool> e)
    {
    }

    public void HideCurrentNotification()
    {
        var tweenPosition_ = this.notificaitonObj.GetComponents<TweenPosition>();
        foreach (var tpos_ in tweenPosition_)
        {
            if (tpos_.tweenGroup == 2)
            {
                // Plays the slide-out at once, dropping the normal stay delay.
                tpos_.delay = 0;
                tpos_.PlayForward();
            }
        }
    }

    public void ForcedRemoveNotification(NotificationType type_)
    {
        if (notificationQueue.Count > 0)
        {
            // Example: with queue [B(X), A(GENERAL), C(X)] and type X, the head B is on screen, so
            // it slides out and is kept for its tween to dequeue, leaving [B, A]. With head A
            // instead, every X entry is dropped.
            if (notificationQueue.Peek().notifyType == type_)
            {
                HideCurrentNotification();
                removeNotificationType(type_, true);
            }
            else
            {
                removeNotificationType(type_);
            }
        }
    }

     public void showNotification(string msg_, bool autoHide = true, NotificationType type_ = NotificationType.GENERAL)
    {
        NotificationStruct notification_ = new NotificationStruct();
        notification_.msg = msg_;
        notification_.isAutoHide = autoHide;
        notification_.notifyType = type_;
        notificationQueue.Enqueue(notification_);
    }

     void OnDestroy()
     {
        
     }

     public void OnTweenFinished()
     {
         notificationQueue.Dequeue();
         notificaitonObj.SetActive(false);
     }

    public void removeNotificationType(NotificationType type_, bool keepDisplayed = false)
    {
        // The queue is rebuilt without that type, keeping the rest in order. This includes the
        // head, even if it is on screen, unless keepDisplayed leaves it for its tween to dequeue.
        NotificationStruct[] notifications_ = notificationQueue.ToArray();
        notificationQueue.Clear();
        for (int i = 0; i < notifications_.Length; i++)
        {
            if ((keepDisplayed && i == 0) || notifications_[i].notifyType != type_)
            {
                notificationQueue.Enqueue(notifications_[i]);
            }
        }
    }

    public void clearQueue()
    {
        notificationQueue.Clear();
        notificaitonObj.SetActive(false);
    }
}
