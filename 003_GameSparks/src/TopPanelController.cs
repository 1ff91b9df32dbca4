/*
 * Shows the local user's XP, level, coins and gems in the top panel. It fills the panel once at
 * Start, then repaints on every bank, deck or details change the user raises. With no local user
 * at Start, nothing is shown or subscribed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TopPanelController : MonoBehaviour {

	[Header("Configuration")]
	[Tooltip("GameObject with XP Progress bar")]
	public Image m_ExpProgressBar;

	public TextMeshProUGUI m_ExpString;
	public TextMeshProUGUI m_CurrentLevelString;
	public TextMeshProUGUI m_CoinsString;
	public TextMeshProUGUI m_GemsString;

	private void Start () {
		BrickWarsUser user = BrickWarsUser.GetLocalUser();
		if (user != null) {
			user.OnBankChanged += OnUserBankChanged;
			user.OnDeckChanged += OnUserDetailsChanged;
            user.OnDetailsChanged += OnUserDetailsChanged;
			PopulateUI(user);
		}
	}

	void OnUserBankChanged (BrickWarsUser user) {
		PopulateUI(user);
	}
    void OnUserDetailsChanged(BrickWarsUser user)
    {
        PopulateUI(user);
    }

    private void PopulateUI(BrickWarsUser user)
    {
        int currentXP = user.CurrentXP;
		int nextLevelXP = user.NextLevelXP;
		// The bar is scaled on X by the XP fraction, e.g. 250 of 1000 gives 0.25. It is skipped
		// when NextLevelXP is 0 to avoid dividing by zero.
		if (m_ExpProgressBar != null && user.NextLevelXP != 0) {
			float xpScale = (float) currentXP / nextLevelXP;
			m_ExpProgressBar.transform.localScale = new Vector2(xpScale,1.0f);
		}
		if (m_ExpString != null) {
			// "N0" adds group separators and drops decimals in the current culture, e.g. 12345
			// becomes "12,345" in English.
			m_ExpString.text = currentXP.ToString("N0") + "/" + nextLevelXP.ToString("N0");
		}
		if (m_CurrentLevelString != null) {
			m_CurrentLevelString.text = user.CurrentLevel.ToString();
		}
		if (m_CoinsString != null) {
			m_CoinsString.text = user.CoinBalance.ToString("N0");
		}
		if (m_GemsString != null) {
			m_GemsString.text = user.GemBalance.ToString("N0");
		}
	}
}
