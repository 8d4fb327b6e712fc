/*
 * A serializable value that groups a base prefab, lists of modifiers to add and remove, a hand
 * pose and a sound clip for swapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.Hands
{
    [Serializable]
    public struct HandData
    {
        public GameObject basePrefab;
        public List<Modifier> modifiersToAdd;
        public List<Modifier> modifiersToRemove;

        public BNG.HandPose handPose;

        public AudioClip soundOnSwap;
    }
}
