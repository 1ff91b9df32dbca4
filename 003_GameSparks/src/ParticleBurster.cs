/*
 * Starts every ParticleSystem found under the object, stops them once m_DeactivateDelay runs out,
 * then destroys the whole object after a further m_DestroyDelay.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Game Components/Particle Burster")]
public class ParticleBurster : MonoBehaviour {

	public float m_DeactivateDelay = 1.0f;
	public float m_DestroyDelay = 2.0f;

	List<ParticleSystem> m_ParticleSystems = new List<ParticleSystem>();

	private void Start()
	{
		GetParticleSystems(gameObject, ref m_ParticleSystems);
		foreach(var system in m_ParticleSystems)
		{
			system.Play(true);
		}
	}

	/// <summary>
	/// Depth-first walk over child objects only, so systems on the root object itself are never
	/// collected.
	/// </summary>
	private void GetParticleSystems(GameObject parent, ref List<ParticleSystem> emitters)
	{
		var maxChildren = parent.transform.childCount;

		for(int i = 0; i < maxChildren; ++i)
		{
			var systems = parent.transform.GetChild(i).GetComponents<ParticleSystem>();
			foreach(var system in systems)
			{
				emitters.Add(system);
			}
			GetParticleSystems(parent.transform.GetChild(i).gameObject, ref emitters);
		}
	}

	private void Update()
	{
		if(m_DeactivateDelay > 0f)
		{
			// Counts down by the fixed timestep, not the frame delta, so a 1.0 delay with a 0.02
			// step stops the systems after about 50 Update calls at any frame rate.
			m_DeactivateDelay -= Time.fixedDeltaTime;
			if(m_DeactivateDelay <= 0f)
			{
				foreach(var system in m_ParticleSystems)
				{
					system.Stop();
				}
			}
		}
		else
		{
			m_DestroyDelay -= Time.fixedDeltaTime;
			if(m_DestroyDelay <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}
}
