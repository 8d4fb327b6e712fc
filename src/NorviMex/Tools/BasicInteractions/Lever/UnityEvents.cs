/*
 * Concrete serializable UnityEvent types, so Unity can store them on components and show them in
 * the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    [Serializable] public class UnityEventFloat : UnityEvent<float> { }

    [Serializable] public class UnityEventInt : UnityEvent<int> { }

    [Serializable] public class UnityEventBool : UnityEvent<bool> { }
}
