/*
 * Event payload for changing the gloves. Each constructor fills the material pair, the mesh pair
 * or both, and members left unset stay null so the matching ControllerHand handler skips them. A
 * TypeSwap left unset defaults to its first member, RIGHT, whose value is 0.
 */
using UnityEngine;
using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.BasicInteractions
{
    public class OnGlovesUpdate : CoreEvent
    {
        public Mesh mesh;
        public Material material;
        public ControllerHand.TypeSwap swapMaterial;
        public ControllerHand.TypeSwap swapMesh;

        public OnGlovesUpdate() { }

        public OnGlovesUpdate(Material material, ControllerHand.TypeSwap swapMaterial) : base()
        {
            this.material = material;
            this.swapMaterial = swapMaterial;
        }

        public OnGlovesUpdate(Mesh mesh, ControllerHand.TypeSwap swapMesh)
        {
            this.mesh = mesh;
            this.swapMesh = swapMesh;
        }

        public OnGlovesUpdate(Material material, ControllerHand.TypeSwap swapMaterial, Mesh mesh, ControllerHand.TypeSwap swapMesh)
        {
            this.material = material;
            this.swapMaterial = swapMaterial;
            this.mesh = mesh;
            this.swapMesh = swapMesh;

        }

        public override string GetKey()
        {
            return key;
        }

        /// <summary>
        /// Hides CoreEvent's static key in the same way as OnAnimationUpdate, which is why GetKey
        /// is overridden.
        /// </summary>
        protected static new string key = "GlovesUpdate";
    }
}
