using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Fades the headset's view to a colour (Color.clear shows the scene again). It sits on the headset camera.
    /// </summary>
    public class VALSARIO_ScreenFade : MonoBehaviour
    {
        protected Color _startColor = Color.clear;
        protected Color _targetColor = Color.clear;
        protected float _duration;
        protected float _elapsed;

        /// <summary>The colour laid over the view now.</summary>
        public Color currentColor { get; protected set; } = Color.clear;

        /// <summary>
        /// Fades the loaded headset's view to the colour over the duration. False when no headset is loaded.
        /// </summary>
        public static bool Start(Color newColor, float duration)
        {
            Transform headsetCamera = VALSARIO_SDK_Bridge.GetHeadsetCamera();
            if (headsetCamera == null)
            {
                return false;
            }
            VALSARIO_ScreenFade fade = headsetCamera.GetComponent<VALSARIO_ScreenFade>();
            if (fade == null)
            {
                fade = headsetCamera.gameObject.AddComponent<VALSARIO_ScreenFade>();
            }
            fade.StartFade(newColor, duration);
            return true;
        }

        protected virtual void StartFade(Color newColor, float duration)
        {
            _startColor = currentColor;
            _targetColor = newColor;
            _duration = duration;
            _elapsed = 0f;
            if (duration <= 0f)
            {
                currentColor = newColor;
            }
        }

        protected virtual void Update()
        {
            if (_elapsed < _duration)
            {
                _elapsed += Time.deltaTime;
                currentColor = Color.Lerp(_startColor, _targetColor, _elapsed / _duration);
            }
        }
    }
}
