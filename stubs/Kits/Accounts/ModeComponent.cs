// Stand-in for the studio account kit's mode component: at Start the object stays active only if the subclass says it should.
using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
    public abstract class ModeComponent : MonoBehaviour
    {
        protected abstract bool ShouldBeActive();

        void Start()
        {
            gameObject.SetActive(ShouldBeActive());
        }
    }
}
