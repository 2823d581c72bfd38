using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Json;
using System;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementLine : ElementLineBase
    {
        // Function Heritage
        public ElementLine()
        {
            
        }

        public ElementLine(Vector2 _P1, Vector2 _P2, ElementBase.State _State) : base (_P1, _P2, _State)
        {
        }

        public ElementLine(ElementLineBase _lineb, ElementBase.State _State) : base (_lineb.m_P1, _lineb.m_P2, _State)
        {
        }

        public override ElementBase Clone()
        {
            ElementLine el = new ElementLine();
            el.Copy(this);
            return el;
        }

        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementLine)
            {
                ElementLine e = (ElementLine) _Src;
                // Test Parallel

                Vector2 deltaE = e.m_P1 - e.m_P2;
                Vector2 deltaM = m_P1 - m_P2;
                Vector2 P1P1 = e.m_P1 - e.m_P2; //delta P1Mes a Pt Ent
                Vector2 PMmPE = e.m_P1 - m_P2;

				// A line with both points equal counts as matching anything, so it is never added
				// twice.
				if (deltaE.magnitude == 0 || deltaM.magnitude == 0)
				{
					Debug.Log("Erreur : Ligne definit par 2 meme point");
					return true;
				}
                if (ElementFunction.AreParallel(deltaE, deltaM))
                {
                    // Parallel direction and a shared point mean the lines are the same infinite
                    // line.
                    if (PMmPE.magnitude == 0 || ElementFunction.AreParallel(P1P1, PMmPE))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            // An infinite line has no end bound, unlike the base segment test.
            return ElementFunction.LineTouchPnt(_P, m_P1, m_P2, _Dist);
        }

        public override bool PntIsInSector(Vector2 _P)
        {
            return true;
        }


        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);
            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            return base.GetData();
        }

        public override string Serialize()
        {
            string res;
            res = Json.Json.Serialize(this.GetData(), true);
            return res;
        }

        public override Vector2 Snap(Vector2 _pos)
        {
            return ElementFunction.PntProjectedOnLine(_pos, m_P1, m_P2);

        } 

        // Add specific UI to Line infinity
        public static List<Vector2> GetPntShapeLL (Vector2 _P1, Vector2 _P2)
        {
            List<Vector2> Lpnt = new List<Vector2>();
            // Steps of one unit along the direction. Equal points give a zero direction, so only
            // the point itself is returned.
            Vector2 Dir = (_P2 - _P1).normalized;
            Vector2 ppt = _P1;
            if (Dir == Vector2.zero)
            {
                Lpnt.Add(ppt);
                return Lpnt;
            }

            // Trouver une droite parallèle (Pt) qui n'est pas à l'écran
            while (ScreenManager.ScreenReal.Contains(ppt))
                ppt -= Dir;

            // Dessiner tous les points sur la ligne jusqu'à se qu'ils soient TOUS dessiner
            Lpnt.Add(ppt);
            // Walks forward to where the line enters the screen (or until it is past the screen),
            // then in steps of 5 until it leaves it, so the points cover the visible part.
            while (!ScreenManager.ScreenReal.Contains(ppt)
                   && Vector2.Dot(ScreenManager.ScreenReal.center - ppt, Dir) > -ScreenManager.ScreenReal.size.magnitude)
            {
                ppt = ppt + Dir;
                Lpnt.Add(ppt);
            }
            while (ScreenManager.ScreenReal.Contains(ppt))
            {
                ppt = ppt + Dir * 5;
                Lpnt.Add(ppt);
            }
            return Lpnt;
        }
        public override List<Vector2> GetPntShape()
        {
            return GetPntShapeLL(m_P1, m_P2);
        }
    }
}
