/*
 * Each frame, reads the local user's last dug cell coordinates and writes them as "x,z" into the
 * TextMeshPro text on this object.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class MiningCurrentCoordinateDisplay : MonoBehaviour
{
	TextMeshProUGUI m_DisplayText;
	BrickWarsUser m_User;
	
	private void Awake()
	{
		m_User = BrickWarsUser.GetLocalUser();
		m_DisplayText = GetComponent<TextMeshProUGUI>();
	}
	
	private void Update ()
	{
		int x, z;
		m_User.GetLastDugCoords( out x, out z );
		m_DisplayText.text = string.Format( "{0},{1}", x, z );
	}
}
