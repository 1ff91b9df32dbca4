/*
 * Moves its transform to the last sibling every frame, so it stays drawn above its UI siblings.
 */
using UnityEngine;

public class ForceToTop : MonoBehaviour
{
    void Update()
    {
        transform.SetAsLastSibling();
    }
}
