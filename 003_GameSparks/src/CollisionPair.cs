/*
 * Pairs two colliders as a value key; the hash is the same whichever collider is A, while Equals
 * compares A with A and B with B.
 */
using System;
using UnityEngine;

public struct CollisionPair
{
    public IFixedCollider m_ObjectA;
    public IFixedCollider m_ObjectB;

    public CollisionPair(IFixedCollider a, IFixedCollider b)
    {
        m_ObjectA = a;
        m_ObjectB = b;
    }

    public override int GetHashCode()
    {
        int hashA = m_ObjectA.GetHashCode();
        int hashB = m_ObjectB.GetHashCode();

        int minHash = Mathf.Min(hashA, hashB);
        int maxHash = Mathf.Max(hashA, hashB);

        // XOR gives the same value whichever collider is first.
        return minHash ^ maxHash;
    }

    public override bool Equals(System.Object other)
    {
        if (!(other is CollisionPair))
        {
            return false;
        }

        CollisionPair collisionPair = (CollisionPair)other;
        return m_ObjectA == collisionPair.m_ObjectA && m_ObjectB == collisionPair.m_ObjectB;
    }
}
