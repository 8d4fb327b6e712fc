/*
 * On Start, moves this transform to first among its siblings, so it draws beneath them.
 */
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class SetAsFirstSibling : MonoBehaviour
    {
        void Start() 
        {
            transform.SetAsFirstSibling();
        }
    }
}
