/*
 * Base for one cinematic shot. Init places the intro camera at the child "Pos1", sets its
 * orthographic size and finds the "Fade" object. addFadeIn depends on Fade, so it must come after
 * Init; it appends a two-second linear tint fade from 0.5 to 0 alpha to m_ActionSerie.
 */
using UnityEngine;
using TalreLin.Geometry.Actions;
	using TalreLin.Geometry.Utilities;
namespace TalreLin.Geometry.Menus.World
{
public class Cinematic_Shoot : MonoBehaviour 
{
	public float m_Duration = 0;
	public ActionSerie m_ActionSerie = new ActionSerie();
	public float OrthoSize = 15;
	GameObject Fade;

	public virtual void Init()
	{
		Cinematic_Intro.Instance.m_Camera.transform.position = transform.Find("Pos1").transform.position;		
		Fade = GameObject.Find("Fade");
		Cinematic_Intro.Instance.m_Camera.orthographicSize = OrthoSize;
	}

	public void addFadeIn()
	{
	Color ObjDepartColor = new Color(0.5f,0.5f,0.5f,0.5f);
	Color ObjColorFin = new Color(0.5f,0.5f,0.5f,0f);		
	ActionInterpolateTintColor aitc = new ActionInterpolateTintColor(Cinematic_Intro.Instance.MActionManager,Fade, ObjDepartColor, ObjColorFin, 2, InterpolationUtility.Equations.Linear);
	m_ActionSerie.AddAction(aitc);
	}

	public Vector3 findPos(string Obj,int i)
	{
		return transform.Find(Obj+i.ToString()).transform.position;
	}
	}
} 
