/*
 * Keeps the level's list of macarons and answers queries about them. Group IDs link markers into
 * sets across lines. Queries cover which markers sit on a line, whether several lines share a
 * group, and which marker is near another. Creation and removal of single markers go through the
 * level's element graph manager, while membership in m_LMac is decided by FindIfAlreadyExistMac:
 * same line and same group. Dragging a marker can pull other groups on its line into its own
 * group, and two parallel lines can be given a fresh pair of markers in a new group.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Utilities;
namespace TalreLin.Geometry.Core.Elements
{
    public class ElementMacaronManager
    {
        public List<ElementMacaron> m_LMac;
        public bool m_DrawElt = true;

        public ElementMacaronManager()
        {
            m_LMac = new List<ElementMacaron>();
        }

        /// <summary>
        /// Adding is refused when a macaron with the same group already lies on the same line. The
        /// return value says whether the macaron was added.
        /// </summary>
        public bool Add(ElementMacaron _mac)
        {
            if (FindIfAlreadyExistMac(_mac) == null)
            {
                m_LMac.Add(_mac);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the stored equivalent, which may be a different instance from _mac. That one's
        /// skin is destroyed before it leaves the list.
        /// </summary>
        public bool RemoveElt(ElementMacaron _mac)
        {
            ElementMacaron eltExist = FindIfAlreadyExistMac(_mac);
            if (eltExist != null)
            {
                eltExist.DestroySkin();
                m_LMac.Remove(eltExist);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first match in list order. The line test is measured from _mac's own line,
        /// with a tolerance of 1.
        /// </summary>
        public ElementMacaron FindIfAlreadyExistMac(ElementMacaron _mac)
        {
            for (int i = 0; i < m_LMac.Count; i++)
            {
                if (_mac.IsOnSameLine(m_LMac[i]) && m_LMac[i].m_GroupID == _mac.m_GroupID)
                {
                    return m_LMac[i];
                }
            }

            return null;
        }

        public bool LinesGetSameMacaron(List<ElementLineBase> _lines)
        {
            return LinesGetSameMacaron(_lines.ToArray());
        }

        /// <summary>
        /// Counts macarons per group ID over all lines and returns true when some group reaches the
        /// number of lines. For lines A and B each holding a group-3 macaron, the count is 2 ≥ 2,
        /// so true. The count is per macaron, so two group-3 macarons on A alone also reach 2. An
        /// empty array returns false.
        /// </summary>
        public bool LinesGetSameMacaron(params ElementLineBase[] _lines)
        {
            Dictionary<int, int> iDict = new Dictionary<int, int>();

            for (int i = 0; i < _lines.Length; i++)
            {
                List<ElementMacaron> macFromLine = GetLMacOnLine(_lines[i]);
                for (int j = 0; j < macFromLine.Count; j++)
                {
                    if (iDict.ContainsKey(macFromLine[j].m_GroupID))
                    {
                        iDict[macFromLine[j].m_GroupID] += 1;
                    }
                    else
                    {
                        iDict.Add(macFromLine[j].m_GroupID, 1);
                    }
                }
            }

            foreach (var k in iDict.Keys)
            {
                if (iDict[k] >= _lines.Length)
                {
                    return true;
                }
            }

            return false;
        }

        public void Draw()
        {
            for (int i = 0; i < m_LMac.Count; i++)
            {
                m_LMac[i].Draw();
            }
        }

        /// <summary>
        /// A line that is not exactly an ElementLine is rebuilt as one through the same endpoints,
        /// so the sector test uses ElementLine's version. A macaron qualifies when it is within 3
        /// units, inside the sector, and parallel within 0.01 in either direction.
        /// </summary>
        public List<ElementMacaron> GetLMacOnLine(ElementLineBase element)
        {
            BugFix.FailIf(element == null, "ElementMacaronManager.GetLMacOnLine: null _elt");

            List<ElementMacaron> ret = new List<ElementMacaron>();

            ElementLine line = null;
            if (element.GetType() != typeof(ElementLine))
            {
                line = new ElementLine(element.m_P1, element.m_P2, ElementBase.State.Constructed);
            }
            else
            {
                line = (ElementLine)element;
            }

            Vector2 lDir = line.GetDirection(line.m_P1);
            for (int i = 0; i < m_LMac.Count; ++i)
            {
                bool isOnLine = ElementFunction.LineTouchPnt(m_LMac[i].m_Pnt, line.m_P1, line.m_P2, 3f);
                bool isInSegment = line.PntIsInSector(m_LMac[i].m_Pnt);
                bool isParallel = EqualityUtility.AreSameDirection(lDir, m_LMac[i].m_Direction, 0.01f) || EqualityUtility.AreSameDirection(lDir, -1 * m_LMac[i].m_Direction, 0.01f);
                if (isOnLine && isInSegment && isParallel)
                {
                    ret.Add(m_LMac[i]);
                }
            }
            return ret;
        }

        public List<ElementMacaron> GetLMacOnLine(ElementCargoLine element)
        {
            return GetLMacOnLine(element.GetLineSupport());
        }

        /// <summary>
        /// Without _macPara, every macaron of the group is returned. With it, only those parallel
        /// to _macPara in either sense are kept, within a tolerance of 0.01.
        /// </summary>
        public List<ElementMacaron> GetMacaronFromGroupID(int _Group, ElementMacaron _macPara = null)
        {
            List<ElementMacaron> ret = new List<ElementMacaron>();

            for (int i = 0; i < m_LMac.Count; ++i)
            {
                if (m_LMac[i].m_GroupID == _Group)
                {
                    bool add = true;
                    if (_macPara != null)
                    {
                        if (!EqualityUtility.AreSameDirection(_macPara.m_Direction, m_LMac[i].m_Direction, 0.01f) &&
                            !EqualityUtility.AreSameDirection(_macPara.m_Direction, -1 * m_LMac[i].m_Direction, 0.01f))
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        ret.Add(m_LMac[i]);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Touching means being on the same line and less than 15 units apart.
        /// </summary>
        public static bool MacTouchMac(ElementMacaron _m1, ElementMacaron _m2)
        {
            BugFix.FailIf(_m1 == null, "EltMacaronMgr.MacTouchMac: null _m1");
            BugFix.FailIf(_m2 == null, "EltMacaronMgr.MacTouchMac: null _m2");

            if (_m1.IsOnSameLine(_m2) && Vector2.Distance(_m1.m_Pnt, _m2.m_Pnt) < 15f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first other macaron that touches. The instance itself is skipped by
        /// reference.
        /// </summary>
        public ElementMacaron MacTouchAnotherMac(ElementMacaron _mac)
        {
            for (int i = 0; i < m_LMac.Count; i++)
            {
                if (m_LMac[i] != _mac && MacTouchMac(_mac, m_LMac[i]))
                {
                    return m_LMac[i];
                }
            }

            return null;
        }

        /// <summary>
        /// For each other macaron on _src's line, S is where the drag started, snapped onto that
        /// line. That macaron's whole group switches to _src's group in either of two cases. In the
        /// first, it lies exactly in the same direction from S as _src, but closer to S, and
        /// belongs to another group, meaning _src was dragged past it. In the second, it is within
        /// 60 units of _src. Example: S at 0 and the other at 30 on the same side, with _src
        /// dragged to 80, gives 80 &gt; 30. Switched macarons get a new material, a refreshed
        /// character and a sound each.
        /// </summary>
        public void TransformedMacaron(ElementMacaron _src, Vector2 _dragStart)
        {
            ElementLine towardLine = LevelController.instance.elementGraphManager.GetLineFromMacaron(_src);
            List<ElementMacaron> sameLineMac = GetLMacOnLine(towardLine);
            for (int i = 0; i < sameLineMac.Count; i++)
            {
                if (_src.m_ID == sameLineMac[i].m_ID) continue;

                float dlS = Vector2.Distance(_src.m_Pnt, towardLine.Snap(_dragStart));
                float dM = Vector2.Distance(sameLineMac[i].m_Pnt, towardLine.Snap(_dragStart));
                float dMS = Vector2.Distance(sameLineMac[i].m_Pnt, _src.m_Pnt);
                if (((_src.m_Pnt - towardLine.Snap(_dragStart)).normalized == (sameLineMac[i].m_Pnt - towardLine.Snap(_dragStart)).normalized && dlS > dM && sameLineMac[i].m_GroupID != _src.m_GroupID) || dMS < 60)
                {
                    List<ElementMacaron> macGroup = GetMacaronFromGroupID(sameLineMac[i].m_GroupID);
                    for (int j = 0; j < macGroup.Count; j++)
                    {
                        if (macGroup[j].m_GroupID != _src.m_GroupID)
                        {
                            macGroup[j].SetGroupID(_src.m_GroupID);
                            macGroup[j].m_Material = macGroup[j].m_HSV.CreateHSVMaterial();
                            macGroup[j].RefreshCharacter();
                            AudioManager.PlayClip2D("Sounds/Gameplay/Swish");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a pair (i, j) with j &gt; i that is in the same place, in the same group, and with
        /// points within 0.1. Macaron i is then removed through the graph manager. The i-- with
        /// break makes the outer loop look at index i again after the removal.
        /// </summary>
        public void CleanMacaron()
        {
            for (int i = 0; i < m_LMac.Count; i++)
            {
                for (int j = i + 1; j < m_LMac.Count; j++)
                {
                    if (i != j && m_LMac[i].IsSamePlace(m_LMac[j]) && m_LMac[i].m_GroupID == m_LMac[j].m_GroupID && EqualityUtility.AreSamePoint(m_LMac[i].m_Pnt, m_LMac[j].m_Pnt, 0.1f))
                    {
                        LevelController.instance.elementGraphManager.RemoveElt(m_LMac[i], true);
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True when a macaron in the same group on the same line is stored. It does not have to be
        /// this instance.
        /// </summary>
        public bool ContainMac(ElementMacaron _mac)
        {
            ElementMacaron foundMac = FindIfAlreadyExistMac(_mac);
            return foundMac != null && m_LMac.Contains(foundMac);
        }

        /// <summary>
        /// Works only for parallel lines that do not already share a group. Each line gets a
        /// macaron in a new group, colored from its HSV at 0.8. SetPos then projects _Pos onto each
        /// macaron's line, which replaces the random placement from the constructor. Both are added
        /// through the graph manager.
        /// </summary>
        public bool CreateMacOnPara(ElementLineBase _para1, ElementLineBase _para2, Vector2 _Pos)
        {
            if (ElementFunction.AreLinesParallel(_para1, _para2) &&
                !LevelController.instance.elementGraphManager.elementMacaronManager.LinesGetSameMacaron(_para1, _para2))
            {
                ElementMacaron mac1 = new ElementMacaron(_para1);
                ElementMacaron mac2 = new ElementMacaron(_para2);

                int group = LevelController.instance.elementGraphManager.GetAvailableGroup();

                mac1.SetGroupID(group);
                mac2.SetGroupID(group);

                mac1.SetSkinColor(mac1.m_HSV.ComputeRGB(0.8f));
                mac2.SetSkinColor(mac2.m_HSV.ComputeRGB(0.8f));

                mac1.SetPos(_Pos);
                mac2.SetPos(_Pos);

                LevelController.instance.elementGraphManager.AddElt(mac1);
                LevelController.instance.elementGraphManager.AddElt(mac2);

                // One silent beam per macaron runs from the click position to the new point. Each
                // is tinted with that macaron's HSV and fades out over 0.5.
                ActionThunder thunder = new ActionThunder(_Pos, mac1.m_Pnt, 0.6f);
                thunder.SetFadeOut(true, 0.5f);
                thunder.SetSnapAlpha(0f);
                thunder.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(mac1.m_HSV, 1f));
                thunder.m_PlaySound = false;
                ActionThunder thunder1 = new ActionThunder(_Pos, mac2.m_Pnt, 0.6f);
                thunder1.SetFadeOut(true, 0.5f);
                thunder1.SetSnapAlpha(0f);
                thunder1.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(mac2.m_HSV, 1f));
                thunder1.m_PlaySound = false;

                LevelController.instance.actionManager.Add(thunder);
                LevelController.instance.actionManager.Add(thunder1);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The same three tests as GetLMacOnLine, applied to a single macaron: within 3 units,
        /// inside the sector, and parallel within 0.01.
        /// </summary>
        public static bool MacOwnToLine(ElementMacaron _mac, ElementLineBase _line)
        {
            ElementLine line = null;
            if (_line.GetType() != typeof(ElementLine))
            {
                line = new ElementLine(_line.m_P1, _line.m_P2, ElementBase.State.Constructed);
            }
            else
            {
                line = (ElementLine)_line;
            }

            Vector2 lDir = line.GetDirection(line.m_P1);

            bool isOnLine = ElementFunction.LineTouchPnt(_mac.m_Pnt, line.m_P1, line.m_P2, 3f);
            bool isInSegment = line.PntIsInSector(_mac.m_Pnt);
            bool isParallel = EqualityUtility.AreSameDirection(lDir, _mac.m_Direction, 0.01f) || EqualityUtility.AreSameDirection(lDir, -1 * _mac.m_Direction, 0.01f);
            return isOnLine && isInSegment && isParallel;
        }

        /// <summary>
        /// Returns the first macaron on the line with the given group, or null.
        /// </summary>
        public ElementMacaron GetMacOnLine(ElementLineBase _line, int _GroupId)
        {
            List<ElementMacaron> sMac = GetLMacOnLine(_line);
            if (sMac != null)
            {
                for (int i = 0; i < sMac.Count; i++)
                {
                    if (sMac[i].m_GroupID == _GroupId)
                    {
                        return sMac[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Needs at least two lines. It takes the first group found on the first line that also has
        /// a macaron on every other line. It then returns one macaron per line in that group, in
        /// the order of the lines. When no such group exists it returns null, not an empty list.
        /// </summary>
        public List<ElementMacaron> GetSameMacFromLines(params ElementLineBase[] _lines)
        {
            List<ElementMacaron> retMac = new List<ElementMacaron>();

            if (_lines.Length >= 2)
            {
                if (LinesGetSameMacaron(_lines))
                {
                    List<ElementMacaron> mac = GetLMacOnLine(_lines[0]);
                    for (int i = 0; i < mac.Count; i++)
                    {
                        int group = mac[i].m_GroupID;
                        bool isOnSameGroup = true;
                        for (int j = 1; j < _lines.Length; j++)
                        {
                            ElementMacaron eltMac = GetMacOnLine(_lines[j], group);
                            if (eltMac == null)
                            {
                                isOnSameGroup = false;
                                break;

                            }
                        }

                        if (isOnSameGroup)
                        {
                            for (int j = 0; j < _lines.Length; j++)
                            {
                                ElementMacaron eltMac = GetMacOnLine(_lines[j], group);
                                retMac.Add(eltMac);
                            }

                            return retMac;

                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the macarons into a new list typed as ElementBase, in the same order.
        /// </summary>
        public static List<ElementBase> GetBaseListFromLMac(List<ElementMacaron> _lmac)
        {
            List<ElementBase> lBase = new List<ElementBase>();
            for (int i = 0; i < _lmac.Count; ++i)
            {
                lBase.Add(_lmac[i]);
            }
            return lBase;
        }
    }
}
