/*
 * Base component pairing a UI control with a Parametter. The five virtual value methods do nothing
 * here and are overridden by each control type.
 */
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class UIParametterBehaviour : MonoBehaviour
    {
        public bool selfManaged;

        public Parametter parametter;

        public virtual void UpdateValue()
        {

        }

        public virtual void LoadValue()
        {

        }

        public virtual void SaveValue()
        {

        }

        public virtual void SoftResetValue()
        {

        }

        public virtual void ResetValue()
        {
            
        }
    }
}
