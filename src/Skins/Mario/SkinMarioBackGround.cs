/*
 * Mario background that reuses the Picmin background and adds no members.
 */
using TalreLin.Geometry.Skins.Picmin;

namespace TalreLin.Geometry.Skins.Mario
{
	public class SkinMarioBackGround	: SkinPicminBackGround
	{
	}
}
