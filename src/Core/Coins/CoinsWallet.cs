/*
 * Keeps the coin count earned in the current level and draws it with an icon on the immediate-mode
 * GUI. Gains from points, from lines and from AddCoins (unless told not to) are also reported to
 * the level's undo manager, while RemoveCoins and SetCoins only change the count. StartAnimation
 * begins a countdown that Update applies. AddCoinsToPlayer moves the current count into the saved
 * progression.
 */
using UnityEngine;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;


namespace TalreLin.Geometry.Core.Coins
{
	public class CoinsWallet
	{
		int m_NbCoins = 0;
		
		float m_WalletDecreaseSpeed = 10f;
		
		float m_CoinsWalletAnim;
		bool m_WalletAnimStarted;
		float m_WalletAnimStartTime;
		float m_WalletAnimDuration;
		
		Rect m_RectCoinTex;
		Rect m_RectCoinBgTex;
		Rect m_RectCoinLabel;

		Texture2D m_TexCoin;
		Texture2D m_TexCoinsBg;
		
		int m_CoinsFromPointValue = 20;
		int m_CoinsFromLineValue = 1;
		
		/// <summary>
		/// Reference-space anchor from which every rect is laid out; rects are converted to screen
		/// space only when drawn.
		/// </summary>
		Vector2 m_RefPos = new Vector2(3f,80f);
			
		public CoinsWallet()
		{
			m_TexCoin = Resources.Load("Skin/Mario/piece") as Texture2D;
			m_TexCoinsBg = Resources.Load("Images/Buttons/CoinsBg") as Texture2D;
			
			m_RectCoinBgTex = new Rect(m_RefPos.x,m_RefPos.y, m_TexCoinsBg.width,m_TexCoinsBg.height);
			m_RectCoinTex = new Rect(m_RefPos.x+10f,m_RefPos.y+17f,m_TexCoin.width,m_TexCoin.height);
			m_RectCoinLabel = new Rect(m_RefPos.x+45f,m_RefPos.y+20f,110f,30f);
			
			Init();
		}
		
		public Vector2 GetCoinsPos()
		{
			// The result is in reference coordinates, since the rect is not passed through
			// AdaptToScreenR here.
			return (m_RectCoinTex.center + new Vector2(18f,29f));	
		}

		public void Init()
		{
			m_NbCoins = 0;
			m_WalletAnimStarted = false;
			m_CoinsWalletAnim = 0f;
		}

		public void StartAnimation()
		{
			// Only the first call takes effect until Init resets the flag.
			if(m_WalletAnimStarted)
				return;
				
			m_WalletAnimStarted = true;
			m_CoinsWalletAnim = m_NbCoins;
				
			m_WalletAnimStartTime = Time.time;
			// The countdown runs at 10 coins per second, so 45 coins take 4.5 s.
			m_WalletAnimDuration = m_NbCoins/m_WalletDecreaseSpeed;
		}
		
		public void AddCoinsToPlayer()
		{
			// add The coins to the users coinwallet
			ProgressionStatusManager.Instance.Status.Coins += m_NbCoins;
		}
		
		public void AddCoinsFromPoint()
		{
			m_NbCoins += m_CoinsFromPointValue;
				
			LevelController.instance.undoManager.AddCoinsGain(m_CoinsFromPointValue);
		}

		public void AddCoinsFromLine()
		{
			m_NbCoins += m_CoinsFromLineValue;
				
			LevelController.instance.undoManager.AddCoinsGain(m_CoinsFromLineValue);
		}

		public void RemoveCoins(int _NbCoins)
		{
			m_NbCoins -= _NbCoins;
		}
		
		public void AddCoins(int _NbCoins,bool _StoreForUndo = true)
		{
			m_NbCoins += _NbCoins;
			
			if(_StoreForUndo)
				LevelController.instance.undoManager.AddCoinsGain(_NbCoins);
		}
		
		public void SetCoins(int _NbCoins)
		{
			m_NbCoins = _NbCoins;
		}

		public int GetCoins()
		{
			return m_NbCoins;
		}

		public void Update()
		{
			if(m_WalletAnimStarted)
			{
				if(Time.time > m_WalletAnimStartTime + m_WalletAnimDuration)
					return;
				
				m_CoinsWalletAnim -= (m_WalletDecreaseSpeed * Time.deltaTime);
				m_CoinsWalletAnim = Mathf.Max(m_CoinsWalletAnim,0f);
				
				// The count itself is overwritten while the countdown runs, so AddCoinsToPlayer
				// adds whatever is left when it is called.
				m_NbCoins = Mathf.FloorToInt(m_CoinsWalletAnim);
			}
		}

		public void OnGUI()
		{
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RectCoinBgTex),m_TexCoinsBg);
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(m_RectCoinTex),m_TexCoin);
			FontManager.Instance.SetStyle("Slappy");
			
			FontManager.Instance.GUILabel(GUIUtility.AdaptToScreenR(m_RectCoinLabel),string.Format("x {0}",m_NbCoins),Color.black, 2, TextAnchor.MiddleLeft);
			
			FontManager.Instance.SetDefaultStyle();
		}
	}
}
