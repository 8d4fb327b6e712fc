using UnityEngine;
using System.Collections.Generic;
using NorviMex.Tools.Hands;

namespace NorviMex.Tools.BasicInteractions
{
    /// <summary>
    /// Permet d'activer/désactiver les curseurs liés aux mains du participant + de couper les autres interactions
    /// </summary>
    public class UIPointersEnabler : MonoBehaviour
    {
        [SerializeField] protected GameObject _leftHandUIRay;
        [SerializeField] protected GameObject _rightHandUIRay;

        [SerializeField] protected List<GameObject> _leftHandInteractables;
        [SerializeField] protected List<GameObject> _rightHandInteractables;

        [SerializeField] protected ShowEnum _leftHandShowOnDisplay;
        [SerializeField] protected ShowEnum _rightHandShowOnDisplay;

        // Mémoire de l'état des objets interactables
        protected Dictionary<GameObject, bool> _interactableObjectsOriginalStates;

        // Mémoire de l'état des mains du participant
        protected ShowEnum _originalLeftHandShowValue;
        protected ShowEnum _originalRightHandShowValue;

        // Nombre d'autres scripts qui demandent l'affichage des curseurs
        protected int _showingPointersCount;



        /// <summary>
        /// Source du curseur de la main gauche
        /// </summary>
        public GameObject LeftHandUIRay { get => _leftHandUIRay; set => _leftHandUIRay = value; }
        /// <summary>
        /// Source du curseur de la main droite
        /// </summary>
        public GameObject RightHandUIRay { get => _rightHandUIRay; set => _rightHandUIRay = value; }
        /// <summary>
        /// Mode d'affichage de la main gauche pendant la tache (HandMesh, HandCollider...)
        /// </summary>
        public ShowEnum LeftHandShowOnDisplay { get => _leftHandShowOnDisplay; set => _leftHandShowOnDisplay = value; }
        /// <summary>
        /// Mode d'affichage de la main droite pendant la tache (HandMesh, HandCollider...)
        /// </summary>
        public ShowEnum RightHandShowOnDisplay { get => _rightHandShowOnDisplay; set => _rightHandShowOnDisplay = value; }



        protected virtual void Start()
        {
            if (_showingPointersCount == 0)
            {
                // On mémorise l'état des mains du participant à l'initialisation
                _originalLeftHandShowValue = HandsManager.GetLocalPlayerLeftHandReferences().currentlyShowing;
                _originalRightHandShowValue = HandsManager.GetLocalPlayerRightHandReferences().currentlyShowing;

                Hide();
            }
        }


        /// <summary>
        /// Met à jour la mémoire de l'état des mains du participant
        /// </summary>
        /// <param name="leftHand">La nouvelle valeur de la main gauche</param>
        /// <param name="rightHand">La nouvelle valeur de la main droite</param>
        public void SetOriginalHandShowValues(ShowEnum leftHand, ShowEnum rightHand)
        {
            _originalLeftHandShowValue = leftHand;
            _originalRightHandShowValue = rightHand;
        }


        /// <summary>
        /// Mémorise l'état actuel des objets interactables
        /// </summary>
        public void SaveCurrentInteractableObjectsStates()
        {
            _interactableObjectsOriginalStates = new Dictionary<GameObject, bool>();

            foreach (GameObject LeftHandInteractableObject in _leftHandInteractables)
            {
                _interactableObjectsOriginalStates.Add(LeftHandInteractableObject, LeftHandInteractableObject.activeSelf);
            }

            foreach (GameObject RightHandInteractableObject in _rightHandInteractables)
            {
                _interactableObjectsOriginalStates.Add(RightHandInteractableObject, RightHandInteractableObject.activeSelf);
            }
        }


        /// <summary>
        /// Affiche/cache les curseurs UI des mains du participant
        /// </summary>
        /// <param name="showUIPointers">true pour afficher, false pour cacher</param>
        public virtual void Toggle(bool showUIPointers)
        {
            _showingPointersCount = Mathf.Max(0, showUIPointers ? ++_showingPointersCount : --_showingPointersCount);


            if (showUIPointers && _showingPointersCount == 1)
            {
                Show();
            }
            else if (_showingPointersCount == 0)
            {
                Hide();
            }
        }


        /// <summary>
        /// Affiche les curseurs UI des mains du participant
        /// </summary>
        protected void Show()
        {       
            // On mémorise l'état des mains du participant avant d'afficher les curseurs
            _originalLeftHandShowValue = HandsManager.GetLocalPlayerLeftHandReferences().currentlyShowing;
            _originalRightHandShowValue = HandsManager.GetLocalPlayerRightHandReferences().currentlyShowing;

            // On définit l'état voulu pour les mains du participant
            HandsManager.ShowLocalPlayer(_leftHandShowOnDisplay, HandSide.Left);
            HandsManager.ShowLocalPlayer(_rightHandShowOnDisplay, HandSide.Right);

            SaveCurrentInteractableObjectsStates();

            // On cache les objets interactables
            foreach (GameObject interactableObject in _interactableObjectsOriginalStates.Keys)
            {
                interactableObject.SetActive(false);
            }

            // On montre les curseurs
            _leftHandUIRay.SetActive(true);
            _rightHandUIRay.SetActive(true);
        }


        /// <summary>
        /// Cache les curseurs UI des mains du participant
        /// </summary>
        protected void Hide()
        {
            // On remet le mode d'affichage initial pour les mains du participant
            HandsManager.ShowLocalPlayer(_originalLeftHandShowValue, HandSide.Left);
            HandsManager.ShowLocalPlayer(_originalRightHandShowValue, HandSide.Right);

            // On réactive les objets interactables dans l'état où ils étaient
            if (_interactableObjectsOriginalStates == null)
            {
                SaveCurrentInteractableObjectsStates();
            }

            foreach (GameObject interactableObject in _interactableObjectsOriginalStates.Keys)
            {
                interactableObject.SetActive(_interactableObjectsOriginalStates[interactableObject]);
            }

            // On cache les curseurs
            _leftHandUIRay.SetActive(false);
            _rightHandUIRay.SetActive(false);
        }
    }
}
