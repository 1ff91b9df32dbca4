/*
 * Applies a colour from the shared colour library, chosen by name, to the Graphic on each listed
 * target; targets that are null or carry no Graphic are skipped. PredefinedColour resolves the
 * name through GlobalConfig's library, giving white when no config or library is loaded and the
 * library's magenta for an unknown name. ColourSetter reapplies on Start, on Inspector edits
 * through OnValidate, and whenever the colour is set through the Colour property or SetColour;
 * since it runs in edit mode, the editor shows the result too.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public struct PredefinedColour
{
	public string m_ColourName;

	public static ColourLibrary Library
	{
		get
		{
			if( GlobalConfig.Instance == null )
			{
				return null;
			}
			return GlobalConfig.Instance.m_ColourLibrary;
		}
	}

	public Color Colour
	{
		get
		{
			var lib = Library;

			if( lib == null )
			{
				return Color.white;
			}

			return lib.GetColour( m_ColourName );
		}
	}
}

[ExecuteInEditMode]
public class ColourSetter : MonoBehaviour {

	[SerializeField]
	private PredefinedColour m_Colour;

    public bool m_SetAlpha = true;

	public MonoBehaviour[] m_TargetObjects = new MonoBehaviour[1];

	public PredefinedColour Colour
	{
		get
		{
			return m_Colour;
		}
		set
		{
			m_Colour = value;
			SetColour();
		}
	}
    
    // Use this for initialization
	void Start ()
    {
		SetColour();
		// Turned off after the first application as there is no per-frame work; SetColour and the
		// Colour setter still apply while the component is disabled.
		enabled = false;
    }
	
	public void SetColour( string byName )
	{
		m_Colour.m_ColourName = byName;
		SetColour ();
	}

	private void SetColour()
	{
		var colour = m_Colour.Colour;

		foreach( var t in m_TargetObjects )
		{
			if( t == null )
			{
				continue;
			}
			var graphic = t.GetComponent< Graphic >();
			if( graphic != null )
			{
                // With m_SetAlpha off only RGB is compared and the Graphic keeps its own alpha,
                // e.g. an image at alpha 0.5 stays at 0.5.
                if (!m_SetAlpha)
                {
                    if (graphic.color.r != colour.r || graphic.color.g != colour.g || graphic.color.b != colour.b)
                    {
                        Color c = colour;
                        c.a = graphic.color.a;
                        graphic.color = c;
                    }
                    continue;
                }

				if( graphic.color != colour )
				{
					graphic.color = colour;
				}
				continue;
			}
		}

	}


	void OnValidate()
	{
		SetColour ();
	}

}
