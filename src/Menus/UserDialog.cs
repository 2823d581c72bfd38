/*
 * Shows a yes/no confirmation with immediate-mode GUI from a plain object whose owner must call
 * Start and then forward Update and OnGUI each frame. Start loads the popup textures, localizes
 * the prompt and lays out the background, the buttons and the text area. Update turns Escape,
 * Return or a released touch on a button into the public answer flags. OnGUI fades the popup in
 * and stops drawing it once answered is set. The owner polls answered and answeredYes to read the
 * result.
 */
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Geometry.Utilities.GeometryUtility;

namespace TalreLin.Geometry.Menus
{
	public class UserDialog
	{
		private readonly FontManager fontManager;

		private Texture2D backgroundTexture;

		private Texture2D noTexture;

		private Texture2D yesTexture;

		private Rect backgroundRect;

		private Rect textRect;

		private Rect noRect;

		private Rect yesRect;

		private float startTime;

		private string text = string.Empty;

		public bool answered;

		public bool answeredYes;

		private bool answeredNo;

		private const bool showNo = true;

		public UserDialog(FontManager fontManager)
		{
			this.fontManager = fontManager;
		}

		public void Start(string text)
		{
			backgroundTexture = (Resources.Load("Images/SplashScreen/clavierV2/PopupConfirm") as Texture2D);
			noTexture = (Resources.Load("Images/SplashScreen/clavierV2/Picto_No") as Texture2D);
			yesTexture = (Resources.Load("Images/SplashScreen/clavierV2/Picto_Ok") as Texture2D);
			this.text = TextManager.Get(text, new object[0]);
			// Layout is in reference-screen units: the background is three times the texture's
			// width and twice its height, centred on GUIUtility.IpadScreen, so a 200×100 texture
			// gives a 600×200 popup.
			backgroundRect.width = (float)backgroundTexture.width * 3f;
			backgroundRect.height = (float)backgroundTexture.height * 2f;
			backgroundRect.x = GUIUtility.IpadScreen.x / 2f - backgroundRect.width / 2f;
			backgroundRect.y = GUIUtility.IpadScreen.y / 2f - backgroundRect.height / 2f;
			startTime = Time.time;
			noRect.width = (float)noTexture.width;
			noRect.height = (float)noTexture.height;
			// Both buttons sit two button heights above the background's bottom; No is one button
			// width in from the left edge, and Yes has its left side two widths in from the right
			// edge.
			noRect.x = backgroundRect.x + 1f * noRect.width;
			noRect.y = backgroundRect.y + backgroundRect.height - 2f * noRect.height;
			yesRect.width = (float)yesTexture.width;
			yesRect.height = (float)yesTexture.height;
			yesRect.x = backgroundRect.x + backgroundRect.width - 2f * yesRect.width;
			yesRect.y = backgroundRect.y + backgroundRect.height - 2f * yesRect.height;
			// The button positions above are computed from the unadapted background, so the
			// background is adapted to the real screen only after them.
			backgroundRect = GUIUtility.AdaptToScreenR(backgroundRect, false);
			// The text area is the adapted background shrunk to 66.6% on each axis and kept
			// centred.
			textRect = backgroundRect;
			float num = textRect.width * 0.666f;
			float num2 = textRect.height * 0.666f;
			textRect.x += (textRect.width - num) / 2f;
			textRect.y += (textRect.height - num2) / 2f;
			textRect.width = num;
			textRect.height = num2;
			noRect = GUIUtility.AdaptToScreenR(noRect, false);
			yesRect = GUIUtility.AdaptToScreenR(yesRect, false);
			// Start also resets the answer flags, so calling it again reopens the dialog with a
			// fresh answer.
			ClearAnswers();
		}

		public void ClearAnswers()
		{
			answered = false;
			answeredYes = false;
			answeredNo = false;
		}

		public void Update()
		{
			// Input is ignored for 0.2 s after Start, so the click or key that opened the dialog
			// does not also answer it.
			if (Time.time < startTime + 0.2f)
			{
				return;
			}
			if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape gives the same answer as No; if Yes also fires in the same frame,
				// answeredYes is set as well.
				answered = (answeredNo = true);
			}
			if (MouseFinger.TestButtonUp(noRect, true))
			{
				answered = (answeredNo = true);
			}
			if (MouseFinger.TestButtonUp(yesRect, true) || UnityEngine.Input.GetKeyDown(KeyCode.Return))
			{
				answered = (answeredYes = true);
			}
		}

		public void OnGUI()
		{
			if (answered)
			{
				return;
			}
			Color color = GUI.color;
			float num = 1f;
			// Alpha rises linearly over the first 0.5 s, e.g. 0.25 s after Start gives 0.5.
			if (Time.time < startTime + 0.5f)
			{
				num = (Time.time - startTime) / 0.5f;
			}
			GUI.color = new Color(1f, 1f, 1f, num);
			GUI.DrawTexture(backgroundRect, backgroundTexture);
			GUI.DrawTexture(noRect, noTexture);
			GUI.DrawTexture(yesRect, yesTexture);
			Rect rect = GeometryUtility.ZoomRect(textRect, 0.8f);
			fontManager.GUILabel(rect, text, GUI.color, 3, TextAnchor.MiddleCenter, false, true);
			// Restore the caller's GUI tint so later GUI drawing is not faded.
			GUI.color = color;
		}
	}
}
