// Stand-in for BNG's HandPose (VR Interaction Framework's hand poser): a pose asset. Its finger joints are not
// needed here: a pose is known by its asset.
using UnityEngine;

namespace BNG
{
    public class HandPose : ScriptableObject
    {
    }
}
