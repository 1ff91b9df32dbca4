/*
 * Each frame shows the time left until the local user's mining map expires, measured against the
 * server's UTC clock and formatted by TimeUtil.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class MiningResetTimeDisplay : MonoBehaviour
{
    private TextMeshProUGUI m_DisplayText;
    private BrickWarsUser m_User;

    private void Awake()
    {
        m_User = BrickWarsUser.GetLocalUser();
        m_DisplayText = GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        var remainingTime = m_User.m_MiningMap.m_ExpiryTime - Backend.ServerUTCDateTime;
        m_DisplayText.text = TimeUtil.FormatRemainingTime(remainingTime);
    }
}
