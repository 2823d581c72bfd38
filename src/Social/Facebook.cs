using System;
using UnityEngine;

namespace TalreLin.Geometry.Social
{
	/// <summary>
	/// Sharing on Facebook through its web share dialog.
	/// </summary>
	public static class Facebook
	{
		/// <summary>
		/// Whether the share button is offered: always, but in the school version.
		/// </summary>
		public static bool CanFeatureFacebookShare(bool _IsSchoolVersion)
		{
			return !_IsSchoolVersion;
		}

		/// <summary>
		/// Opens the feed dialog for the app _AppId, sharing _Link; the empty fields are left out.
		/// </summary>
		public static void OpenFacebookShare(string _AppId, string _Link, string _Picture, string _Name, string _Caption, string _Description, string _RedirectUri)
		{
			string url = "https://www.facebook.com/dialog/feed?app_id=" + Uri.EscapeDataString(_AppId)
				+ Param("link", _Link) + Param("picture", _Picture) + Param("name", _Name)
				+ Param("caption", _Caption) + Param("description", _Description) + Param("redirect_uri", _RedirectUri);
			Application.OpenURL(url);
		}

		private static string Param(string _Key, string _Value)
		{
			return string.IsNullOrEmpty(_Value) ? "" : "&" + _Key + "=" + Uri.EscapeDataString(_Value);
		}
	}
}
