/*
 * Hides a Dropdown's open list once the dropdown moves out of the vertical extent of its parent
 * Canvas. Start caches the canvas top and bottom in world y, plus the dropdown's top offset.
 * LateUpdate compares the dropdown's world y with those bounds each frame and writes the result to
 * InsideCanvasBound. The property's setter calls Hide only when the state turns from inside to
 * outside. The bounds are computed once, so later canvas moves or resizes are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class DropdownHelper : MonoBehaviour
    {
        private Canvas _canvas;
        private Dropdown _dropdown;
        private RectTransform _dropdownTransform;

        /// <summary>
        /// Starts false, so a dropdown that begins outside the canvas is not hidden until it first
        /// comes inside and then leaves.
        /// </summary>
        private bool _insideCanvasBound;
        private float _canvasTopPosition;
        private float _canvasBottomPosition;
        private float _dropdownTopOffset;

        bool InsideCanvasBound
        {
            get
            {
                return _insideCanvasBound;
            }
            set
            {
                // Acting only on changes means Hide runs once per exit, not on every frame spent
                // outside.
                if (_insideCanvasBound != value)
                {
                    _insideCanvasBound = value;
                    if (!_insideCanvasBound)
                    {
                        _dropdown.Hide();
                    }
                }
            }
        }

        private void Start()
        {
            _dropdown = GetComponent<Dropdown>();
            _canvas = GetComponentInParent<Canvas>();
            _dropdownTransform = _dropdown.transform as RectTransform;
            // World-space top is the canvas centre plus half its pixel height scaled by
            // lossyScale. For example, centre y 0, height 1080 and scale 0.01 give 5.4.
            _canvasTopPosition = _canvas.transform.position.y + _canvas.pixelRect.size.y * _canvas.transform.lossyScale.y * 0.5f;
            _canvasBottomPosition = _canvas.transform.position.y - _canvas.pixelRect.size.y * _canvas.transform.lossyScale.y * 0.5f;
            // rect.yMax converted to world units: the distance from the pivot up to the top edge.
            _dropdownTopOffset = _dropdownTransform.rect.yMax * _dropdownTransform.lossyScale.y;
        }

        private void LateUpdate()
        {
            // Hide the dropdown list when out of canvas bound.
            float dropdownPosition = _dropdownTransform.position.y;  // Dropdown list's pivot is at the center shown as the blue dot in the editor.
            // Outside when the pivot is above the canvas top, or when even the dropdown's top edge
            // is below the canvas bottom.
            if (dropdownPosition > _canvasTopPosition || dropdownPosition + _dropdownTopOffset < _canvasBottomPosition)
            {
                InsideCanvasBound = false;
            }
            else
            {
                InsideCanvasBound = true;
            }
        }
    }
}
