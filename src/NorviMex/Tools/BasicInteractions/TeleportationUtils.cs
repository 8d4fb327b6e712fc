using System.Collections;
using UnityEngine;
using NorviMex.Tools.VALSARIO;
using VALSARIO = NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions
{
    /// <summary>
    /// Utility class to facilitate teleportation.
    /// </summary>
    public class TeleportationUtils : MonoBehaviour {
        #region FIELDS
        protected static Coroutine _fadeAndTeleportCoroutine = null;
        #endregion FIELDS

        #region TELEPORT

        protected static IEnumerator FadeAndTeleportCoroutine(System.Action teleportAction, float time = 0.6f)
        {
            VALSARIO.VALSARIO_ScreenFade.Start(Color.black, time * 0.45f);
            yield return new WaitForSeconds(time * 0.55f);
            teleportAction();
            VALSARIO.VALSARIO_ScreenFade.Start(Color.clear, time * 0.45f);
            yield return new WaitForSeconds(time * 0.45f);
            _fadeAndTeleportCoroutine = null;
        }

        /// <summary>
        /// Teleports the boundaries of the rig to a specified position and points it to a specified direction.
        /// </summary>
        /// <param name="target">The target transform to follow the position and the direction.</param>
        public static void PlayerRigTeleportAndLook(Transform target)
        {
            PlayerRigTeleportAndLook(target.position, target.forward);
        }

        /// <summary>
        /// Teleports the boundaries of the rig to a specified position and points it to a specified direction.
        /// </summary>
        /// <param name="position">The target world position.</param>
        /// <param name="forward">The target world direction.</param>
        public static void PlayerRigTeleportAndLook(Vector3 position, Vector3 forward)
        {
            if (VALSARIO.VALSARIO_SDKManager.instance == null || VALSARIO.VALSARIO_SDKManager.instance.loadedSetup == null)
            {
                return;
            }

            Transform boundaries = VALSARIO.VALSARIO_SDKManager.instance.loadedSetup.actualBoundaries.transform;

            if (boundaries != null)
            {
                boundaries.position = position;
                boundaries.forward = forward;
            }
        }

        public static void FadeAndTeleport(Transform t, float time = 0.6f)
        {
            FadeAndTeleport(t.position, t.forward, time);
        }

        /// <summary>
        /// Fade to Black then teleports the boundaries of the rig to a specified position and points it to a specified direction.
        /// </summary>
        /// <param name="position">The target world position.</param>
        /// <param name="forward">The target world direction.</param>
        /// <param name="time">The fade animation time.</param>
        public static void FadeAndTeleport(Vector3 position, Vector3 forward, float time = 0.6f)
        {
            if (VALSARIO_SDKManager.instance == null)
            {
                Debug.LogError("Can't fade when VALSARIO_SDKManager.instance is null");
                return;
            }

            if (_fadeAndTeleportCoroutine != null)
            {
                VALSARIO_SDKManager.instance.StopCoroutine(_fadeAndTeleportCoroutine);
            }

            _fadeAndTeleportCoroutine = VALSARIO_SDKManager.instance.StartCoroutine(
                FadeAndTeleportCoroutine(() => { PlayerRigTeleportAndLook(position, forward); }, time));
        }
        #endregion TELEPORT

        #region TELEPORT AS CHILD
        /// <summary>
        /// Sets the boundaries of the rig transform as the child of a target transform.
        /// </summary>
        /// <param name="target">The target transform to put the boundaries transform inside.</param>
        /// <param name="forcePlacement">Should the transform be re-placed to align with target when setted up. Even whito unity local movements.</param>
        /// <param name="useHeadAsAnchorpoint">Should the relative position of the head be used as the alignment point when using forcePlacement.</param>
        public static void TeleportAsChild(Transform target, bool forcePlacement, bool useHeadAsAnchorpoint)
        {
            if (VALSARIO.VALSARIO_SDKManager.instance == null || VALSARIO.VALSARIO_SDKManager.instance.loadedSetup == null)
            {
                return;
            }

            Transform boundaries = VALSARIO.VALSARIO_SDKManager.instance.loadedSetup.actualBoundaries.transform;
            Transform head = VALSARIO.VALSARIO_SDKManager.instance.loadedSetup.actualHeadset.transform;

            if (boundaries != null)
            {
                boundaries.SetParent(target, false);


                if (forcePlacement)
                {
                    Vector3 headLocalPosition = head.localPosition;

                    if (!useHeadAsAnchorpoint)
                    {
                        headLocalPosition.y = 0f;
                    }
                    else
                    {
                        headLocalPosition.y = boundaries.InverseTransformPoint(head.position).y;
                    }
                    Quaternion q = Quaternion.Euler(0f, -head.localEulerAngles.y, 0f);
                    boundaries.localPosition = -1 * (q * headLocalPosition);
                    boundaries.localRotation = q;
                }
            }
        }

        public static void FadeAndTeleportAsChild(Transform target, bool forcePlacement, bool useHeadAsAnchorpoint, float time = 0.6f)
        {
            if (VALSARIO_SDKManager.instance == null)
            {
                Debug.LogError("Can't fade when VALSARIO_SDKManager.instance is null");
                return;
            }

            if (_fadeAndTeleportCoroutine != null)
            {
                VALSARIO_SDKManager.instance.StopCoroutine(_fadeAndTeleportCoroutine);
            }

            _fadeAndTeleportCoroutine = VALSARIO_SDKManager.instance.StartCoroutine(
                FadeAndTeleportCoroutine(() => { TeleportAsChild(target, forcePlacement, useHeadAsAnchorpoint); }, time));
        }
        #endregion TELEPORT AS CHILD
        #region TELEPORT WITH HEAD AT CENTER
        /// <summary>
        /// Teleports the boundaries of the rig to a specified position and points it to a specified direction.
        /// </summary>
        /// <param name="target">The target transform to follow the position and the direction.</param>
        public static void TeleportWithHeadAtCenter(Transform target)
        {
            TeleportWithHeadAtCenter(target.position, target.rotation);
        }

        /// <summary>
        /// Teleports the boundaries of the rig to a specified position and points it to a specified direction.
        /// </summary>
        /// <param name="position">The target world position.</param>
        /// <param name="rotation">The target world rotation.</param>
        public static void TeleportWithHeadAtCenter(Vector3 position, Quaternion? rotation = null)
        {
            if (VALSARIO.VALSARIO_SDKManager.instance == null || VALSARIO.VALSARIO_SDKManager.instance.loadedSetup == null)
            {
                return;
            }

            Transform boundaries = VALSARIO.VALSARIO_SDKManager.instance.loadedSetup.actualBoundaries.transform;
            Transform head = VALSARIO.VALSARIO_SDKManager.instance.loadedSetup.actualHeadset.transform;

            if (boundaries != null)
            {
                boundaries.position = position;
                if (rotation != null)
                {
                    var rot = rotation.Value;
                    boundaries.SetPositionAndRotation(position, rot);
                    var angle = Mathf.DeltaAngle(head.rotation.eulerAngles.y, rot.eulerAngles.y);
                    boundaries.rotation = Quaternion.Euler(0, angle, 0) * boundaries.rotation;
                }

                Vector3 diff = boundaries.position - head.position;
                diff.y = 0;
                boundaries.position += diff;
            }
        }
        public static void FadeAndTeleportWithHeadAtCenter(Transform t, float time = 0.6f)
        {
            FadeAndTeleportWithHeadAtCenter(t.position, t.rotation, time);
        }

        /// <summary>
        /// Fade to Black then teleports the boundaries of the rig to a specified position and points it to a specified direction.
        /// </summary>
        /// <param name="position">The target world position.</param>
        /// <param name="rotation">The target world rotation.</param>
        /// <param name="time">The fade animation time.</param>
        public static void FadeAndTeleportWithHeadAtCenter(Vector3 position, Quaternion? rotation = null, float time = 0.6f)
        {
            if (VALSARIO_SDKManager.instance == null)
            {
                Debug.LogError("Can't fade when VALSARIO_SDKManager.instance is null");
                return;
            }

            if (_fadeAndTeleportCoroutine != null)
            {
                VALSARIO_SDKManager.instance.StopCoroutine(_fadeAndTeleportCoroutine);
            }

            _fadeAndTeleportCoroutine = VALSARIO_SDKManager.instance.StartCoroutine(
                FadeAndTeleportCoroutine(() => { TeleportWithHeadAtCenter(position, rotation); }, time));
        }

        #endregion TELEPORT WITH HEAD AT CENTER
    }
}
