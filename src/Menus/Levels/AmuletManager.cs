/*
 * Keeps a fixed table of twelve amulet names, indexed by stage number and filled on the first call
 * to GetNb or GetName.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.Levels
{
public class AmuletManager
{
	private static readonly string[] m_AmuletteName = new string[12];
	
	public static void Init()
	{
		m_InitDone = true;
		
		m_AmuletteName[0] = "Length";
		m_AmuletteName[1] = "TriEquil";
		m_AmuletteName[2] = "hexagone";
		m_AmuletteName[3] = "centrale";
		m_AmuletteName[4] = "axiale";
		m_AmuletteName[5] = "carre";
		m_AmuletteName[6] = "Bissector";
		m_AmuletteName[7] = "pentagone";
		m_AmuletteName[8] = "isocele";
		m_AmuletteName[9] = "Mediatrice";
		m_AmuletteName[10] = "parallele";
		m_AmuletteName[11] = "rectangle";
	}

    
	
	public static int GetNb()
	{
		if (!m_InitDone)
			Init();
		
		return m_AmuletteName.Length;
	}

    public static string GetName(int which)
    {
		if (!m_InitDone)
			Init();
		
		// Indexes outside 0..11 are only logged; the array access below then throws
		// IndexOutOfRangeException.
		if (which < 0 || which >= m_AmuletteName.Length)
			Debug.Log("ici");
		
		return m_AmuletteName[which];
	}
	
	private static bool m_InitDone = false;
}
}
