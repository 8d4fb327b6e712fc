using System;
using UnityEngine;

using NorviMex.Tools.Errors;

/// <summary>
/// Scriptable Instance Checkable error !
/// It may be instanciated as many times as desired
/// OR
/// Set as unique in configuration
/// </summary>
[AttributeUsage (AttributeTargets.Class)]
public class ErrorCheckerMultiInstance : Attribute
{

}
