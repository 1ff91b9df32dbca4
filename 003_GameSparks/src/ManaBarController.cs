/*
 * Mirrors the local player's mana in the HUD each frame: the amount as text, a bar scaled
 * horizontally by the fraction of maximum mana, and an object shown when mana is full. Start only
 * seeds the text with "0" and sets the "Max" tip from the game manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[AddComponentMenu("UI Components/Mana Bar Controller")]
public class ManaBarController : MonoBehaviour {

    [Header( "GameObject Links" )]
    [Tooltip("This text will be populated w/ the amount of mana the player has")]
    public TextMeshProUGUI m_ManaValueText;

    [Tooltip( "This image will be scaled based on how much mana the player has")]
    public Image m_ProgressBar;

	[Tooltip("This text will be populated with the 'max 10' tip")]
	public TextMeshProUGUI m_MaxManaTipText;

	[Tooltip( "This object will be enabled when the player has full mana" )]
    public GameObject m_MaxManaDisplay;

	// Use this for initialization
	void Start ()
    {
		if(m_ManaValueText != null)
		{
			m_ManaValueText.text = "0";
		}

		if( m_MaxManaTipText != null && GameManager.s_Instance != null)
		{
			m_MaxManaTipText.text = "Max " + GameManager.s_Instance.MaxMana.ToString();
		}
	}
	
	// Update is called once per frame
	public void Update ()
    {
        GameManager gm = GameManager.s_Instance;
        Player player = Player.GetLocalPlayer();
        if ( player && gm )
        {
            // Unlike in Start, this text and the max display below are used without null checks,
            // so both must be assigned.
            m_ManaValueText.text = player.ManaInt.ToString();

            if( m_ProgressBar != null)
            {
                // E.g. 3 mana of a 10 maximum scales the bar to 0.3; the clamp keeps the scale
                // between 0 and 1.
                float clampedWidth = Mathf.Clamp01( (float)player.Mana / (float)gm.MaxMana );

                m_ProgressBar.rectTransform.localScale = new Vector3( clampedWidth, 1, 1 );
            }

            m_MaxManaDisplay.SetActive( player.Mana >= gm.MaxMana );
        }
	}
}
