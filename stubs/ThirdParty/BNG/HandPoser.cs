// Stand-in for BNG's HandPoser (VR Interaction Framework's hand poser): the component that puts a hand in a pose.
// The hand has no finger joints here, so the pose it shows is CurrentPose; UpdateHandPose shows a pose at once.
using UnityEngine;

namespace BNG
{
    public class HandPoser : MonoBehaviour
    {
        [Tooltip("The pose the hand shows.")]
        public HandPose CurrentPose;

        public void UpdateHandPose(HandPose handPose, bool lerp)
        {
            CurrentPose = handPose;
        }
    }
}
