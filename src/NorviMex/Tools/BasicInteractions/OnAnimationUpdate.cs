/*
 * Event payload that names a pose and a hand; the parameterless constructor is what listeners pass
 * when they register or remove handlers.
 */
using NorviMex.Tools.Core.Event;
using static NorviMex.Tools.Core.Event.Listener;

namespace NorviMex.Tools.BasicInteractions
{
    public class OnAnimationUpdate : CoreEvent
    {
        public ControllerHand.AnimationPose animationPose;
        public ControllerHand.Hand hand;

        public OnAnimationUpdate() { }

        public OnAnimationUpdate(ControllerHand.AnimationPose animationPose, ControllerHand.Hand hand) : base()
        {
            this.animationPose = animationPose;
            this.hand = hand;
        }

        public override string GetKey() {
            return key;
        }

        /// <summary>
        /// The new keyword hides a static key in CoreEvent. Static members are not virtual, so
        /// GetKey has to be overridden to return this one.
        /// </summary>
        protected static new string key = "AnimationSet";
    }
}
