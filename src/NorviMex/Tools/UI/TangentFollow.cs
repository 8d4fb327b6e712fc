/*
 * Keeps an object floating around the player's head on a horizontal circle. Each frame it holds
 * the object at a set height above the head or the play area and clamps its horizontal distance
 * from the head between a minimum and a maximum. When the head turns far enough away, it swings
 * the object back toward the view direction. The head and play-area transforms come from the SDK
 * manager's loaded setup and are replaced whenever that setup changes. During a teleport the
 * per-frame updates pause: the object's angle from the head's forward is cached before the move
 * and applied again after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.UI
{
    public class TangentFollow : MonoBehaviour
    {
        /// <summary>
        /// Vertical offset added to the y of the reference transform, which is the head or the play
        /// area depending on _useHeadAsHeightReference.
        /// </summary>
        [SerializeField] protected float _height = 1.6f;    //1.6 par défaut.
        [SerializeField] protected float _minDistanceFromPlayer = 1f;   //1 par défaut
        [SerializeField] protected float _maxDistanceFromPlayer = 1.5f;     //1.5 par défaut
        [SerializeField] protected bool _useHeadAsHeightReference;

        /// <summary>
        /// Rotation starts once the absolute angle exceeds this value, and it continues until the
        /// angle falls below the stop threshold. With 45 and 5, a 50° head turn starts a swing that
        /// runs until the object is within 5° of the view.
        /// </summary>
        [Range(1f, 179f)]
        [SerializeField]
        protected float _startRotationTresholdAngle = 45f;  //45 par défaut
        [Range(1f, 179f)]
        [SerializeField]
        protected float _stopRotationTresholdAngle = 5f;    //5 par défaut

        /// <summary>
        /// Multiplies deltaTime to give the Lerp factor, which is the share of the remaining angle
        /// removed each frame; Mathf.Lerp clamps it at 1, which snaps the angle to 0.
        /// </summary>
        [Range(0.01f, 100f)]
        [SerializeField]
        protected float _rotationSpeed = 1f;    //1 par défaut

        protected Transform _head = null;
        protected Transform _playArea = null;

        /// <summary>
        /// These squares are computed once in Awake, so later changes to the min or max fields do
        /// not reach the distance check.
        /// </summary>
        protected float _sqrMinDistanceFromPlayer;
        protected float _sqrMaxDistanceFromPlayer;

        protected bool _rotationInProgress = false;
        /// <summary>
        /// Angle from the head's forward, stored by OnTeleporting and used again in OnTeleported.
        /// </summary>
        protected float _cachedAngleForTeleportation = 0f;
        protected bool _teleporting = false;

        #region Unity_Methods
        void Awake()
        {
            _sqrMinDistanceFromPlayer = _minDistanceFromPlayer * _minDistanceFromPlayer;
            _sqrMaxDistanceFromPlayer = _maxDistanceFromPlayer * _maxDistanceFromPlayer;
        }

        IEnumerator Start()
        {
            // Until a setup is loaded, _head stays null and every method that needs it returns
            // early.
            yield return new WaitUntil(VALSARIO_SDKManager.ValidInstance);
            if (VALSARIO_SDKManager.instance.loadedSetup != null)
            {
                _head = VALSARIO_SDKManager.instance.loadedSetup.actualHeadset.transform;
                _playArea = VALSARIO_SDKManager.instance.loadedSetup.actualBoundaries.transform;
            }
            VALSARIO_SDKManager.instance.LoadedSetupChanged += OnLoadedSetupChanged;
        }

        void OnDestroy()
        {
            if (VALSARIO_SDKManager.ValidInstance())
            {
                VALSARIO_SDKManager.instance.LoadedSetupChanged -= OnLoadedSetupChanged;
            }
        }

        void Update()
        {
            // While a teleport is in progress nothing moves the object, so the angle cached in
            // OnTeleporting still describes its place when OnTeleported applies it.
            if (!_teleporting)
            {
                RefreshHeight();
                // Distance is clamped before rotation, so that RefreshRotation orbits at the
                // radius that has already been clamped.
                RefreshDistanceFromHead();
                RefreshRotation();
            }
        }

        void OnEnable() { 
            // The first enable happens before Start has fetched the head and play area, so this
            // does nothing then; later enables place the object straight ahead.
            RefreshPositionToFront(); 
            RegisterTeleporters();
        }

        void OnDisable() { UnregisterTeleporters(); }
        #endregion Unity_Methods

        #region Tangent_Follow_Methods
        public void RefreshPositionToFront()
        {
            RefreshHeight();
            // Midpoint of the range, which is 1.25 with the defaults of 1 and 1.5.
            SetDistance((_maxDistanceFromPlayer + _minDistanceFromPlayer) * 0.5f);
            SetRotation(0f);
        }

        public void RefreshHeight()
        {
            Transform referenceTransform = _useHeadAsHeightReference ? _head : _playArea;

            if (referenceTransform == null)
            {
                return;
            }

            // The position is written only when the y is different.
            if (transform.position.y != (referenceTransform.position.y + _height) )
            {
                Vector3 pos = transform.position;
                pos.y = referenceTransform.position.y + _height;
                transform.position = pos;
            }
        }

        public void RefreshDistanceFromHead()
        {
            if (_head == null)
            {
                return;
            }

            //On ignore la hauteur.
            Vector3 objPosXZ = transform.position;
            objPosXZ.y = 0f;
            Vector3 headPosXZ = _head.position;
            headPosXZ.y = 0f;

            // Squared horizontal distance; with the defaults, an object 2 m away gives 4, which is
            // more than 2.25, so it is pulled in to 1.5.
            float sqrDistance = Vector3.SqrMagnitude(objPosXZ - headPosXZ);

            // Inside the range nothing changes; only distances outside it are reset to the nearer
            // bound.
            if (sqrDistance > _sqrMaxDistanceFromPlayer)
            {
                SetDistance(_maxDistanceFromPlayer);
            }
            else if (sqrDistance < _sqrMinDistanceFromPlayer)
            {
                SetDistance(_minDistanceFromPlayer);
            }
        }

        protected void SetDistance(float distance)
        {
            if (_head == null)
            {
                return;
            }

            Vector3 objPos = transform.position;
            Vector3 refPos = _head.position;
            // Using the head's position at the object's height keeps the move horizontal and
            // leaves the height alone.
            refPos.y = objPos.y;

            // If the object sits exactly over the head, the difference is zero and
            // Vector3.Normalize returns a zero vector, so the object lands on refPos.
            Vector3 directionNorm = Vector3.Normalize(objPos - refPos);

            transform.position = refPos + directionNorm * distance;
        }

        public void RefreshRotation()
        {
            if (_head == null)
            {
                return;
            }

            Vector3 objPos = transform.position;
            Vector3 refPos = _head.position;
            refPos.y = objPos.y;

            Vector3 directionNorm = Vector3.Normalize(objPos - refPos);
           
            Vector3 headForward = _head.forward;
            headForward.y = 0;
            headForward.Normalize();

            // Positive angles put the object to the right of the head's forward, and negative
            // angles to the left, as seen from above.
            float diffAngle = Vector3.SignedAngle(headForward, directionNorm, Vector3.up);

            if (_rotationInProgress == false) {
                if (Mathf.Abs(diffAngle) > _startRotationTresholdAngle) {
                    _rotationInProgress = true;
                }
            }

            if (_rotationInProgress) {
                if (Mathf.Abs(diffAngle) < _stopRotationTresholdAngle) {
                    _rotationInProgress = false;
                }
                else {
                    // Lerp toward 0 scales the angle by (1 - factor): a diffAngle of 50 with a
                    // deltaTime of 0.02 and a speed of 1 gives 49. The object is placed at that
                    // angle and keeps its current horizontal distance.
                    SetRotation(Mathf.Lerp(diffAngle, 0f, Time.deltaTime * _rotationSpeed), refPos, headForward, Vector3.Distance(objPos, refPos));
                }
            }

            // Looks at the point mirrored through the object, away from the head, so that its
            // forward points straight away from the head; this runs even on frames with no
            // rotation.
            transform.LookAt(transform.position - (refPos - transform.position));
        }

        protected void SetRotation(float angle)
        {
            if (_head == null)
            {
                return;
            }

            Vector3 objPos = transform.position;
            Vector3 refPos = _head.position;
            refPos.y = objPos.y;

            // The current horizontal distance is kept, so only the angle around the head changes.
            float distance = Vector3.Distance(objPos, refPos);
            Vector3 headForward = _head.forward;
            headForward.y = 0;
            headForward.Normalize();

            SetRotation(angle, refPos, headForward, distance);

            transform.LookAt(transform.position - ( refPos - transform.position) );
        }

        protected void SetRotation(float angle, Vector3 headPos, Vector3 headForward, float distance)
        {
            // Rotates the flattened forward by angle around world up and scales it by distance.
            // With forward (0,0,1) and a distance of 1.25, an angle of 0 gives headPos +
            // (0,0,1.25); headPos already has the object's y.
            transform.position = headPos + ( Quaternion.Euler(0f, angle, 0f) * (headForward * distance));
        }
        #endregion Tangent_Follow_Methods

        #region SDK_Methods
        protected void OnLoadedSetupChanged(VALSARIO_SDKManager sender, VALSARIO_SDKManager.LoadedSetupChangeEventArgs e)
        {
            // A new setup replaces the references and places the object straight ahead again; a
            // null setup clears them, so the refresh methods return early.
            if (e.currentSetup != null)
            {
                _head = e.currentSetup.actualHeadset.transform;
                _playArea = e.currentSetup.actualBoundaries.transform;

                RefreshHeight();
                SetDistance((_maxDistanceFromPlayer + _minDistanceFromPlayer) * 0.5f);
                SetRotation(0f);
            }
            else
            {
                _head = null;
                _playArea = null;
            }

        }
        #endregion SDK_Methods

        #region Teleport_Methods
        protected virtual void OnTeleporting(object sender, DestinationMarkerEventArgs e)
        {
            _teleporting = true;

            if (_head == null)
            {
                // With no head, the cached 0 places the object straight ahead after the teleport,
                // if a head exists by then.
                _cachedAngleForTeleportation = 0f;
                return;
            }

            Vector3 objPos = transform.position;
            Vector3 refPos = _head.position;
            refPos.y = objPos.y;

            Vector3 directionNorm = Vector3.Normalize(objPos - refPos);

            Vector3 headForward = _head.forward;
            headForward.y = 0;
            headForward.Normalize();

            _cachedAngleForTeleportation = Vector3.SignedAngle(headForward, directionNorm, Vector3.up);
        }

        protected virtual void OnTeleported(object sender, DestinationMarkerEventArgs e)
        {
            // The angle is applied relative to the head's position and forward after the teleport,
            // so the object keeps its place in the view; Update clamps the distance again once
            // _teleporting is false.
            SetRotation(_cachedAngleForTeleportation);
            _teleporting = false;
        }

        public virtual void RegisterTeleporters()
        {
            StartCoroutine(RegisterTeleportersAtEndOfFrame());
        }

        protected virtual IEnumerator RegisterTeleportersAtEndOfFrame() {
            yield return new WaitForEndOfFrame();
            // Only teleporters that are in the cache when this wait ends are subscribed.
            yield return new WaitUntil(() => { return VALSARIO_ObjectCache.registeredTeleporters.Count > 0; });
            for (int i = 0; i < VALSARIO_ObjectCache.registeredTeleporters.Count; i++)
            {
                VALSARIO_BasicTeleport tp = VALSARIO_ObjectCache.registeredTeleporters[i];
                tp.Teleporting += OnTeleporting;
                tp.Teleported += OnTeleported;
            }
        }

        public virtual void UnregisterTeleporters()
        {
            // Removing a handler that was never added to a C# event has no effect, so teleporters
            // this object never subscribed to are not affected.
            for (int i = 0; i < VALSARIO_ObjectCache.registeredTeleporters.Count; i++)
            {
                VALSARIO_BasicTeleport tp = VALSARIO_ObjectCache.registeredTeleporters[i];
                tp.Teleporting -= OnTeleporting;
                tp.Teleported -= OnTeleported;
            }
        }
        #endregion Teleport_Methods
    }
}
