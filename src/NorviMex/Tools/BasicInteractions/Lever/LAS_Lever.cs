/*
 * Drives a lever that turns about its pivot's z axis by following a grabbed handle. The angle is
 * kept between min and max and exposed as a value. On each grabbed frame, Update calls MoveLever,
 * which rotates the lever base by the hand's angular motion, clamps the accumulated angle and
 * refreshes the value. On release, the handle snaps back to its start point and OnLeverReleased
 * fires. With returnToStart set, the lever then creeps back to startAngle once returnDelay has
 * passed. Subclasses hook in through the virtual methods.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class LAS_Lever : MonoBehaviour
    {
        [Header("Scene Objects")]
        [SerializeField] protected VALSARIO_InteractableObject grabZone = null;
        [SerializeField] protected Transform leverBase = null;
        [SerializeField] protected Transform pivot = null;
        [SerializeField] protected Transform grabZoneStartPoint = null;

        [Header("Lever")]
        [Tooltip("The value of the lever, from -1 to 1 or 1")]
        public float value = 0;
        public bool positiveValueOnly = false;
        [Tooltip("Prevent the lever from moving")]
        public bool blocked = false;
        public float min = 0;
        public float max;
        public float startAngle = 0;
        /// <summary>
        /// Degrees accumulated from every rotation applied to the lever base, counting the pose at
        /// Start as 0.
        /// </summary>
        protected float currentAngle = 0;

        private float lastGrabbedTime = 0;
        private Vector3 lastHandPos;
        /// <summary>
        /// True while not grabbed; the first grabbed frame uses it to raise OnGrabbed and record
        /// the hand position once.
        /// </summary>
        private bool firstUse = true;

        public UnityEventFloat OnLeverReleased;
        public UnityEventFloat OnValueUpdate;

        [Header("Return To Start")]
        public bool returnToStart = false;
        [SerializeField] protected float returnMoveSpeed = 10;
        [SerializeField][Range(0, 5)] protected float returnDelay = 1;
        protected bool isMovingToStart = false;

        // Start is called before the first frame update
        protected virtual void Start()
        {
            currentAngle = 0;
            value = currentAngle / (max - min);

            InitialiseStartPos();
        }

        /// <summary>
        /// Set the lever to its start position
        /// </summary>
        protected virtual void InitialiseStartPos()
        {
            startAngle = Mathf.Clamp(startAngle, min, max);
            // Rotates by startAngle from the current pose, which Start has just counted as angle
            // 0.
            MoveLever(startAngle);
        }

        private void OnValidate()
        {
            startAngle = Mathf.Clamp(startAngle, min, max);
        }

        /// <summary>
        /// Move the level from a certain angle
        /// </summary>
        protected virtual void MoveLever(float angle = 0)
        {
            // The handle position is taken in the pivot's space and flattened to its xy plane, so
            // only motion around the pivot's z axis counts.
            Vector3 newHandPos = pivot.InverseTransformPoint(grabZone.transform.position);
            newHandPos.z = 0;
            float _angle = angle;

            // An angle of exactly 0 means follow the hand, using the signed angle between the last
            // and the current hand position. Callers that want no move must therefore not pass 0,
            // which is why SetLeverToValue checks for it.
            if (_angle == 0)
            {
                _angle = Vector3.SignedAngle(lastHandPos, newHandPos, Vector3.forward);
            }

            leverBase.Rotate(new Vector3(0, 0, _angle));
            currentAngle += _angle;

            // lastHandPos only advances while the angle is in range. After hitting a stop, the
            // hand must come back before the lever moves off it.
            if (currentAngle >= min && currentAngle <= max)
            {
                lastHandPos = newHandPos;
            }
            else if (currentAngle < min)
            {
                // Example: min 0 and currentAngle -5 give dif 5, which turns the base back by 5
                // degrees so it sits exactly on min.
                float dif = min - currentAngle;
                currentAngle += dif;
                leverBase.Rotate(new Vector3(0, 0, dif));

            }
            else if (currentAngle > max)
            {
                float dif = currentAngle - max;
                currentAngle -= dif;
                leverBase.Rotate(new Vector3(0, 0, -dif));
            }

            UpdateValue();
        }

        /// <summary>
        /// Update the current value from the current angle
        /// </summary>
        protected void UpdateValue()
        {
            if (!positiveValueOnly)
            {
                // Example: min -45, max 45 and currentAngle 45 give 0.5, or 1 when
                // positiveValueOnly adds the 0.5 offset.
                value = currentAngle / (max - min);
            }
            else
            {
                value = currentAngle / (max - min) + 0.5f;
            }

            OnValueUpdate?.Invoke(value);
        }

        /// <summary>
        /// Set the lever to a certain normalized value
        /// </summary>
        public void SetLeverToValue(float newValue)
        {
            if(positiveValueOnly)
            {
                newValue = Mathf.Clamp(newValue, 0, 1);
            }
            else
            {
                newValue = Mathf.Clamp(newValue, -0.5f, 0.5f);
            }

            OnLeverReleased?.Invoke(newValue);

            // Converts the change in value back into degrees. Example: a range of 90, a value of 0
            // and a newValue of 0.5 give a 45 degree move.
            float dif = newValue - value;
            float angle = (max - min) * dif;
            if (angle != 0)
                MoveLever(angle);

            ResetGrabPoint();

            // OnLeverReleased has already fired with the requested value, and it fires again here
            // with the value actually reached.
            OnUngrabbed();
        }

        private void Update()
        {
            if (grabZone.IsGrabbed())
            {
                if (firstUse)
                {
                    OnGrabbed();

                    lastHandPos = pivot.InverseTransformPoint(grabZone.transform.position);
                    lastHandPos.z = 0;
                    firstUse = false;
                    // A new grab cancels any return that is in progress.
                    isMovingToStart = false;
                }

                // lastGrabbedTime is refreshed only while the lever may move, so the return delay
                // counts from the last unblocked grabbed frame.
                if (!blocked)
                {
                    MoveLever();
                    lastGrabbedTime = Time.time;
                }
            }
            else
            {
                if (!firstUse)
                {
                    OnUngrabbed();

                    firstUse = true;

                    ResetGrabPoint();
                }
                else if (returnToStart)
                {
                    // Example: with a last grabbed frame at time 3 and a returnDelay of 1, the
                    // return starts on the first frame after time 4.
                    if (returnDelay + lastGrabbedTime < Time.time)
                    {
                        ReturnToStartMove();
                    }
                }
            }
        }

        /// <summary>
        /// Move little by little to the start position
        /// </summary>
        protected virtual void ReturnToStartMove()
        {
            // The step in degrees for this frame. Example: a speed of 10 at 0.02 seconds per frame
            // gives 0.2 degrees.
            float angle = Time.deltaTime * returnMoveSpeed;

            if (currentAngle < startAngle - angle|| currentAngle > startAngle + angle)
            {
                isMovingToStart = true;
                // sign points away from startAngle, so the negated step moves toward it. The
                // movement stops once the lever is within one step of startAngle.
                int sign = currentAngle > startAngle ? 1 : -1;

                MoveLever(-(angle * sign));
                ResetGrabPoint();
            }
            else
            {
                isMovingToStart = false;
            }
        }

        /// <summary>
        /// Reset the grab point to the start position
        /// </summary>
        protected void ResetGrabPoint()
        {
            grabZone.transform.position = grabZoneStartPoint.transform.position;
            grabZone.transform.rotation = grabZoneStartPoint.transform.rotation;
        }

        protected virtual void OnGrabbed() { }

        protected virtual void OnUngrabbed()
        {
            OnLeverReleased?.Invoke(value);
        }

        /// <summary>
        /// Check if the lever is close to the specific angle 
        /// </summary>
        public bool IsCloseToAngle(float angle, float approxAngle = 1)
        {
            // The comparison is strict, so a difference equal to approxAngle does not count as
            // close.
            return Mathf.Abs(currentAngle - angle) < approxAngle;
        }

        /// <summary>
        /// Check if the lever is closed to its start position
        /// </summary>
        public bool IsAtStartPos()
        {
            return IsCloseToAngle(startAngle);
        }
    }
}
