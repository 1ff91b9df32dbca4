/*
 * Eases a shelf button each frame toward a larger, labelled look while Highlight is set, and back
 * to normal size with a hidden label otherwise.
 */
using UnityEngine;

public class ShelfButton : MonoBehaviour
{
    public TMPro.TextMeshProUGUI m_LabelComponent;

    void Update()
    {
        float scaleTarget = 1.0f;
        float alphaTarget = 0.0f;

        if (Highlight)
        {
            scaleTarget = 1.3f;
            alphaTarget = 1.0f;
        }

        Vector2 scale = transform.localScale;
        // Moves 8 × deltaTime of the remaining distance per frame, about 13% at 60 fps, so the
        // scale eases toward 1.3 or 1 and the label fades in or out.
        scale.x = Mathf.Lerp(scale.x, scaleTarget, 8 * Time.deltaTime);
        scale.y = Mathf.Lerp(scale.y, scaleTarget, 8 * Time.deltaTime);
        transform.localScale = scale;

        float textAlpha = m_LabelComponent.alpha;
        m_LabelComponent.alpha = Mathf.Lerp(textAlpha, alphaTarget, 8 * Time.deltaTime);
    }

    // animate towards this state
    public bool Highlight
    {
        get;
        set;
    }
}
