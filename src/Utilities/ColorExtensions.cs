/*
 * Builds a Color from a dictionary holding r, g, b and a entries. Each missing channel falls back
 * to m_ColorDefault, which callers can set before the call.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Json;
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
public static class ColorExtensions
{
    public static Color m_ColorDefault = Color.black;
    public static Color DecodeJson(this Color _col, Dictionary<string, object> _dico)
	{
		Color _outCol = Color.black;
		JsonRequest _request = new JsonRequest(_dico);
		_outCol.r = _request.OptionalFloatField("r", m_ColorDefault.r);
		_outCol.g = _request.OptionalFloatField("g", m_ColorDefault.g);
		_outCol.b = _request.OptionalFloatField("b", m_ColorDefault.b);
		_outCol.a = _request.OptionalFloatField("a", m_ColorDefault.a);
        // The default goes back to black after each decode, so a custom default applies only to
        // the next call.
        m_ColorDefault = Color.black;
        return _outCol;
	}
}

}
