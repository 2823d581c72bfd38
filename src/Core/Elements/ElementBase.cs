/*
 * Models one drawable element of the geometry board: its identity, a state that drives its skin, a
 * group colour, the time of its last draw and an optional on-screen character. The constructor
 * builds a skin and an initial colour. SetID then derives a lasting colour from the ID string by
 * hashing it into hex digits, and only the first call after construction takes effect. Draw pushes
 * the current state to the skin and records the time, which IsShowMesh reads back. Subclasses
 * override the geometric queries, and static helpers compare element lists by == or by position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements.Shapes;

using ElementBase = TalreLin.Geometry.Core.Elements.ElementBase;
using TalreLin.Geometry.Core.Elements.Characters;

namespace TalreLin.Geometry.Core.Elements
{

    /// <summary>
    /// Description d'un element a afficher sur le terrain.
    /// </summary>
    public class ElementBase: IJsonSerializable<ElementBase>
    {
        /// <summary>
        /// Each value is saved by its name in GetData and parsed back by name in Deserialize, with
        /// Starter as the default; IsTarget treats Target and Target2 alike.
        /// </summary>
        public enum State
        {
            Starter,
            Target,
            Target2,
            TargetComplete,
            Constructed,
            Contextible,
            Unconstructed,
            Default,
            Satisfy,
            StarterShock
        }

        ////////////////////////////////
        //                            //
        //         Properties         //
        //                            //
        ////////////////////////////////
        public int m_GroupID { get; private set; } = -1;
        /// <summary>
        /// Changed only by SetGroupID, and only when a ColorManager instance exists; until then it
        /// stays a default HSV.
        /// </summary>
        public HSV m_HSV { get; private set; } = new HSV();
        /// <summary>
        /// Stores the group and looks up its colour. With no ColorManager instance the group
        /// changes but the previous HSV is kept. -1 is the value of an element never given a group.
        /// </summary>
        public void SetGroupID (int _G)
        {
            m_GroupID = _G;
            if (ColorManager.m_Inst != null)
            {
                m_HSV = ColorManager.m_Inst.GetHSVFromGroup(_G);
            }
        }

        /// <summary>
        /// Read by IsShowMesh; clearing it hides the mesh even right after a Draw.
        /// </summary>
        public bool                                     m_DrawElt = true;
        /// <summary>
        /// Not serialized. The constructor already derives a colour from this initial value, and
        /// SetID replaces it.
        /// </summary>
        public string                                   m_ID = "NA";
        public string                                   m_NameElt = "";
        protected State                                 m_State;
        public bool                                     m_DrawCollision = true;                 // Dessiner la collision avec [Gizmos]
        public float                                    m_TimeOfCreation;                       // Time quand l'element a ete cree
        protected float                                 m_PntSize; // Taille de dessin des points
        public bool                                     m_DrawCharacter = true;
        public TalreLin.Geometry.Skins.SkinEltBase     m_SkinBase;                             // Skin de l'element
        public float                                    m_TimeStamp;                            // Derniere fois ou l'element a ete affiche
        /// <summary>
        /// Static, so one value is shared by every element.
        /// </summary>
        public static float                             m_BaseWidth = 7.0f;
        /// <summary>
        /// Derived from m_ID; m_HasColorID makes AssignColorID compute it only once, so later ID
        /// changes keep the first colour.
        /// </summary>
        private Color                                   m_ColorID;
        private bool                                    m_HasColorID = false;
        public bool                                     m_IsSelected = false;

        public Vector2	m_FxZoom = new Vector2 (1f,1f);
        public float m_LastTimeTouchedInSecond = 0;

        // Getters
        ////////////////////////////////
        public ElementCharacterBase	GetCharacter()
        {
            return m_Character;
        }

        /// <summary>
        /// Set by CreateAndAddCharacter and cleared by RefreshCharacter; while it is non-null no
        /// new character is created.
        /// </summary>
        protected ElementCharacterBase m_Character = null;

        public Material m_CollisionMaterial;
        /// <summary>
        /// Shared source for every element's collision material, loaded on first use by
        /// ComputeCollisionMaterial.
        /// </summary>
        private static Material m_ColosionMaterialBase;

        //////////////////////////////
        //                          //
        //         Methodes         //
        //                          //
        //////////////////////////////
        public ElementBase()
        {
            // Field initialisers run first, so m_ID still holds its initial value when the colour
            // is made below. m_HasColorID stays false, so the first SetID replaces that colour.
            // CreateSkin is virtual, so a subclass override runs before that subclass's own
            // constructor body.
            m_NameElt = this.GetType().Name;
            m_TimeOfCreation = Time.time;
            CreateSkin();
            m_ColorID = CreateColorID(m_ID);
        }

        /// <summary>
        /// Builds a plain ElementBase, so subclasses override this to keep their own type. The
        /// creation time is reset after Copy because Copy carries over the source's time.
        /// </summary>
        public virtual ElementBase Clone()
        {
            ElementBase Elt = new ElementBase();
            Elt.Copy(this);
            Elt.m_TimeOfCreation = Time.time;
            return (Elt);
        }

        /// <summary>
        /// Copies identity, state, point size and colour, looks the group colour up again, and
        /// replaces this element's skin with a clone bound to this element, or with null. Draw
        /// flags, selection, time stamp, zoom and character are not copied.
        /// </summary>
        public virtual void Copy(ElementBase _Src)
        {
            m_State = _Src.m_State;
            m_PntSize = _Src.m_PntSize;
            m_DrawCollision = _Src.m_DrawCollision;
            m_NameElt = _Src.m_NameElt;
            m_ID = _Src.m_ID;
            m_ColorID = _Src.m_ColorID;
            m_HasColorID = _Src.m_HasColorID;
            m_TimeOfCreation = _Src.m_TimeOfCreation;
            SetGroupID(_Src.m_GroupID);
            if (_Src.m_SkinBase != null)
            {
                m_SkinBase = (SkinEltBase)_Src.m_SkinBase.Clone();
                // Without this the cloned skin would still refer to the source element.
                m_SkinBase.element = this;
            }
            else
            {
                 m_SkinBase = null;
            }
        }

        /// <summary>
        /// Creates a new skin bound to this element and drops the reference to any previous one;
        /// called from the constructor and from ResetSkin.
        /// </summary>
        public virtual void CreateSkin()
        {
           m_SkinBase = new SkinEltBase(this);
        }

        /// <summary>
        /// Only unbinds the skin from this element; the m_SkinBase reference itself is kept.
        /// </summary>
        public virtual void DestroySkin()
        {
            if (m_SkinBase != null)
                m_SkinBase.element = null;
        }


        /** 
         * Test si les points des 2 elements sont a la meme place
         */
        public virtual bool IsSamePlace(ElementBase _Src)
        {
            // A base element never matches. The place-based list comparisons rely on subclasses
            // overriding this.
            return (false);
        }

        public virtual bool DoTouch(Vector2 _P, float _Dist)
        {
            return (false);
        }

        /// <summary>
        /// Pushes the current state to the skin and records the time for IsShowMesh; m_SkinBase
        /// must not be null here.
        /// </summary>
        public virtual void Draw()
        {
            m_SkinBase.SetSkinInfoFromState(m_State);
            m_TimeStamp = Time.time;
        }


        public bool IsShowMesh()
        {
            // True while the last Draw lies within five frame durations. At about 0.0167 s per
            // frame the mesh counts as shown for about 0.083 s after the last Draw.
            return (Time.time - m_TimeStamp) <= Time.deltaTime * 5.0f && m_DrawElt == true;
        }

        /// <summary>
        /// Reads only the two keys written by GetData. A missing name falls back to the runtime
        /// type name and a missing state to Starter; ID and colour are not restored.
        /// </summary>
        public virtual ElementBase Deserialize(Dictionary<string, object> data)
        {
            JsonRequest request = new JsonRequest (data);

            m_NameElt = request.OptionalStringField ("m_Name", this.GetType().Name);
            m_State = request.OptionnalEnumField ("m_State", ElementBase.State.Starter);

            return (this);
        }

        /// <summary>
        /// Does nothing here; subclasses can use the graph manager once every element has been
        /// read.
        /// </summary>
        public virtual void DeserializeSecondPass(ElementGraphManager _graph)
        {

        }

        /**
         * 
         * Json serialization
         * 
         **/
        public virtual Dictionary<string, object> GetData()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
    
            // ID pas besoin d'etre sauvegarder
            // ColorID non plus
            dict.Add ("m_Name",     m_NameElt);
            // The state is stored by enum name, so renaming a State value stops older saved data
            // from parsing to it.
            dict.Add ("m_State",    m_State.ToString());
            return(dict);
        }

        public virtual string Serialize()
        {
            // Serializes whatever GetData returns, so subclasses add saved fields by overriding
            // GetData.
            return Json.Json.Serialize(GetData(), true);
        }   
           
        /** 
         * Snap par rapport a un element de la grille (croix, rect, tri .... )
         */
        public virtual Vector2 Snap(Vector2 _pos) { return Vector2.zero; }

        /// <summary>
        /// Only the flag is stored here; the position is left to subclasses.
        /// </summary>
        public virtual void SetSelected(bool _value, Vector2 _pos)
        {
            m_IsSelected = _value;
        }

        /// <summary>
        /// Returns null here, not an empty list, so callers must check for null.
        /// </summary>
        public virtual List<Vector2> GetPntShape()
        {
            return null;
        }

        public bool IsTarget() 
        { 
            return m_State == State.Target || m_State == State.Target2; 
        }

        public virtual void ResetSkin()
        {
            // Zeroing the time stamp makes IsShowMesh report false until the next Draw, once the
            // game has run for more than five frames.
            CreateSkin();
            m_TimeStamp = 0;
        }

        public void SetID (string _ID) 
        { 
            // The colour follows this ID only if no colour was assigned before (see
            // AssignColorID).
            m_ID = _ID; 
            AssignColorID();
        }

        public Color GetColorID()
        {
            return m_ColorID;
        }

        /// <summary>
        /// The colour is computed from the current m_ID on the first call and left unchanged by
        /// later calls, even if m_ID has changed since. The colour made in the constructor does not
        /// set the flag.
        /// </summary>
        public void AssignColorID()
        {
            if (!m_HasColorID)
            {
                m_HasColorID = true;
                m_ColorID = CreateColorID(m_ID);
            }
        }

        /// <summary>
        /// Hashes the string, turns the hash into eight hex digits in reversed order, and reads the
        /// first six as red, green and blue.
        /// </summary>
        private static Color CreateColorID(string _id)
        {
            return GetColorFromHex(GetHexFromHash(GetHashFromStr(_id)));
        }

        /// <summary>
        /// Computes hash*31 + char for each character, written as (hash &lt;&lt; 5) - hash;
        /// overflow wraps in the default unchecked context. For "AB": 'A' gives 65, then 66 +
        /// (65*32 - 65) = 2081.
        /// </summary>
        private static int GetHashFromStr(string _str)
        {
            int hash = 0;
            for (int i = 0 ; i < _str.Length ; ++i)
            {
                hash = (int)_str[i] + ((hash << 5) - hash);
            }

            return hash;
        }
        private static string GetHexFromHash(int i)
        {
            // Each byte is masked after the shift, so a negative hash still gives exactly eight
            // digits. Reversing the characters puts the lowest byte first, with its two digits
            // swapped: 2081 is 00000821, which reverses to 12800000.
            char[] chrs = ( ((i >> 24) & 0xFF).ToString("X2") +
                            ((i >> 16) & 0xFF).ToString("X2") +
                            ((i >> 8) & 0xFF).ToString("X2") +
                            (i & 0xFF).ToString("X2")).ToCharArray();
            Array.Reverse(chrs);

            return new string(chrs);
        }
        private static Color GetColorFromHex(string hex)
        {
            // Only the first six characters are read, so the highest byte of the hash never
            // affects the colour. 12800000 gives red 0x12 = 18, green 0x80 = 128 and blue 0, and
            // alpha is always 255.
            byte r = Byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = Byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = Byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 255);
        }

        /// <summary>
        /// With _DoItOnSkin false only the field changes, and the skin picks up the state at the
        /// next Draw.
        /// </summary>
        public virtual void SetState (State _st, bool _DoItOnSkin = true)
        {
            m_State = _st;
            if (_DoItOnSkin)
                m_SkinBase.SetSkinInfoFromState(_st);
        }

        public State GetState ()
        {
            return m_State;
        }

        public virtual void SetSkinColor(Color Col)
        {
            // Does nothing when the element has no skin.
            if(m_SkinBase != null)
                m_SkinBase.SetColor(Col);
        }

        public virtual void DrawCollision(Material _mat, Color _col) {}


        #region CharactersManagement
        /// <summary>
        /// Keeps at most one character per element: returns if one exists, and registers a newly
        /// created one with the ElementCharacterManager.
        /// </summary>
        protected virtual void CreateAndAddCharacter() 
        {
            if(m_Character != null)
                return;
            m_Character = CreateCharacter();
            if(m_Character != null)
                ElementCharacterManager.Instance.AddCharacter(m_Character);
        }

        public virtual ElementCharacterBase CreateCharacter()
        {
            return new ElementCharacterBase(this);
        }

        /// <summary>
        /// The HUD character is set up for the given rectangle but is neither registered with the
        /// manager nor stored in m_Character, so the caller keeps it.
        /// </summary>
        public ElementCharacterBase CreateHUDCharacter (Rect _R)
        {
            ElementCharacterBase newchara = CreateCharacter();
            newchara.InitHUD(_R);
            return newchara;
        }

        public virtual void RefreshCharacter()
        {
            // The old character is unregistered and the field cleared before a new one is made.
            // CreateAndAddCharacter returns early while m_Character is set, so the field must be
            // null before that call.
            if(m_Character != null)
            {
                ElementCharacterManager.Instance.RemoveCharacter(m_Character);
                m_Character = null;
            }
            CreateAndAddCharacter();
        }
        #endregion

        /** 
         *
         * Function
         * 
         **/

        public static bool EltListComparaison (bool _listIsTheSame, List<ElementBase> _into, params ElementBase[] _lookFor)
        {
            // True when every _lookFor entry equals, by ==, some _into entry. Each _into entry
            // marks at most one unmatched _lookFor entry, so duplicates need as many matching
            // entries. With _listIsTheSame the counts must also be equal. Example: _into [A, B]
            // and _lookFor [B, A] give true; _into [A] and _lookFor [A, A] give false. A null in
            // _lookFor gives false only when _into is not empty, since that check is inside the
            // loop.
            bool[] sameList = new bool[_lookFor.Length];
            if (_listIsTheSame && _into.Count != sameList.Length)
                return (false);

            for (int j = 0 ; j < sameList.Length  ; ++j)
            {
                sameList[j] = false;
            }

            for (int i = 0; i < _into.Count; ++i)
            {
                for (int j = 0 ; j < _lookFor.Length  ; ++j)
                {
                    if (_lookFor[j] == null)
                        return false;

                    if (sameList[j] == false && _into[i] == _lookFor[j])
                    {
                        sameList[j] = true;
                        break;
                    }
                }        
            }

            for (int j = 0 ; j < sameList.Length  ; ++j)
            {
                if (sameList[j] == false)
                    return (false);
            }

            return (true);
        }

        /// <summary>
        /// Same matching as the array overload above, with _lookFor given as a list.
        /// </summary>
        public static bool EltListComparaison(bool _listIsTheSame, List<ElementBase> _into, List<ElementBase> _lookFor)
        {
            bool[] sameList = new bool[_lookFor.Count];
            if (_listIsTheSame && _into.Count != sameList.Length)
                return (false);

            for (int j = 0; j < sameList.Length; ++j)
            {
                sameList[j] = false;
            }

            for (int i = 0; i < _into.Count; ++i)
            {
                for (int j = 0; j < _lookFor.Count; ++j)
                {
                    if (_lookFor[j] == null)
                        return false;

                    if (sameList[j] == false && _into[i] == _lookFor[j])
                    {
                        sameList[j] = true;
                        break;
                    }
                }
            }

            for (int j = 0; j < sameList.Length; ++j)
            {
                if (sameList[j] == false)
                    return (false);
            }

            return (true);
        }


        /// <summary>
        /// Same matching rules as EltListComparaison. Two shapes match when
        /// ElementFunction.IsSameArea holds for their point lists; any other pair matches when
        /// IsSamePlace of the _into entry returns true.
        /// </summary>
        public static bool EltListComparaisonSamePlace(bool _listIsTheSame, List<ElementBase> _into, params ElementBase[] _lookFor)
        {
            bool[] sameList = new bool[_lookFor.Length];
            if (_listIsTheSame && _into.Count != sameList.Length)
                return (false);

            for (int j = 0 ; j < sameList.Length  ; ++j)
            {
                sameList[j] = false;
            }

            for (int i = 0; i < _into.Count; ++i)
            {
                for (int j = 0 ; j < _lookFor.Length  ; ++j)
                {
                    if (_lookFor[j] == null)
                        return false;

                    if (_into[i] is ElementShapeBase && _lookFor[j] is ElementShapeBase)
                    {
                        if (sameList[j] == false)
                        {
                            if(ElementFunction.IsSameArea(((ElementShapeBase)_into[i]).m_LPnt, ((ElementShapeBase)_lookFor[j]).m_LPnt))
                            {
                                sameList[j] = true;
                                break;
                            }
                        }
                    }
                    else 
                    {
                        if (sameList[j] == false && _into[i].IsSamePlace(_lookFor[j]))
                        {
                            sameList[j] = true;
                            break;
                        }
                    }
                }        
            }

            for (int j = 0 ; j < sameList.Length  ; ++j)
            {
                if (sameList[j] == false)
                    return (false);
            }

            return (true);
        }

        /// <summary>
        /// List form of the overload above, with identical rules.
        /// </summary>
        public static bool EltListComparaisonSamePlace(bool _listIsTheSame, List<ElementBase> _into, List<ElementBase> _lookFor)
        {
            bool[] sameList = new bool[_lookFor.Count];
            if (_listIsTheSame && _into.Count != sameList.Length)
                return (false);

            for (int j = 0; j < sameList.Length; ++j)
            {
                sameList[j] = false;
            }

            for (int i = 0; i < _into.Count; ++i)
            {
                for (int j = 0; j < _lookFor.Count; ++j)
                {
                    if (_lookFor[j] == null)
                        return false;

                    if (_into[i] is ElementShapeBase && _lookFor[j] is ElementShapeBase)
                    {
                        if (sameList[j] == false)
                        {
                            if (ElementFunction.IsSameArea(((ElementShapeBase)_into[i]).m_LPnt, ((ElementShapeBase)_lookFor[j]).m_LPnt))
                            {
                                sameList[j] = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (sameList[j] == false && _into[i].IsSamePlace(_lookFor[j]))
                        {
                            sameList[j] = true;
                            break;
                        }
                    }
                }
            }

            for (int j = 0; j < sameList.Length; ++j)
            {
                if (sameList[j] == false)
                    return (false);
            }

            return (true);
        }

        /// <summary>
        /// Copies the arguments into a new list in order, keeping nulls.
        /// </summary>
        public static List<ElementBase>  GetLEltFromAElt(params ElementBase[] _AElt)
        {
            List<ElementBase> LElt = new List<ElementBase>();

            for (int i = 0 ; i <_AElt.Length ; ++i)
            {
                LElt.Add(_AElt[i]);
            }
            return (LElt);
        }


        /// <summary>
        /// The base material is loaded from Resources once and cached in the static field. Each
        /// call then gives this element its own instance, so changing its colour leaves other
        /// elements unaffected; calling again replaces the previous instance.
        /// </summary>
        public virtual void ComputeCollisionMaterial()
        {
            if(m_ColosionMaterialBase == null)
            {
                m_ColosionMaterialBase = (Material)Resources.Load("Std/Shader/ColorShadMat");          // Pour la collision et le drawcollision
            }
            m_CollisionMaterial = UnityEngine.Object.Instantiate(m_ColosionMaterialBase);
        }
    }
}
