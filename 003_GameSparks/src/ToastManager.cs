/*
 * Queues toast messages and shows them one at a time on m_ToastRootCanvas. AddToast enqueues a
 * toast and wakes the object. Update shows the next queued toast whenever none is showing, and
 * deactivates the object once the queue is empty. A toast counts as showing until the hide
 * animation calls AnimCallback_OnHideAnimComplete, which lets Update move on.
 */
using DG.Tweening;
using GameSparks.Core;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToastManager : MonoBehaviour
{
    private static MonoBehaviourSingleton<ToastManager> s_Instance = new MonoBehaviourSingleton<ToastManager>();
    public static ToastManager Instance
    {
        get { return s_Instance.GetSingletonInstance(); }
    }

    public delegate void OnToastActioned();
    private struct Toast
    {
        public string m_Text;
        public Sprite m_Icon;
        public string m_ActionText;
        public OnToastActioned m_OnActioned;
    }

    public Canvas m_ToastRootCanvas;

    public TextMeshProUGUI m_ToastText;
    public Image m_ToastIcon;
    public BasicButton m_ToastActionButton;

    public bool m_Test;
    private static OnToastActioned s_TestOnActioned;

    private bool m_IsShowing;
    private Queue<Toast> m_PendingToasts = new Queue<Toast>();

    private void Awake()
    {
        s_Instance.GetSingletonInstance();
    }

    public void AddToast(string message, Sprite icon, string actionText = null, OnToastActioned onActioned = null)
    {
        Debug.Log("Add Toast: " + message);
        Toast toast = new Toast();
        toast.m_Text = message;
        toast.m_Icon = icon;
        toast.m_ActionText = actionText; 
        toast.m_OnActioned = onActioned;
        m_PendingToasts.Enqueue(toast);
        // Reactivates the object so Update runs again; Update switches it off when nothing is
        // pending.
        gameObject.SetActive(true);
    }


    private void Update()
    {
        if(m_IsShowing)
        {
            return;
        }

        // Without a canvas the queue is kept but the object goes inactive, so toasts wait until a
        // canvas is set and another AddToast runs.
        if(m_PendingToasts.Count == 0 || m_ToastRootCanvas == null)
        {
            gameObject.SetActive(false);
            return;
        }

        Toast toast = m_PendingToasts.Dequeue();
        m_ToastText.text = toast.m_Text;

        m_ToastIcon.sprite = toast.m_Icon;

        // Listeners from the previous toast are removed so a click runs only the current toast's
        // action.
        m_ToastActionButton.m_OnClicked.RemoveAllListeners();
        Debug.Log("Showing Toast: " + toast.m_Text);
        // A toast without a callback hides the button even if it has action text.
        if (toast.m_OnActioned == null)
        {
            m_ToastActionButton.gameObject.SetActive(false);
        }
        else
        {
            m_ToastActionButton.gameObject.SetActive(true);
            m_ToastActionButton.Text = toast.m_ActionText;
            m_ToastActionButton.m_OnClicked.AddListener(() =>
            {
                toast.m_OnActioned();
            });
        }

        m_IsShowing = true;
        m_ToastRootCanvas.enabled = true;
        // Every DOTweenAnimation under the canvas is rewound and replayed, restarting the show
        // sequence for each toast.
        DOTweenAnimation[] anims = m_ToastRootCanvas.GetComponentsInChildren<DOTweenAnimation>();
        foreach (DOTweenAnimation a in anims)
        {
            a.DORewind();
            a.DOPlay();
        }
    }

    // called via callback inside hide anim
    public void AnimCallback_OnHideAnimComplete()
    {
        m_IsShowing = false;
        m_ToastRootCanvas.enabled = false;
    }

    private void OnValidate()
    {
       // Ticking m_Test in the inspector queues a test toast and unticks itself.
       if(m_Test == true)
        {
            m_Test = false;

            string text = string.Format("Test toast message {0}", UnityEngine.Random.Range(0, 100));
            Sprite icon = GlobalConfig.Instance.GetAvatarAssets(7002).m_Image;
            string actionText = "Test!";
            // The test callback is created once and reused for later test toasts.
            if(s_TestOnActioned == null)
            {
                s_TestOnActioned = () => {
                    Debug.Log("Actioned the toast!");
                };
            }

            AddToast(text, icon, actionText, s_TestOnActioned);

        }
    }
}
