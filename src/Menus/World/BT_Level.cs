/*
 * Drives one level button on the world map. It picks one of twelve preloaded materials from its
 * state, pressed flag and minimized flag, shows the counter text unless the button is closed, and
 * records its state per level id in a static table shared by every button. A tap is accepted only
 * if the pointer moved 20 pixels or less between press and release. The button then finds the
 * level button nearest the tap in world space and, if that button is not closed, sets up the
 * progression, level and chapter singletons, saves, and asks the base scene to load the play
 * scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;




using TalreLin.Geometry.Core;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;

namespace TalreLin.Geometry.Menus.World
{
	public class BT_Level : MonoBehaviour
	{
		public LevelStatus m_LvlStat;
		public ChapterStatus m_ChapStatus;
		public Chapter m_ChapStat;
		/// <summary>
		/// Static hand-off of the level chosen by Click, fetched from LevelBank by the clicked
		/// level's id just before the play scene is loaded.
		/// </summary>
		public static Level ToLoad;
		
		/// <summary>
		/// Chapter index copied into ScWorldMap and into the saved LastChapterPlayed on click; it
		/// stays -1 until assigned.
		/// </summary>
		public int m_CurrentChapterNumber = -1;
		
		public enum LvState
		{
			Closed,
			Open,
			Finished,
		};
		public LvState m_State = LvState.Closed;
		/// <summary>
		/// Text put on the child TextMesh whenever the state is not Closed; closed buttons show an
		/// empty string instead.
		/// </summary>
		public string Counter = "";
		public bool m_minimized;
		/// <summary>
		/// Material cache keyed by resource path, shared by all buttons and filled by the first
		/// UpdateState call that finds it null.
		/// </summary>
		public static Dictionary<string, Material> m_Dico;
		public GameObject m_PicTuto;
		public GameObject m_PicName;

		/// <summary>
		/// Latest state per level id, written by UpdateState; being static, it is shared by all
		/// buttons.
		/// </summary>
		public static Dictionary<string,LvState> m_DLevelState = new Dictionary<string, LvState>();

		
		/// <summary>
		/// Dictionary.Add throws on a repeated key, so this runs only while m_Dico is null. Every
		/// key must match a path UpdateState can build.
		/// </summary>
		public void InitDico()
		{
			m_Dico = new Dictionary<string, Material>();
			m_Dico.Add("Images/WorldMap/Materials/lvl closed",Resources.Load<Material>("Images/WorldMap/Materials/lvl closed"));
			m_Dico.Add("Images/WorldMap/Materials/lvl open",Resources.Load<Material>("Images/WorldMap/Materials/lvl open"));
			m_Dico.Add("Images/WorldMap/Materials/lvl finished",Resources.Load<Material>("Images/WorldMap/Materials/lvl finished"));
			m_Dico.Add("Images/WorldMap/Materials/lvl closed push",Resources.Load<Material>("Images/WorldMap/Materials/lvl closed push"));
			m_Dico.Add("Images/WorldMap/Materials/lvl open push",Resources.Load<Material>("Images/WorldMap/Materials/lvl open push"));
			m_Dico.Add("Images/WorldMap/Materials/lvl finished push",Resources.Load<Material>("Images/WorldMap/Materials/lvl finished push"));
			
			m_Dico.Add("Images/WorldMap/Materials/lvl2 closed",Resources.Load<Material>("Images/WorldMap/Materials/lvl2 closed"));
			m_Dico.Add("Images/WorldMap/Materials/lvl2 open",Resources.Load<Material>("Images/WorldMap/Materials/lvl2 open"));
			m_Dico.Add("Images/WorldMap/Materials/lvl2 finished",Resources.Load<Material>("Images/WorldMap/Materials/lvl2 finished"));
			m_Dico.Add("Images/WorldMap/Materials/lvl2 closed push",Resources.Load<Material>("Images/WorldMap/Materials/lvl2 closed push"));
			m_Dico.Add("Images/WorldMap/Materials/lvl2 open push",Resources.Load<Material>("Images/WorldMap/Materials/lvl2 open push"));
			m_Dico.Add("Images/WorldMap/Materials/lvl2 finished push",Resources.Load<Material>("Images/WorldMap/Materials/lvl2 finished push"));
		}
		
		/// <summary>
		/// Builds the cache key in order: state path, then the push suffix, then the minimized
		/// rename. For example, Open, pushed and minimized gives "lvl open push", then "lvl2 open
		/// push". The lookup throws if the key is not cached.
		/// </summary>
		public void UpdateState(LvState s,bool pushed=false,bool minimized= false)
		{
			if(m_Dico == null)
			{
				InitDico();
			}
			
			m_State = s;
			string push = "";
			if(pushed)
			{
				push = " push";
			}
			
			string resp = "";
			switch(m_State)
			{
				case LvState.Closed:
					resp =  "Images/WorldMap/Materials/lvl closed" + push ;	
					break;
				case LvState.Open:
					resp =  "Images/WorldMap/Materials/lvl open" + push;
					break;
				case LvState.Finished:
					resp =  "Images/WorldMap/Materials/lvl finished" + push;
					break;
			}
			
			if(minimized)
			{
				// The rename runs after the suffix is added, and neither "push" nor the folder
				// path contains "lvl", so only the material prefix changes.
				resp = resp.Replace("lvl","lvl2");
			}
			
			GetComponent<Renderer>().material = m_Dico[resp];
			
			
			m_minimized = minimized;
			
			if(m_State != LvState.Closed)
			{
				GetComponentInChildren<TextMesh>().text = Counter;
			}
			else
			{
				GetComponentInChildren<TextMesh>().text = "";
			}



			// Inserts or overwrites so the shared table holds this id's newest state; m_LvlStat
			// must be set before the first call.
			if(!m_DLevelState.ContainsKey(m_LvlStat.id))
			{
				m_DLevelState.Add(m_LvlStat.id, m_State);
			}
			else
			{
				m_DLevelState[m_LvlStat.id] = m_State;
			}	
		}

		/// <summary>
		/// Screen position at press, compared on release to tell a tap from a drag.
		/// </summary>
		Vector2 m_DownPos = Vector2.zero;
		public bool m_Clickable = true;
		void OnMouseDown()
		{
			m_DownPos = (Vector2)UnityEngine.Input.mousePosition;
		}
		void OnMouseUpAsButton ()
		{
			if(PartyGame.isRunning)
				return;
			// More than 20 pixels of travel between press and release counts as a drag and is
			// ignored.
			if(Vector2.Distance(m_DownPos,(Vector2)UnityEngine.Input.mousePosition)>20)
			{
				return;
			}
			if(m_State == LvState.Closed )
			{
				ScBase.PlayLockedSound();
				return;
			}
			
			// The tap is resolved again against every button under the "Levels" object, keeping
			// the one whose world position is nearest the tap point, so the button that got the
			// mouse event may not be the one opened. allG[0] is read first, so at least one button
			// must exist.
			BT_Level[]allG = GameObject.Find("Levels").GetComponentsInChildren<BT_Level>();
			Vector3 p = Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
			float dMin = Vector3.Distance(p,allG[0].transform.position);
			
			BT_Level levelsss = allG[0];
			
			for(int index = 0 ; index < allG.Length ; index ++)
			{
				float dist = Vector3.Distance(p,allG[index].transform.position);
				if(dist < dMin)
				{
					dMin = dist;
					levelsss = allG[index];
				}
			}
			// The nearest button may differ from this one, so its closed state is checked again.
			if(levelsss.m_State == LvState.Closed )
			{
				ScBase.PlayLockedSound();
				return;
			}
			
			
			levelsss.Click();			
		}
		
		/// <summary>
		/// Does nothing when m_Clickable is false. Otherwise it shows the pushed material, then
		/// sets the current level and chapter in progression and LevelManager, and stores
		/// LastChapterPlayed before Save so the chapter is written out. Audio switches to in-level,
		/// and the scene load comes last.
		/// </summary>
		void Click()
		{
			if(!m_Clickable)
				return;

			UpdateState(m_State,true,m_minimized);
			
			// Load le niveau en question !
			ProgressionStatusManager.Instance.LoadAndSetCurrentLevel(m_LvlStat);
			
			ToLoad = LevelBank.Instance.GetLevel(m_LvlStat.id);
			
			ProgressionStatusManager.Instance.currentChapter = m_ChapStatus;
			LevelManager.Instance.SetCurrentChapter(m_ChapStat);
			
			ScWorldMap.CurrentChapterNumber = m_CurrentChapterNumber;
			ProgressionStatusManager.Instance.Status.LastChapterPlayed = m_CurrentChapterNumber;
			ProgressionStatusManager.Instance.Save();
			
			AudioAmbientManager.Instance.SetIsInsideLevel (true);
			ScBase.PlayLoadLevelSound();
			
			ScBase.m_ScBaseInst.LoadLevel("ScPlayLevel");			
			
		}
	
		/// <summary>
		/// Applies half the given alpha to the tint of this button and of m_PicTuto (both take this
		/// button's tint RGB), and the full alpha to m_PicName's main colour. For example, 0.8
		/// gives 0.4 on the tints and 0.8 on the name.
		/// </summary>
		public void SetAlpha(float _alpha)
		{
			Color col = GetComponent<Renderer>().material.GetColor("_TintColor");
			col.a = _alpha/2;
			m_PicTuto.GetComponent<Renderer>().material.SetColor("_TintColor",col);
			GetComponent<Renderer>().material.SetColor("_TintColor",col);
			
			col = m_PicName.GetComponent<Renderer>().material.color;
			col.a = _alpha;
			m_PicName.GetComponent<Renderer>().material.color = col;
		}
	}
}
