/*
 * Runs a Unity panel that lists the signed-in account's licenses in two tabs: those linked to this
 * device and those still available to link. The user can pick available licenses and link them. A
 * refresh clears all state, loads stored licenses through AppLicense, then merges the server's
 * answer from GET_LicensesForDevice. It then drops available licenses whose product a linked one
 * already covers and builds one LicenseUI row per remaining license. Rows receive the panel
 * through Init, and Select keeps the selection list, raises duplicate-product warnings and hides
 * toggles on redundant rows. Linking posts one POST_LicenseLink per selected row and moves each
 * row to the linked tab when the server accepts it.
 */
using System.Collections.Generic;
using System.Linq;
using Immersive.RightsManagement.Internal;
using NorviMex.Sauron;
using NorviMex.Sauron.AppManagement;
using NorviMex.Sauron.Devices;
using NorviMex.Sauron.GlobalUI;
using NorviMex.Sauron.Logging;
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Sauron.Updates;
using NorviMex.Tools.Localization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class LicenseManagerUI : DefaultPanel
{
	public Button btAvailable = default;
	public Text availableButtonText = default;
	public Image availableIcon = default;
	public GameObject availableButtonSelectedBackground = default;
	public GameObject availableButtonUnSelectedBackground = default;

	public Button refreshButton = default;
	public GameObject spaceNextToRefreshButton = default;

	public Button btLinked = default;
	public Text linkedButtonText = default;
	public Image linkedIcon = default;
	public GameObject linkedButtonSelectedBackground = default;
	public GameObject linkedButtonUnSelectedBackground = default;

	public Transform content = default;
	public Text nothingToDisplayText = default;
	public Button btLinkSelected = default;
	public Text linkSelectedButtonText = default;

	public Text userMailText = default;
	public Text userIDText = default;
	public Button logoutButton = default;
	public Text logoutText = default;
	public Text deviceIDText = default;
	public Text deviceOnlineText = default;
	public Text accessServerText = default;

	[Header("Interface references")] public Color selectedUIColor = Color.white;
	public Color unselectedUIColor = Color.black;

	[Header("Warning Logout references")] public GameObject warningLogoutGameObject = default;
	public Text warningLogoutText = default;
	public Text warningQuestionText = default;
	public Text warningDetailsText = default;
	public Button warningYesButton = default;
	public Text warningYesButtonText = default;
	public Button warningNoButton = default;
	public Text warningNoButtonText = default;
	public Text warningHelpText = default;

	[Header("Warning Duplicate in linked references")] public GameObject warningDuplicateLinkedGameObject = default;
	public Text warningDuplicateLinkedTitleText = default;
	public Text warningDuplicateLinkedDetailsText = default;
	public Text warningDuplicateLinkedHelpText = default;

	[Header("Warning Duplicate in selected references")] public GameObject warningDuplicateSelectedGameObject = default;
	public Text warningDuplicateSelectedTitleText = default;
	public Text warningDuplicateSelectedDetailsText = default;
	public Text warningDuplicateSelectedHelpText = default;

	[Header("Prefab")] public LicenseUI rowPrefab = default;

	/// <summary>
	/// Placeholder searched for in the plural link-button text and replaced with the number of
	/// selected rows.
	/// </summary>
	[SerializeField]
	private string linkSelectedCodeVariableString = "$VAR$";

	//Localization
	[Header("Localization")] [SerializeField] private LanguageCode availableCode = default;
	[SerializeField] private LanguageCode linkedCode = default;
	[SerializeField] private LanguageCode nothingToDisplayCode = default;
	[SerializeField] private LanguageCode linkSelectedNoneCode = default;
	[SerializeField] private LanguageCode linkSelectedSingularCode = default;
	[SerializeField] private LanguageCode linkSelectedPluralCode = default;
	[SerializeField] private LanguageCode userMailLabelCode = default;
	[SerializeField] private LanguageCode userIDLabelCode = default;
	[SerializeField] private LanguageCode logoutLabelCode = default;
	[SerializeField] private LanguageCode deviceIDLabelCode = default;
	[SerializeField] private LanguageCode deviceOnlineLabelCode = default;
	[SerializeField] private LanguageCode accessServerLabelCode = default;

	//Warning localization
	[SerializeField] private LanguageCode warningLogoutCode = default;
	[SerializeField] private LanguageCode warningQuestionCode = default;
	[SerializeField] private LanguageCode warningDetailsCode = default;
	[SerializeField] private LanguageCode warningYesButtonCode = default;
	[SerializeField] private LanguageCode warningNoButtonCode = default;
	[SerializeField] private LanguageCode warningHelpCode = default;

	//Warning Duplicate linked localization
	[SerializeField] private LanguageCode warningDuplicateLinkedTitleCode = default;
	[SerializeField] private LanguageCode warningDuplicateLinkedDetailsCode = default;
	[SerializeField] private LanguageCode warningDuplicateLinkedHelpCode = default;
	
	//Warning Duplicate selected localization
	[SerializeField] private LanguageCode warningDuplicateSelectedTitleCode = default;
	[SerializeField] private LanguageCode warningDuplicateSelectedDetailsCode = default;
	[SerializeField] private LanguageCode warningDuplicateSelectedHelpCode = default;
	
	//DATA
	List<LicenseData> availableLicensesData = new List<LicenseData>();
	List<LicenseData> linkedLicensesData = new List<LicenseData>();

	List<LicenseUI> availableLicensesUI = new List<LicenseUI>();
	List<LicenseUI> linkedLicensesUI = new List<LicenseUI>();
	/// <summary>
	/// Subset of availableLicensesUI rows the user has ticked. It is emptied by ClearAll, by a link
	/// request and by untoggling through Select.
	/// </summary>
	List<LicenseUI> selectedLicensesUI = new List<LicenseUI>();

	/// <summary>
	/// Guard that stops a second refresh from starting while the stored-then-network fetch chain is
	/// still running. It is reset only inside the network callback.
	/// </summary>
	private bool refreshingLicenses = false;

	private void Start()
	{
		btAvailable.onClick.AddListener(DisplayAvailableLicenses);
		btLinked.onClick.AddListener(DisplayLinkedLicenses);
		btLinkSelected.onClick.AddListener(OnLinkSelected);
		refreshButton.onClick.AddListener(TryRefreshLicences);

		logoutButton.onClick.AddListener(OnClickedLogout);
		warningYesButton.onClick.AddListener(OnClickedWarningYes);
		warningNoButton.onClick.AddListener(OnClickedWarningNo);

		// The tab buttons stay disabled until a refresh finishes and SwitchButtonsSelected sets
		// them according to the tab it shows.
		btLinkSelected.interactable = false;
		btAvailable.interactable = false;
		btLinked.interactable = false;

		// Language, account and device-ID changes all rewrite every label, because the user and
		// device lines embed account and device values.
		LanguageManager.LanguageChanged += RefreshLoca;

		AppLicense.OnAccountChanged += RefreshLoca;
		AppLicense.OnDeviceIDChanged += RefreshLoca;

		RefreshLoca();
	}

	/// <summary>
	/// Every time the panel is shown or hidden, all three warning overlays are closed, so none
	/// survives a reopen. Showing it also refetches licenses and lands on the linked tab.
	/// </summary>
	protected override void OnVisibilityChanged()
	{
		base.OnVisibilityChanged();
		warningLogoutGameObject.SetActive(false);
		warningDuplicateLinkedGameObject.SetActive(false);
		warningDuplicateSelectedGameObject.SetActive(false);

		RefreshLoca();

		if (IsVisible)
		{
			TryRefreshLicences(DisplayLinkedLicenses);
		}
	}

	protected void OnClickedLogout()
	{
		warningLogoutGameObject.SetActive(true);
	}

	/// <summary>
	/// Confirming the logout overlay is the only path here that calls StaticDisconnect. The logout
	/// button itself only opens the overlay.
	/// </summary>
	protected void OnClickedWarningYes()
	{
		warningLogoutGameObject.SetActive(false);
		AppLicense.StaticDisconnect();
	}

	protected void OnClickedWarningNo()
	{
		warningLogoutGameObject.SetActive(false);
	}

	/// <summary>
	/// Removes available licenses whose product is already covered by a linked license, and
	/// destroys any row built for them. Covered products are every linked license's
	/// authorizedProducts plus its own product id. For example, linked products {4, 7} and product
	/// 9 give {4, 7, 9}, so an available license with product id 7 is dropped, while one without a
	/// product is kept.
	/// </summary>
	protected void CleanAvailableLicenses()
	{
		List<int> authorizedProducts = new List<int>();
		foreach (LicenseData linkedLicense in linkedLicensesData)
		{
			LicenseData data = linkedLicense;
			if (data.authorizedProducts != null && data.authorizedProducts.Length > 0)
			{
				foreach (int p in data.authorizedProducts)
				{
					authorizedProducts.Add(p);
				}
			}

			if (data.product.HasValue)
			{
				authorizedProducts.Add(data.product.Value.id);
			}
		}

		authorizedProducts = authorizedProducts.Distinct().ToList();

		int count = availableLicensesData.Count;
		for (int i = 0; i < count; i++)
		{
			LicenseData availableLicense = availableLicensesData[i];
			if (availableLicense.product.HasValue &&
			    authorizedProducts.Contains(availableLicense.product.Value.id))
			{
				for (int j = 0; j < availableLicensesUI.Count; j++)
				{
					LicenseUI licenseUI = availableLicensesUI[j];
					if (licenseUI.data.id == availableLicense.id)
					{
						availableLicensesUI.Remove(licenseUI);
						Destroy(licenseUI.gameObject);
						break;
					}
				}

				// After RemoveAt the next element shifts into index i, so i and count both step
				// back to keep that element from being skipped.
				availableLicensesData.RemoveAt(i);
				count--;
				i--;
			}
		}
	}

	/// <summary>
	/// Linked rows are built without a selection toggle and available rows with one. Callers clear
	/// the UI lists first, so rows are not duplicated.
	/// </summary>
	protected void CreateAllLicensesUI()
	{
		foreach (LicenseData licenseData in linkedLicensesData)
		{
			linkedLicensesUI.Add(CreateLicenseUI(licenseData, false));
		}

		foreach (LicenseData licenseData in availableLicensesData)
		{
			availableLicensesUI.Add(CreateLicenseUI(licenseData, true));
		}
	}

	/// <summary>
	/// Shows the linked tab by deactivating available rows and activating linked rows, rather than
	/// rebuilding them. The empty-list text appears when there are no linked rows.
	/// </summary>
	private void DisplayLinkedLicenses()
	{
		SetDisplayList(ref availableLicensesUI, false);
		SetDisplayList(ref linkedLicensesUI, true);

		nothingToDisplayText.gameObject.SetActive(linkedLicensesUI.Count == 0);

		SwitchButtonsSelected(false);
	}

	private void DisplayAvailableLicenses()
	{
		SetDisplayList(ref linkedLicensesUI, false);
		SetDisplayList(ref availableLicensesUI, true);

		// Each available row's toggle is shown again here, which reverses any hiding done by
		// Select.
		foreach (var licenseUI in availableLicensesUI)
		{
			licenseUI.ShowToggle(true);
		}


		nothingToDisplayText.gameObject.SetActive(availableLicensesUI.Count == 0);

		SwitchButtonsSelected(true);
	}

	/// <summary>
	/// Sets both tabs' colours and backgrounds from one flag. The active tab's button is disabled,
	/// and the link-selected and refresh controls only appear on the available tab.
	/// </summary>
	private void SwitchButtonsSelected(bool availableSelected)
	{
		availableIcon.color = availableSelected ? selectedUIColor : unselectedUIColor;
		availableButtonText.color = availableSelected ? selectedUIColor : unselectedUIColor;
		linkedIcon.color = !availableSelected ? selectedUIColor : unselectedUIColor;
		linkedButtonText.color = !availableSelected ? selectedUIColor : unselectedUIColor;

		btAvailable.interactable = availableSelected == false;
		btLinked.interactable = availableSelected == true;

		btLinkSelected.gameObject.SetActive(availableSelected);
		refreshButton.gameObject.SetActive(availableSelected);
		spaceNextToRefreshButton.SetActive(availableSelected);

		linkedButtonSelectedBackground.SetActive(availableSelected == false);
		linkedButtonUnSelectedBackground.SetActive(availableSelected == true );

		availableButtonSelectedBackground.SetActive(availableSelected == true);
		availableButtonUnSelectedBackground.SetActive(availableSelected == false);
	}

	/// <summary>
	/// Sends one link request per selected row, then clears the selection at once without waiting
	/// for replies. Each request closure keeps its own row, so clearing the list does not affect
	/// it.
	/// </summary>
	private void OnLinkSelected()
	{
		if (selectedLicensesUI != null && selectedLicensesUI.Count > 0)
		{
			foreach (LicenseUI licenseUI in selectedLicensesUI)
			{
				RequestSendLinkOrder(licenseUI);
			}

			selectedLicensesUI.Clear();
			RefreshLinkSelectedButton();
		}
	}

	/// <summary>
	/// Rows whose license has no id are rejected before any request. The panel's group is disabled
	/// until the server replies.
	/// </summary>
	private void RequestSendLinkOrder(LicenseUI selectedLicenceUI)
	{
		LicenseData data = selectedLicenceUI.data;

		if (data.id.HasValue == false)
		{
			Debug.LogError("Link license error: Provided license is empty");
			return;
		}

		POST_LicenseLink.Input input = new POST_LicenseLink.Input
		{
			deviceId = SystemApp.GetDeviceIDForBackend(),
			licenceId = selectedLicenceUI.data.id.Value,
			deviceType = SystemApp.GetDeviceType()
		};

		POST_LicenseLink cmd = new POST_LicenseLink(input);

		group.interactable = false;
		cmd.Send(() =>
		{
			group.interactable = true;
			if (cmd.HasError)
			{
				Debug.LogError(cmd.RequestErrorData.Message);
				return;
			}

			// On success, the license's data entry and its row move from the available lists to
			// the linked lists, and the row's toggle is hidden. CleanAvailableLicenses then drops
			// other available licenses that the newly linked product covers, before the available
			// tab is redrawn.
			LicenseData license = selectedLicenceUI.data;
			license.linkedToThisDevice = true;

			for (int i = 0; i < availableLicensesData.Count; i++)
			{
				if (availableLicensesData[i].id == license.id)
				{
					availableLicensesData.RemoveAt(i);
					break;
				}
			}

			linkedLicensesData.Add(license);
			availableLicensesUI.Remove(selectedLicenceUI);
			linkedLicensesUI.Add(selectedLicenceUI);
			selectedLicenceUI.SetDisplayToggle(false);

			CleanAvailableLicenses();
			DisplayAvailableLicenses();

			//Add locally 
			AppLicense.StaticAddLicense(selectedLicenceUI.data);
		});
	}

	/// <summary>
	/// Only activates or deactivates the rows; list contents are not changed.
	/// </summary>
	private void SetDisplayList(ref List<LicenseUI> list, bool value)
	{
		foreach (LicenseUI license in list)
		{
			license.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Destroys each row's GameObject before clearing the list, so no orphaned rows stay under
	/// content.
	/// </summary>
	private void ResetList(ref List<LicenseUI> list)
	{
		if (list.Count != 0)
		{
			foreach (LicenseUI data in list)
			{
				Destroy(data.gameObject);
			}

			list.Clear();
		}
	}

	/// <summary>
	/// Refresh button handler: after reloading, it stays on the available tab, whereas becoming
	/// visible lands on the linked tab.
	/// </summary>
	private void TryRefreshLicences()
	{
		TryRefreshLicences(DisplayAvailableLicenses);
	}

	private void TryRefreshLicences(System.Action callback)
	{
		if (refreshingLicenses)
		{
			return;
		}

		// Order matters: all lists are cleared first, then stored licenses load, and only inside
		// that callback does the network fetch start. Server data can therefore replace stored
		// entries that have the same id before pruning and row creation.
		refreshingLicenses = true;

		ClearAll();
		RefreshLinkSelectedButton();

		RequestLicencesDB(() =>
		{
			RequestLicensesNetwork(() =>
			{
				refreshingLicenses = false;

				CleanAvailableLicenses();
				CreateAllLicensesUI();
				callback?.Invoke();
			});
		});
	}

	protected void ClearAll()
	{
		ResetList(ref linkedLicensesUI);
		ResetList(ref availableLicensesUI);
		selectedLicensesUI.Clear();

		linkedLicensesData.Clear();
		availableLicensesData.Clear();
	}

	/// <summary>
	/// Loads stored license JSON through AppLicense and keeps only licenses that have not expired
	/// and belong to the connected account. A null endDate counts as no expiry. Licenses are split
	/// by linkedToThisDevice, where null counts as not linked. The callback runs even when nothing
	/// is returned, so the refresh chain continues.
	/// </summary>
	private void RequestLicencesDB(System.Action Callback)
	{
		group.interactable = false;
		AppLicense.GetAllLicences((jsonArray) =>
		{
			group.interactable = true;
			if (jsonArray == null || jsonArray.Length == 0)
			{
				Debug.Log("No licenses found on current devices for current user");
				Callback?.Invoke();
				return;
			}

			foreach (string json in jsonArray)
			{
				if (string.IsNullOrWhiteSpace(json) == false)
				{
					LicenseData license = JsonConvert.DeserializeObject<LicenseData>(json);
					if (license.endDate == null || license.endDate.Value > SystemApp.DateNow)
					{
						if (license.userAccountID == AppLicense.CONNECTED_ACCOUNT_ID)
						{
							if (license.linkedToThisDevice.GetValueOrDefault(false))
							{
								linkedLicensesData.Add(license);
							}
							else
							{
								availableLicensesData.Add(license);
							}
						}
					}
				}
			}
			
			Callback?.Invoke();
		});
	}

	/// <summary>
	/// Asks the server for this device's licenses and merges them into the data lists. The callback
	/// runs on error as well, so the refresh still finishes and resets refreshingLicenses.
	/// </summary>
	private void RequestLicensesNetwork(System.Action Callback)
	{
		GET_LicensesForDevice cmd = new GET_LicensesForDevice(SystemApp.GetDeviceIDForBackend(),
			SystemApp.GetDeviceType());

		group.interactable = false;
		cmd.Send(() =>
		{
			group.interactable = true;
			if (cmd.HasError)
			{
				Debug.LogError(cmd.RequestErrorData.Message);
			}
			else
			{
				if (cmd.outputData.linked != null)
				{
					foreach (var linkedLicense in cmd.outputData.linked)
					{
						var license = linkedLicense;
						// Linked entries without canBeUsed are ignored. Unusable ones are deleted
						// from the local store, and usable ones replace any same-id entry, are
						// stamped with the connected account and are saved locally.
						if (license.canBeUsed.HasValue)
						{
							if (!license.canBeUsed.Value)
							{
								AppLicense.StaticDeleteLicense(license);
							}
							else
							{
								int count = linkedLicensesData.Count;
								for (int i = 0; i < count; i++)
								{
									if (linkedLicensesData[i].id == license.id)
									{
										linkedLicensesData.RemoveAt(i);
										break;
									}
								}

								var copy = license;
								copy.userAccountID = AppLicense.CONNECTED_ACCOUNT_ID;
								linkedLicensesData.Add(copy);

								AppLicense.StaticAddLicense(copy);
							}
						}
					}
				}

				if (cmd.outputData.available != null)
				{
					foreach (var availableLicense in cmd.outputData.available)
					{
						var license = availableLicense;
						// Available entries are added only when canBeUsed is true. A same-id entry
						// from the stored load is replaced by the server copy stamped with the
						// connected account. A missing id is checked as 0.
						if (license.canBeUsed.HasValue && license.canBeUsed.Value &&
						    !IsLicenseAvailable(license.id.GetValueOrDefault()))
						{
							int count = availableLicensesData.Count;
							for (int i = 0; i < count; i++)
							{
								if (availableLicensesData[i].id == license.id)
								{
									availableLicensesData.RemoveAt(i);
									break;
								}
							}

							var copy = license;
							copy.userAccountID = AppLicense.CONNECTED_ACCOUNT_ID;
							availableLicensesData.Add(copy);
						}
					}
				}
			}
			
			Callback?.Invoke();
		});
	}

	private bool IsLicenseLinked(int licenceId)
	{
		foreach (LicenseUI licenseUI in linkedLicensesUI)
		{
			if (licenseUI.data.id == licenceId)
			{
				return true;
			}
		}

		return false;
	}

	private bool IsLicenseAvailable(int licenceId)
	{
		foreach (LicenseUI licenseUI in availableLicensesUI)
		{
			if (licenseUI.data.id == licenceId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The panel passes itself to Init. isLinkable controls whether the row shows its selection
	/// toggle.
	/// </summary>
	private LicenseUI CreateLicenseUI(LicenseData data, bool isLinkable)
	{
		LicenseUI ui = Instantiate(rowPrefab, content);
		ui.Init(this, data);
		ui.SetDisplayToggle(isLinkable);
		return ui;
	}

	/// <summary>
	/// Called with a row and its new toggle state. Selecting a row that covers more than one
	/// product compares its products with those of rows already selected and with those of linked
	/// licenses. Any overlap opens the matching warning, but the row is still selected.
	/// </summary>
	public void Select(LicenseUI license, bool selected)
	{
		if (selectedLicensesUI == null)
		{
			return;
		}

		List<int> authorizedProducts = new List<int>();
		if (selected)
		{
			if (license.data.authorizedProducts.Length > 1)
			{
				foreach (var selectedLicense in selectedLicensesUI)
				{
					authorizedProducts.AddRange(selectedLicense.data.authorizedProducts);
				}

				authorizedProducts = authorizedProducts.Distinct().ToList();

				List<int> alreadyLinkedProducts = new List<int>();

				foreach (LicenseData linkedLicense in linkedLicensesData)
				{
					alreadyLinkedProducts.AddRange(linkedLicense.authorizedProducts);
				}

				// Intersect is run before the new row is added, so sameProductSelected only counts
				// overlap with other rows. For example, selecting [2, 5] while [5, 8] is selected
				// gives [5].
				var sameProductSelected =
					license.data.authorizedProducts.Intersect(authorizedProducts).ToList();
				var alreadyLinked = license.data.authorizedProducts.Intersect(alreadyLinkedProducts).ToList();
				//Local Warning
				if (sameProductSelected.Count > 0)
				{
					warningDuplicateSelectedGameObject.SetActive(true);
				}

				//Network warning
				if (alreadyLinked.Count > 0)
				{
					warningDuplicateLinkedGameObject.SetActive(true);
				}
			}

			if (!selectedLicensesUI.Contains(license))
			{
				selectedLicensesUI.Add(license);
			}
		}
		else
		{
			if (selectedLicensesUI.Contains(license))
			{
				selectedLicensesUI.Remove(license);
			}
		}

		// The union of the selected rows' products is rebuilt after every change. Unselected
		// single-product rows whose one product is in it lose their toggle, and others get it
		// back. For example, with [2, 5] selected, a [5] row is hidden and a [3] row stays
		// visible. Rows with several products are left unchanged.
		RefreshLinkSelectedButton();

		authorizedProducts.Clear();
		foreach (var selectedLicense in selectedLicensesUI)
		{
			authorizedProducts.AddRange(selectedLicense.data.authorizedProducts);
		}

		authorizedProducts = authorizedProducts.Distinct().ToList();

		foreach (LicenseUI availableLicense in availableLicensesUI)
		{
			if (selectedLicensesUI.Contains(availableLicense)) continue;
			if (availableLicense.data.authorizedProducts.Length == 1)
			{
				availableLicense.ShowToggle(!authorizedProducts.Contains(availableLicense.data.authorizedProducts[0]));
			}
		}
	}

	/// <summary>
	/// Rewrites every label from its LanguageCode. The user and device lines append the current
	/// account mail, account id and device ID after a space. Each text reference is null-checked,
	/// so a label left unassigned in the scene is skipped.
	/// </summary>
	protected void RefreshLoca()
	{
		AccountSmallData accountData = AppLicense.Instance.account;
		RefreshLinkSelectedButton();
		//Text UI elements
		if (availableButtonText != null) availableButtonText.text = availableCode;
		if (linkedButtonText != null) linkedButtonText.text = linkedCode;
		if (nothingToDisplayText != null) nothingToDisplayText.text = nothingToDisplayCode;

		if (logoutText != null) logoutText.text = logoutLabelCode;
		if (userMailText != null) userMailText.text = userMailLabelCode + ' ' + accountData.mail;
		if (userIDText != null) userIDText.text = userIDLabelCode + ' ' + accountData.id.ToString();

		if (deviceIDText != null) deviceIDText.text = deviceIDLabelCode + ' ' + AppLicense.DEVICE_ID;
		if (deviceOnlineText != null) deviceOnlineText.text = deviceOnlineLabelCode;
		if (accessServerText != null) accessServerText.text = accessServerLabelCode;

		if (warningLogoutText != null) warningLogoutText.text = warningLogoutCode;
		if (warningQuestionText != null) warningQuestionText.text = warningQuestionCode;
		if (warningDetailsText != null) warningDetailsText.text = warningDetailsCode;

		if (warningYesButtonText != null) warningYesButtonText.text = warningYesButtonCode;
		if (warningNoButtonText != null) warningNoButtonText.text = warningNoButtonCode;

		if (warningHelpText != null) warningHelpText.text = warningHelpCode;

		if (warningDuplicateLinkedTitleText != null) warningDuplicateLinkedTitleText.text = warningDuplicateLinkedTitleCode;
		if (warningDuplicateLinkedDetailsText != null) warningDuplicateLinkedDetailsText.text = warningDuplicateLinkedDetailsCode;
		if (warningDuplicateLinkedHelpText != null) warningDuplicateLinkedHelpText.text = warningDuplicateLinkedHelpCode;
		
		if (warningDuplicateSelectedTitleText != null) warningDuplicateSelectedTitleText.text = warningDuplicateSelectedTitleCode;
		if (warningDuplicateSelectedDetailsText != null) warningDuplicateSelectedDetailsText.text = warningDuplicateSelectedDetailsCode;
		if (warningDuplicateSelectedHelpText != null) warningDuplicateSelectedHelpText.text = warningDuplicateSelectedHelpCode;
	}

	/// <summary>
	/// The link button is enabled only while at least one row is selected. Its text uses the none,
	/// singular or plural code; with 3 selected, the plural text has each placeholder replaced by
	/// "3".
	/// </summary>
	protected void RefreshLinkSelectedButton()
	{
		btLinkSelected.interactable = selectedLicensesUI.Count > 0;
		if (linkSelectedButtonText == null)
		{
			return;
		}

		switch (selectedLicensesUI.Count)
		{
			case 0:
				linkSelectedButtonText.text = linkSelectedNoneCode;
				break;
			case 1:
				linkSelectedButtonText.text = linkSelectedSingularCode;
				break;
			default:
				string text = linkSelectedPluralCode;
				linkSelectedButtonText.text = text.Replace(linkSelectedCodeVariableString, selectedLicensesUI.Count.ToString());
				break;
		}
	}
}
