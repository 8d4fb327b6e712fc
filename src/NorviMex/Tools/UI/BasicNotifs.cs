/*
 * A component whose enable and disable handlers do nothing.
 */
using UnityEngine;
using NorviMex.Tools.Core;

namespace NorviMex.Tools.UI
{
    public class BasicNotifs : MonoBehaviour
    {
        void OnEnable()
        {
        }

        void OnDisable()
        {
        }
    }
}
