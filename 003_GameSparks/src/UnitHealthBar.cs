using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FixMath.NET;


/// <summary>
/// Shows a unit's health fraction, card level and owner colour, touching UI only when a watched
/// value changes.
/// </summary>
public class UnitHealthBar : MonoBehaviour
{
	// Health bar configuration
	public Unit 		m_Unit;                 // Unit to be represented by this bar
	public Image 		m_Bar;                  // Bar to represent the unit's health.  Scale this
	public TextMeshProUGUI m_CardLevelText;

	// Interaction with UI gameobject heirarchy
	public GameObject	m_HealthBarRoot;        // GameObject containing the healthbar.  Intended to disabled to hide.
	public GameObject   m_NumberRoot;           // GameObject containing the unit level number

	// Graphics configuration
	public Sprite m_RedPlayerBar;
	public Sprite m_RedPlayerNumberBacking;
	public Sprite m_BluePlayerBar;
	public Sprite m_BluePlayerNumberBacking;

	[Tooltip("Sprite will be swapped out to one of 'Red Player Backing' or 'Blue Player Backing'")]
	public Image m_BarImage;
	[Tooltip("Sprite will be swapped out to one of 'Red Player Number Backing' or 'Blue Player Number Backing'")]
	public Image m_NumberBackingImage;

	// State to be kept b/w updates to check for change
	private bool m_IsShowingHealthBar = false;
	private bool m_IsShowingLevel = false;
	private int	m_Owner = -1;
	private float m_BarScale = -1;
	private int m_ShowingLevel = -1;

	void Start()
	{
		// Start hidden
		m_HealthBarRoot.SetActive( false );
		m_NumberRoot.SetActive( false );
	}

	// Update is called once per frame
	void Update()
	{
		if ( m_Unit == null )
		{
			return;
		}

		// Show Health Bar?
		bool showBar = ( m_Unit.m_Health != m_Unit.m_MaxHealth ) && ( m_Unit.m_Health > Fix64.Zero ); 
		if ( showBar != m_IsShowingHealthBar )
		{
			m_HealthBarRoot.SetActive( showBar );
			m_IsShowingHealthBar = showBar;
		}

		// Set bar size
		float bar_scale = (float)(m_Unit.m_Health/m_Unit.m_MaxHealth);
		if ( bar_scale != m_BarScale )
		{
			m_Bar.rectTransform.localScale = new Vector3( bar_scale, 1f, 1f );
			m_BarScale = bar_scale;
		}

		// Show Level?
		bool showLevel = m_Unit.m_Health > Fix64.Zero;
		if ( showLevel != m_IsShowingLevel )
		{
			m_NumberRoot.SetActive( showLevel );
			m_IsShowingLevel = showLevel;
		}

		int level = m_Unit.m_CardLevel;
		if ( m_ShowingLevel != level )
		{
			m_CardLevelText.text = level.ToString( "N0" );
			m_ShowingLevel = level;
		}

		if ( m_Owner != m_Unit.m_Owner )
		{
			// The local player always gets the blue sprites and everyone else red, whichever seat
			// they hold.
			bool local = ( m_Unit.m_Owner == GameManager.s_LocalPlayerID );
			if ( local )
			{
				m_BarImage.sprite = m_BluePlayerBar;
				m_NumberBackingImage.sprite = m_BluePlayerNumberBacking;
			}
			else
			{
				m_BarImage.sprite = m_RedPlayerBar;
				m_NumberBackingImage.sprite = m_RedPlayerNumberBacking;
			}
			m_Owner = m_Unit.m_Owner;
		}

	}
}
