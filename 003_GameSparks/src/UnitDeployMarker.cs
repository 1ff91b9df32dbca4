/*
 * Marks a cell where a unit was requested and runs a one-second clock hand. Configure parents the
 * preview under the marker and records the simulation's remaining time. Update turns the hand by
 * the time elapsed since then.
 */
using UnityEngine;

using FixMath.NET;

/// <summary>
/// This is the spawn indicator which shows wherever you try and place a unit.
/// </summary>
public class UnitDeployMarker : MonoBehaviour
{
    private static int s_MarkerId = 0;
    /// <summary>
    /// This runs once per instance, so the first marker gets 1 and each later one gets the next
    /// number. The counter is never reset here.
    /// </summary>
    private int m_MarkerId = ++s_MarkerId;

    public int MarkerID { get { return m_MarkerId; } }

    public GameObject m_ClockObject;
    public RectTransform m_HandTransform;
    private Fix64 m_PlaceTime;

    public void Configure(GameObject previewObject, bool showClock = true)
    {
        // attach the preview prefab
        previewObject.transform.SetParent(transform);
        previewObject.transform.localPosition = Vector3.zero;

        // play the idle animation
        var anim = previewObject.GetComponentInChildren<Animator>();
        if (anim)
            anim.SetTrigger("Idle");

        if (m_ClockObject != null)
        {
            m_ClockObject.SetActive(showClock);
        }

        // The remaining game time counts down, so later readings are smaller.
        m_PlaceTime = GameManager.s_Instance.m_Simulation.GetGameTimeRemaining();
    }

    void Start()
    {
        gameObject.tag = "UnitDeployMarker";
    }

    void Update()
    {
        Fix64 remTime = GameManager.s_Instance.m_Simulation.GetGameTimeRemaining();

        // If 0.25 s has passed, frac is 0.25 and the hand sits at -90 degrees. After one second,
        // it stays at -360 degrees.
        Fix64 frameElapsedTime = m_PlaceTime - remTime;

        float elapsedTime = (float)frameElapsedTime;
        float frac = Mathf.Clamp01(elapsedTime / 1f);

        Vector3 euler = m_HandTransform.rotation.eulerAngles;
        euler.z = -frac * 360f;
        m_HandTransform.transform.eulerAngles = euler;
    }
}
