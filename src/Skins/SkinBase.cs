namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Root of every skin: a skin can be cloned, and a clone takes its values with Copy.
	/// </summary>
	public abstract class SkinBase
	{
		public abstract SkinBase Clone();

		public virtual void Copy(SkinBase _Src)
		{
		}
	}
}
