/*
 * Picks the texture of a night-theme angle element's effect mesh from the element's state and its
 * angle value. SetSkinInfoFromState reads m_AngleValue, resets the color and swaps the mesh
 * renderer's main texture. Clone builds a new skin on the same element and copies this one into
 * it.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Display;
using UnityEngine;

namespace TalreLin.Geometry.Skins.Nigth
{
    public class SkinNightAngle : SkinEltBase
    {
        public SkinNightAngle(ElementBase element) : base(element)
        {
        }

        override public void SetSkinInfoFromState(ElementBase.State _State)
        {
            // Stays 0 when there is no element; the branches below also test element, so a skin
            // without an element always gets the last texture of its group.
            float v_Value = 0f;
            if(element != null)
            {
                v_Value = ((ElementAngleBase)element).m_AngleValue;
            }

            // Reset to white on every call, whatever the state.
            color = Color.white;
            // States not listed here change nothing but the color.
            switch (_State)
            {
                case ElementBase.State.Default:
                case ElementBase.State.Satisfy:
                case ElementBase.State.Starter:
                case ElementBase.State.StarterShock:
                case ElementBase.State.Target:
                    if (m_SkinFxMeshBehaviour != null)
                    {
                        // This is an exact float comparison: only a value stored as exactly 60 or
                        // exactly 90 picks these textures, and any other angle, such as 45, falls
                        // to the else branch.
                        if (element != null && v_Value == 60f)
                        {
                            m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/EltAngle/angle90rubisRuban");
                        }
                        else if (element != null && v_Value == 90f)
                        {
                            m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/EltAngle/angle90Metal");
						}
						else
						{
							m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/EltAngle/grisRuban");
						}
						// Scale is reset to one only for these five states; the Contextible branch
						// leaves the current scale as it is.
						if (m_SkinFxMeshBehaviour != null) m_SkinFxMeshBehaviour.gameObject.transform.localScale = new Vector3(1, 1, 1);
					}
                    break;

                case ElementBase.State.Contextible:
                    if(m_SkinFxMeshBehaviour != null)
					{
						if(element != null && v_Value == 60f)
						{
							m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/EltAngle/angle90rubis");
						}
						else if(element != null && v_Value == 90f)
						{
							m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/EltAngle/angle90MetalRuban");
						}
						else
						{
							m_SkinFxMeshBehaviour.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D>("Skin/Night/EltAngle/gris");
						}

					}
					break;
            }
        }

        override public SkinBase Clone()
        {
            SkinNightAngle v_CloneSkin = new SkinNightAngle(element);
            // Copy runs after construction, so the copied settings override the constructor's
            // defaults.
            v_CloneSkin.Copy(this);

            return v_CloneSkin;
        }
    }
}
