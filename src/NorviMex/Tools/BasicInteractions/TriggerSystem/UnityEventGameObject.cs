/*
 * Serializable UnityEvent carrying a GameObject, so Unity can store it on components.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    [Serializable]
    public class UnityEventGameObject : UnityEvent<GameObject>
    {
    }
}
