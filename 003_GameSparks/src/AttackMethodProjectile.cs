/*
 * Fires a projectile by spawning m_ProjectilePrefab through the simulation at the attacker's
 * fixed-point position. The spawned object is then handed to the prefab's IProjectileBehaviour. If
 * the spawned object has no such component it returns false, and the object is left in place.
 */
using UnityEngine;
using FixMath.NET;

[AddComponentMenu("Unit Behaviour/Attack Methods/Spawn Projectile")]
public class AttackMethodProjectile : IUnitAttackMethod
{
    public GameObject m_ProjectilePrefab;

    [Tooltip("Offset for spawning the projectile. Avoids missing a target that you've just barely passed")]
    public Fix64 SpawnOffset = -(Fix64)(0.3f);

    public override bool PerformAttack(GameObject enemy, SimulationTick simTick)
    {
        FixVector3 spawnLocation = ParentBehaviour.GetUnit().m_FixedTransform.m_Position;
        GameObject newGameObject = simTick.m_Simulation.Spawn(m_ProjectilePrefab, spawnLocation, Quaternion.identity);
        IProjectileBehaviour projectileBehaviour = newGameObject.GetComponent<IProjectileBehaviour>();
        if (projectileBehaviour)
        {
            // The launch point is raised half a unit and then shifted along z by SpawnOffset times
            // the unit's direction. With the default -0.3 and direction +1, z moves 0.3 backward.
            FixVector3 projectileSpawnLocation = spawnLocation + new FixVector3(Fix64.Zero, Fix64.One / (Fix64)2, Fix64.Zero);
            projectileSpawnLocation.z += SpawnOffset * (Fix64)_ParentBehaviour.GetUnit().GetDirection();

            projectileBehaviour.Fire(ParentBehaviour, projectileSpawnLocation, enemy);
            return true;
        }
        return false;
    }
}
