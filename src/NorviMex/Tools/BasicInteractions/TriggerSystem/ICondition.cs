/*
 * Contract for a check that accepts or rejects a given GameObject.
 */
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{ 
    public interface ICondition
    {
        bool Check(GameObject obj);
    }
}
