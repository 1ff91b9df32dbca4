/*
 * Shows an approximate online/total user count in the TextMeshPro text on this object, refreshed
 * from the backend every 15 seconds.
 */
using UnityEngine;
using System; // System.Delegate
using System.Text.RegularExpressions; // RegEx
using TMPro;

public class PlayersOnlineText : MonoBehaviour
{
    float m_RefreshTimer;
    TextMeshProUGUI m_Text;
    // Use this for initialization
    void Awake()
    {
        m_Text = gameObject.GetComponent<TextMeshProUGUI> ();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Text == null)
        {
            return;
        }

        // The timer starts at zero, so the first request goes out on the first Update; the text
        // changes only when the callback runs.
        m_RefreshTimer -= Time.deltaTime;
        if (m_RefreshTimer <= 0)
        {
            m_RefreshTimer = 15;

            Backend.Instance.RequestUserCounts((int online, int total) =>
            {
                m_Text.text = string.Format("Approx. {0} of {1} users online.", online, total);

            });
        }
    }
}
