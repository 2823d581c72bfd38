/*
 * Makes an object breathe by widening x and narrowing z in opposite directions each frame, around
 * a base enlarged 1.1 times, easing back and forth over m_AnimDuration.
 */
using TalreLin.Geometry.Utilities;
using UnityEngine;

public class Toile : MonoBehaviour
{
    public float m_AnimDuration = 0.5f;
    readonly float m_MaxDanceScale = 1.1f;
    readonly float m_GrowScale = 1.1f;

    private Vector3 m_StartScale = Vector3.zero;
    private Vector3 m_NewScale = Vector3.zero;

    float m_StartAnimTime;

    void Awake()
    {
        m_StartScale = transform.localScale;
        m_NewScale = m_StartScale;
        m_StartAnimTime = Time.time;
    }

    void Start()
    {
    }

    void Update()
    {
        Breath();
    }

    void Breath()
    {
        var from = Mathf.PingPong(Time.time - m_StartAnimTime, m_AnimDuration);
        var range = m_MaxDanceScale - 1f;
        var t = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseInOut, from, 0, range, m_AnimDuration);
        // x grows and z shrinks by the same t, so at t = 0.05 x is 1.15 and z is 1.05 times the
        // start scale; y is never changed.
        m_NewScale.x = m_StartScale.x * (m_GrowScale + t);
        m_NewScale.z = m_StartScale.z * (m_GrowScale - t);
        transform.localScale = m_NewScale;
    }
}
