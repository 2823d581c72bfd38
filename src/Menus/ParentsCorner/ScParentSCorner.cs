/*
 * Scene base for the parents' corner; its Start and Update are empty.
 */
using TalreLin.Geometry.Menus.World;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class ScParentSCorner : ScBase
    {
        void Start()
        {

        }

        void Update()
        {
        }
	};
}
