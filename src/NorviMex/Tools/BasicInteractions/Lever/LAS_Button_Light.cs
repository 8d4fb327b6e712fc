using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions.Lever
{
    public class LAS_Button_Light : LAS_Button
    {
        [Header("Light")]
        public bool lightOnStart;
        public bool isLighted { get; protected set; }
        public bool isFlashing { get; protected set; }
        public float flashDelay;
        public Color lightColor;
        public Color defaultColor;

        //Used for the animator
        public bool GetLightValue()
        {
            return isLighted;
        }

        protected override void Start()
        {
            base.Start();
            SetLightValue(lightOnStart);
        }

        /// <summary>
        /// Turn on the flashing mode
        /// </summary>
        public void SetLightFlashing(bool flashing = false)
        {
            if (flashing)
            {
                if (!isFlashing && flashDelay > 0)
                {
                    isFlashing = true;
                    StartCoroutine(FlashingCoroutine());
                }
            }
            else
            {
                //Turn off flashing mode
                StopAllCoroutines();
                isFlashing = false;
                SetLightValue(false);
            }
        }

        /// <summary>
        /// Set the boolean value of the light, return doing nothing if it's the same boolean value
        /// </summary>
        public void SetLightValue(bool value)
        {
            if (isLighted == value)
            {
                return;
            }

            SetLight(value);
        }

        /// <summary>
        /// Interraction with the lights
        /// </summary>
        private void SetLight(bool value = false)
        {
            isLighted = value;
        }

        /// <summary>
        /// Set the color of the light
        /// </summary>
        public void SetLightColor(Color? color)
        {
            lightColor = color ?? defaultColor;

            SetLight(isLighted);
        }

        /// <summary>
        /// Turn on and off the light to make it blink
        /// </summary>
        private IEnumerator FlashingCoroutine()
        {
            bool val = false;

            while (isFlashing)
            {
                SetLight(val);
                val = !val;
                yield return new WaitForSeconds(flashDelay);
            }

            SetLight(isLighted);
        }
    }
}
