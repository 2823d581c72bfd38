/*
 * Base component that gives the legacy GUI replacements a common screen-point hit test.
 */
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{

public abstract class GUIElementReplacement : MonoBehaviour 
{
    public abstract bool HitTest(Vector3 v);
}


}
