/*
 * Extends the lever with evenly spaced steps. While the handle is grabbed, the real lever base
 * follows the hand freely. A second, fake base is shown at the nearest step, and fakeDifference
 * holds the gap between the two. On release, OnUngrabbed copies the fake base's rotation to the
 * real one and adds the gap to currentAngle, so the lever settles on the step. OnStepLocked
 * reports the step index as soon as the nearest step changes, or, with waitForRelease, only when
 * the lever settles.
 */
using System.Collections.Generic;
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class LAS_LeverStep : LAS_Lever
    {
        [Header("Step Settings")]
        [SerializeField][Range(2, 10)] private int stepCount = 2;
        [SerializeField][Range(0, 10)] private int stepDefaultIndex = 2;
        [SerializeField] private bool waitForRelease;
        [SerializeField] private Transform fakeLeverBase;
        private List<float> stepAngles;
        private float fakeDifference;
        private int currentIndex;
        public UnityEventInt OnStepLocked;

        public int StepCount { get { return stepCount; } }

        /// <summary>
        /// Set the default index of the step
        /// </summary>
        public void SetDefaultIndex(int i)
        {
            stepDefaultIndex = i;
            stepDefaultIndex = Mathf.Clamp(stepDefaultIndex, 0, stepCount - 1);
        }

        private void OnValidate()
        {
            stepDefaultIndex = Mathf.Clamp(stepDefaultIndex, 0, stepCount - 1);
        }

        /// <summary>
        /// Set the lever to the wanted angle from its index
        /// </summary>
        public void SetLeverToIndex(int index)
        {
            // Ignored while the handle is held.
            if(grabZone.IsGrabbed())
            {
                return;
            }

            index = Mathf.Clamp(index, 0, stepCount - 1);

            // Turns the fake base by the gap to the target step; OnUngrabbed then applies that gap
            // to the real base and to currentAngle.
            fakeDifference = stepAngles[index] - currentAngle;
            fakeLeverBase.Rotate(new Vector3(0, 0, fakeDifference));
            currentIndex = index;

            OnUngrabbed();
        }

        protected override void Start()
        {
            stepAngles = new List<float>();

            // Example: stepCount 3 with min -45 and max 45 gives a spacing of 45 and steps at -45,
            // 0 and 45.
            float dif = (max - min) / (stepCount - 1);
            for (int i = 0; i < stepCount; i++)
            {
                stepAngles.Add(dif * i + min);
            }

            // The steps must exist before base.Start runs, because base.Start calls
            // InitialiseStartPos, which reads stepAngles.
            base.Start();

            fakeLeverBase.gameObject.SetActive(false);
        }

        protected override void InitialiseStartPos()
        {
            // The default step replaces any startAngle set in the inspector.
            startAngle = stepAngles[stepDefaultIndex];
            base.InitialiseStartPos();

            currentAngle = startAngle;
            currentIndex = GetClosestStepIndex(currentAngle);

            fakeLeverBase.rotation = leverBase.rotation;
            // Aligns the fake base with the step and copies that rotation to the real base, so
            // both begin on the step.
            fakeLeverBase.Rotate(new Vector3(0, 0, stepAngles[currentIndex] - currentAngle));

            leverBase.rotation = fakeLeverBase.rotation;

            OnStepLocked?.Invoke(currentIndex);
        }

        protected override void MoveLever(float angle = 0)
        {
            base.MoveLever(angle);

            int newIndex = GetClosestStepIndex(currentAngle);
            if (!waitForRelease && currentIndex != newIndex)
            {
                OnStepLocked?.Invoke(newIndex);
            }

            currentIndex = newIndex;

            fakeLeverBase.rotation = leverBase.rotation;
            // Recomputed from the real base on every move, so the fake base keeps showing the
            // nearest step.
            fakeDifference = stepAngles[newIndex] - currentAngle;
            fakeLeverBase.Rotate(new Vector3(0, 0, fakeDifference));
        }

        protected override void ReturnToStartMove()
        {
            int lastIndex = currentIndex;
            base.ReturnToStartMove();

            // MoveLever already raised the new step unless it waits for the release.
            int newIndex = GetClosestStepIndex(currentAngle);
            if (waitForRelease && lastIndex != newIndex)
            {
                OnStepLocked?.Invoke(newIndex);
                currentIndex = newIndex;
            }
        }

        protected override void OnUngrabbed()
        {
            // Applies the gap to the nearest step. Clearing the gap afterwards means a second call
            // adds nothing.
            currentAngle += fakeDifference;

            leverBase.rotation = fakeLeverBase.rotation;

            fakeLeverBase.gameObject.SetActive(false);
            fakeDifference = 0;

            UpdateValue();
            base.OnUngrabbed();

            if (waitForRelease)
            {
                // With waitForRelease, the settled step is reported here, after OnLeverReleased
                // has fired.
                OnStepLocked?.Invoke(currentIndex);
            }

            ResetGrabPoint();
        }

        protected override void OnGrabbed()
        {
            fakeLeverBase.gameObject.SetActive(true);
        }

        /// <summary>
        /// Return the index of the step closest to the angle of the lever
        /// </summary>
        private int GetClosestStepIndex(float value)
        {
            float lastDif = 9999;
            int lastIndex = 0;

            for (int i = 0; i < stepAngles.Count; i++)
            {
                float dif = Mathf.Abs(value - stepAngles[i]);

                // The strict less-than keeps the lower index on ties. Example: an angle of 22.5
                // with steps at -45, 0 and 45 gives index 1.
                if (dif < lastDif)
                {
                    lastDif = dif;
                    lastIndex = i;
                }
            }

            return lastIndex;
        }
    }
}
