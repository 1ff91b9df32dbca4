/*
 * Base for per-card AI assets. Both queries return null, meaning no move, unless a subclass
 * overrides them.
 */
using UnityEngine;

public class BaseAICardScript : ScriptableObject
{
    public virtual PlayerAI.Move GetBestDefensiveMove(PlayerAI ai, Deck.Card card)
    {
        return null;
    }

    public virtual PlayerAI.Move GetBestAttackingMove(PlayerAI ai, Deck.Card card)
    {
        return null;
    }

}
