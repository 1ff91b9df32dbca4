/*
 * A singleton, found by a scene search on first access, that shows what share of maximum mana a
 * cost uses by sizing a child image to that fraction of its own width.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ManaCastIndicator : MonoBehaviour 
{
	public Image			ManaCostFracIndicator;

	private static ManaCastIndicator _Instance;
    public static ManaCastIndicator s_Instance
    {
        get
        {
		    if (_Instance == null)
            {
			    _Instance = GameObject.FindObjectOfType<ManaCastIndicator>();
		    }
            return _Instance;
        } 
    }

	void Start()
	{
        s_Instance.HideCost();
	}

    public void ShowCost(int cost)
    {
        if (GameManager.s_Instance == null)
        {
            return;
        }

		gameObject.SetActive(true);

		RectTransform	rt = GetComponent<RectTransform>();

		float			width = rt.sizeDelta.x;

		// For example, cost 3 with MaxMana 10 on a bar 200 wide gives 0.3 and a fill 60 wide.
		float			normalizedCost = (float) cost / (float) GameManager.s_Instance.MaxMana;

		ManaCostFracIndicator.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, normalizedCost * width);
    }

    public void HideCost()
    {
		gameObject.SetActive(false);
	}
}
