/*
 * Builds the in-game menu and toggles it. Setup creates one container per category of the menu
 * object and gives each a copy of its category that keeps only the events allowed on the platform.
 * It then hides the panel, applies the intention, and subscribes ShowButtonEvent on each chosen
 * hand's controller. A button press flips the panel, and Show enables only the containers that
 * have active events. Each further call to Setup adds more containers and more subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using NorviMex.Tools.Localization;
using NorviMex.Tools.VALSARIO;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// Builds the in-game menu from the menu object's event categories, and shows or hides its panel on a
    /// controller button (set by the control scheme's in-game menu intention when one is named).
    /// </summary>
    public class UIIngameManager : MonoBehaviour
    {
        [SerializeField] protected UIIngameReferences _references;
        [SerializeField] protected string _intentionName = "InGameMenu";

        [Header("Show button")]
        [SerializeField] protected VALSARIO_ControllerEvents.ButtonAlias _showButtonAlias = VALSARIO_ControllerEvents.ButtonAlias.Primary2DAxisClick;
        [SerializeField] protected bool _showButtonOnPress;
        [SerializeField] protected bool _showButtonOnLeftHand;
        [SerializeField] protected bool _showButtonOnRightHand = true;

        /// <summary>
        /// Changing these after Setup does not change the subscription that was already made.
        /// </summary>
        public VALSARIO_ControllerEvents.ButtonAlias ShowButtonAlias { get => _showButtonAlias; set => _showButtonAlias = value; }
        public bool ShowButtonOnPress { get => _showButtonOnPress; set => _showButtonOnPress = value; }
        public bool ShowButtonOnLeftHand { get => _showButtonOnLeftHand; set => _showButtonOnLeftHand = value; }
        public bool ShowButtonOnRightHand { get => _showButtonOnRightHand; set => _showButtonOnRightHand = value; }

        protected List<UIIngameEventsContainer> _containers = new List<UIIngameEventsContainer>();

        public void Setup(ImmersiveUI_MenuObject menuObject, ImmersiveUI_PlatformType platform)
        {
            foreach (EventCategoryData category in menuObject.ingameEventCategories)
            {
                UIIngameEventsContainer container = Instantiate(_references.categoryPrefab, _references.categoriesParent);
                LocalizationText title = container.GetComponentInChildren<LocalizationText>(true);
                // The title is shown only when the category asks for its name to be displayed;
                // GetComponentInChildren(true) finds the title even while it is inactive.
                title.gameObject.SetActive(category.displayName);
                title.SetCode(category.categoryName.Code, false);
                // A new EventCategoryData is built, so filtering never changes the menu object's
                // own list. HasFlag keeps an event whose allowed flags contain every bit of the
                // platform: with Desktop | Android allowed, Android passes and WebXR does not.
                container.GenerateEvents(new EventCategoryData
                {
                    displayName = category.displayName,
                    categoryName = category.categoryName,
                    events = category.events.Where(e => e.allowedPlatforms.HasFlag(platform)).ToList()
                }, this, _references, _references.font);
                _containers.Add(container);
            }
            Hide();

            // Runs before subscribing, so any show-button settings it changes are the ones used.
            VALSARIO_InGameMenuIntention.ApplyIntention(this, _intentionName);
            SubscribeShowButton(SDK_BaseController.ControllerHand.Left, _showButtonOnLeftHand);
            SubscribeShowButton(SDK_BaseController.ControllerHand.Right, _showButtonOnRightHand);
        }

        protected void SubscribeShowButton(SDK_BaseController.ControllerHand hand, bool subscribe)
        {
            GameObject controller = VALSARIO_SDK_Bridge.GetControllerByHand(hand);
            // A hand is skipped when its flag is off or when it has no controller.
            if (subscribe && controller != null)
            {
                controller.GetComponent<VALSARIO_ControllerEvents>().SubscribeToButtonAliasEvent(_showButtonAlias, _showButtonOnPress, ShowButtonEvent);
            }
        }

        protected void ShowButtonEvent(object sender, ControllerInteractionEventArgs e)
        {
            // Presses are ignored while this component or its object is disabled, although the
            // subscription remains.
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (_references.panel.activeSelf)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        // Shows the panel with the categories that have an entry to show.
        public void Show()
        {
            foreach (UIIngameEventsContainer container in _containers)
            {
                // Evaluated again on every Show, so a container whose events have all become
                // inactive is hidden.
                container.gameObject.SetActive(container.HasActiveEvents());
            }
            _references.panel.SetActive(true);
        }

        public void Hide()
        {
            _references.panel.SetActive(false);
        }
    }
}
