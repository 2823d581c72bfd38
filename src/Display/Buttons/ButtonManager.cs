/*
 * Singleton MonoBehaviour that owns all top-level buttons. AddButton and RemoveButton only queue
 * changes. Update applies the queues at most once per Time.time, removals first, then updates
 * active buttons in enabled layers. FixedUpdate and OnGUI walk the same live list. Buttons are
 * looked up by name, and Pok answers hit tests cached per position for the current Time.time.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Menus.Loading;

namespace TalreLin.Geometry.Display.Buttons
{
	public class ButtonManager : MonoSingleton<ButtonManager>
	{
        /// <summary>
        /// Changes go through the pending lists so handlers running inside the update loop, such as
        /// a delete button removing its own menu, never alter the list being iterated.
        /// </summary>
        public readonly List<Button> buttons;
		private readonly List<Button> buttonsToAdd;
		private readonly List<Button> buttonsToRemove;

		/// <summary>
		/// Names of layers whose buttons are updated, drawn and hit-tested; created in Awake, so
		/// SetLayerEnabled needs Awake to have run.
		/// </summary>
		private List<string> m_LLayers;
		private float m_TimeStamp;
        private bool m_IsActive;

        private float m_PokTimeStamp;
        /// <summary>
        /// Exact-position cache of Pok results, cleared whenever Time.time changes.
        /// </summary>
        readonly Dictionary<Vector2, bool> m_PokHist;

        /// <summary>
        /// Buttons in these layers survive ClearAllBt unless _ForceAllLayers is set.
        /// </summary>
        readonly List<string> m_LPermanentLayers;

        static GOLoader m_Loader;
        static Camera m_LoadCam;

        public ButtonManager()
        {
			buttonsToAdd = new List<Button>();
			buttonsToRemove = new List<Button>();

            m_IsActive = true;

            m_PokHist = new Dictionary<Vector2, bool>();

            m_LPermanentLayers = new List<string>() { "DebugConsole", "HidePanel", "DebugPanel" };

			buttons = new List<Button>();
		}

		void Awake()
		{
			m_LLayers = new List<string>();
			SetLayerEnabled("Main", true);
		}

        public void SetActive( bool _Value)
        {
            m_IsActive = _Value;
        }

		/// <summary>
		/// Rejects null and any name already live or pending, unless that button is queued for
		/// removal. A different object with a taken name returns false; the layer is changed only
		/// when a non-empty name is given.
		/// </summary>
		public bool AddButton(Button _bt, string _layer = "")
		{
			if (_bt != null && (!ButtonExists(_bt) || buttonsToRemove.Contains(_bt)))
			{
				if(_layer!="")
					_bt.Layer = _layer;
				
				buttonsToAdd.Add(_bt);
				return true;
			}
			return false;
		}

		public bool ButtonExists(Button _bt)
		{
			if(_bt != null)
				return ButtonExists(_bt.name);
			
			return false;
		}

		/// <summary>
		/// Compares names only, across live and pending buttons.
		/// </summary>
		public bool ButtonExists(string _name)
		{
			for (int i = 0; i < buttons.Count; i ++)
			{
				if (buttons[i].name == _name)
					return true;
			}

			for (int i = 0; i < buttonsToAdd.Count; i ++)
			{
				if (buttonsToAdd[i].name == _name)
					return true;
			}
			return false; 
		}

		/// <summary>
		/// Removes the first match by name, live list first. Dropping it from the pending adds does
		/// nothing when the match is live.
		/// </summary>
		public bool RemoveButton(string _name)
		{
			if (ButtonExists(_name))
			{
				Button bt = GetButton(_name);
				buttonsToAdd.Remove(bt);
				buttonsToRemove.Add(bt);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Matches by reference in the live list only, so a button still pending addition returns
		/// false.
		/// </summary>
		public bool RemoveButton(Button _bt)
		{
			if (buttons.Contains(_bt))
			{
				buttonsToRemove.Add(_bt);
				return true;
			}
			return false;
		}

		public Button GetButton(Button _bt)
		{
			return GetButton(_bt.name);
		}

		public Button GetButton(string _name)
		{
			if (ButtonExists(_name))
			{
				for (int i = 0; i < buttons.Count; i ++)
				{
					if (buttons[i].name == _name)
						return buttons[i];
				}

                for (int i = 0; i < buttonsToAdd.Count; i++)
                {
                    if (buttonsToAdd[i].name == _name)
                        return buttonsToAdd[i];
                }
			}
			return null;
		}

        public void SetLayerEnabled(string _Layer, bool _Enabled)
        {
            if (!_Enabled)
            {
                m_LLayers.Remove(_Layer);
	        }
	        else if (!m_LLayers.Contains(_Layer))
            {
                m_LLayers.Add(_Layer);
            }
        }

		void Update()
		{
            // The loader lookup runs every call until found, even while inactive; its camera is
            // rendered in OnGUI.
            if (m_Loader == null)
            {
                var t = GameObject.Find("LoadAnim");
                if (t != null)
                {
                    m_Loader = t.GetComponent<GOLoader>();
                    if (m_Loader != null)
                        m_LoadCam = m_Loader.m_Cam;
                }
            }

            if(!m_IsActive)
                return;

            if (m_TimeStamp != Time.time)
            {
                m_TimeStamp = Time.time;

                // Removals run before additions, so a button both removed and re-added in one
                // frame ends up live once. DestroyBt is called only for entries still live.
                for (int i = 0; i < buttonsToRemove.Count; i++)
                {
                    if (buttonsToRemove[i] != null && buttons.Contains(buttonsToRemove[i]))
                    {
                        buttonsToRemove[i].DestroyBt();
                        buttons.Remove(buttonsToRemove[i]);
                    }
                }

                buttonsToRemove.Clear();

                for (int i = 0; i < buttonsToAdd.Count; i++)
                {
                    buttons.Add(buttonsToAdd[i]);
                }

                buttonsToAdd.Clear();

                // Visibility and greyed state are left to Button.Update, which still runs onUpdate
                // for such buttons.
                for (int i = 0; i < buttons.Count; i ++)
                {
                    if (buttons[i] != null && buttons[i].active && m_LLayers.Contains(buttons[i].Layer))
                    {
                        buttons[i].Update();
                    }
                }
            }
		}

        /// <summary>
        /// Unlike Update, this ignores m_IsActive and does not apply pending changes.
        /// </summary>
        void FixedUpdate()
        {
			for (int i = 0; i < buttons.Count; i ++)
			{
				if (buttons[i] != null && buttons[i].active && m_LLayers.Contains(buttons[i].Layer))
				{
					buttons[i].FixedUpdate();
				}
			}
        }
        bool IsButtonInPermanentLayer(Button _Bt)
        {
            return m_LPermanentLayers.Contains(_Bt.Layer);
        }
        /// <summary>
        /// Only queues removals; they take effect on the next Update unless _ForceClearCache
        /// applies them now.
        /// </summary>
        public void ClearAllBt(bool _ForceClearCache = false, bool _ForceAllLayers = false)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                if (_ForceAllLayers||  !IsButtonInPermanentLayer(buttons[i]))
                {
                    buttonsToRemove.Add(buttons[i]);
                }
            }
            if (_ForceClearCache)
                ClearCache();
        }

		void OnGUI()
		{
			// List order is draw order, so later buttons paint over earlier ones.
			for (int i = 0; i < buttons.Count; i ++)
			{
				if (buttons[i] != null && buttons[i].active && buttons[i].IsVisible && m_LLayers.Contains(buttons[i].Layer) && buttons[i].selfDrawn)
				{
					buttons[i].Draw();
                }
			}
            if (m_LoadCam != null)
                m_LoadCam.Render();
        }

		/// <summary>
		/// Applies queued removals at once and calls DestroyBt on every entry, without the
		/// membership check Update uses.
		/// </summary>
		public void ClearCache()
		{
			for (int i = 0; i < buttonsToRemove.Count; i ++ )
			{
				buttons.Remove(buttonsToRemove[i]);
				buttonsToRemove[i].DestroyBt();
			}
			buttonsToRemove.Clear();
		}

        /// <summary>
        /// Repeated queries for the same position in one Time.time reuse the first answer. A button
        /// hit counts only if its layer is enabled and its own Pok, which checks visibility and
        /// active ancestors, succeeds.
        /// </summary>
        public bool Pok(Vector2 _pos)
        {
            if (Time.time != m_PokTimeStamp)
            {
                m_PokTimeStamp = Time.time;
                m_PokHist.Clear();
            }

            if (m_PokHist.ContainsKey(_pos))
                return m_PokHist[_pos];
            
            for (int i = 0; i < buttons.Count; i++)
            {
                if (m_LLayers.Contains(buttons[i].Layer) && buttons[i].Pok(_pos))
                {
                    m_PokHist.Add(_pos, true);
                    return true;
                }
            }
            m_PokHist.Add(_pos, false);
            return false;
		}
	}
}
