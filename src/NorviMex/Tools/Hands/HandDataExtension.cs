/*
 * Extension helpers for hand data. Clone copies a ScriptableObject through Object.Instantiate and
 * keeps its original name. Overwrite merges two HandData values member by member, preferring
 * newData wherever it is set.
 */
using BNG;
using UnityEngine;

namespace NorviMex.Tools.Hands
{
    public static class HandDataExtension
    {
        // extension to set the clone method for scriptable objects
        public static ScriptableObject Clone(this ScriptableObject original)
        {
            ScriptableObject newObject = Object.Instantiate(original);
            // Object.Instantiate adds a "(Clone)" suffix to the name; this line restores the
            // original name.
            newObject.name = original.name;

            return newObject;
        }

        public static HandData Overwrite(this HandData oldData, HandData newData)
        {
            // A null member or an empty list in newData falls back to oldData, so an empty
            // modifiersToAdd cannot clear the old list. The chosen lists are the same references,
            // not copies.
            return new HandData
            {
                basePrefab = newData.basePrefab != null ? newData.basePrefab : oldData.basePrefab,
                modifiersToAdd = newData.modifiersToAdd != null && newData.modifiersToAdd.Count > 0 ? newData.modifiersToAdd : oldData.modifiersToAdd,
                modifiersToRemove = newData.modifiersToRemove != null && newData.modifiersToRemove.Count > 0 ? newData.modifiersToRemove : oldData.modifiersToRemove,
                handPose = newData.handPose != null ? newData.handPose : oldData.handPose,
                soundOnSwap = newData.soundOnSwap != null ? newData.soundOnSwap : oldData.soundOnSwap
            };
        }
    }
}
