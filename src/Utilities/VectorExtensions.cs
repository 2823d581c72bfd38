/*
 * Writes vectors as dictionaries with float values under "x", "y" and, for Vector3, "z", and reads
 * them back through JsonRequest. The two static defaults are shared fallbacks: a caller sets one
 * just before a DecodeJson call, and it holds for that call only.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
public static class VectorExtensions
{
	public static Vector2 m_Vector2Default = Vector2.zero;
	public static Vector3 m_Vector3Default = Vector3.zero;

	public static Dictionary<string, object> ToJson(this Vector2 _vec)
	{
		Dictionary<string, object> _dico = new Dictionary<string, object>();
		_dico.Add("x", _vec.x);
		_dico.Add("y", _vec.y);
		return _dico;
	}

	public static Dictionary<string, object> ToJson(this Vector3 _vec)
	{
		Dictionary<string, object> _dico = new Dictionary<string, object>();
		_dico.Add("x", _vec.x);
		_dico.Add("y", _vec.y);
		_dico.Add("z", _vec.z);
		return _dico;
	}

	/// <summary>
	/// The extended vector is ignored; a missing coordinate takes m_Vector2Default.
	/// </summary>
	public static Vector2 DecodeJson(this Vector2 _vec, Dictionary<string, object> _dico)
	{
		Vector2 _outVec = Vector2.zero;
		JsonRequest _request = new JsonRequest(_dico);
		_outVec.x = _request.OptionalFloatField("x", m_Vector2Default.x);
		_outVec.y = _request.OptionalFloatField("y", m_Vector2Default.y);
		// The reset stops a custom default from reaching later decodes that did not set one.
		m_Vector2Default = Vector2.zero;
		return _outVec;
	}

	/// <summary>
	/// The extended vector is ignored; a missing coordinate (such as z in 2D data) takes
	/// m_Vector3Default.
	/// </summary>
	public static Vector3 DecodeJson(this Vector3 _vec, Dictionary<string, object> _dico)
	{
		Vector3 _outVec = Vector3.zero;
		JsonRequest _request = new JsonRequest(_dico);
		_outVec.x = _request.OptionalFloatField("x", m_Vector3Default.x);
		_outVec.y = _request.OptionalFloatField("y", m_Vector3Default.y);
		_outVec.z = _request.OptionalFloatField("z", m_Vector3Default.z);
		// Reset after every call, as in the Vector2 version.
		m_Vector3Default = Vector3.zero;
		return _outVec;
	}
}

}
