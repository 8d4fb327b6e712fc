/*
 * Shows one licence entry in a list owned by a LicenseManagerUI: Init stores the manager and
 * licence data, then RefreshUI fills the text fields and re-runs on every language change. When
 * the product has an image URL, the manager downloads it while a radial fill animation plays on
 * the product image as a loading indicator. Both coroutines are started on the manager, not on
 * this object, so OnDestroy stops them explicitly. Toggling the selection checkbox reports this
 * entry back to the manager.
 */
using System.Collections;
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LicenseUI : MonoBehaviour
{
    [Header("Variables")]
    [SerializeField]
    private Color backgroundNormalColor;

    [SerializeField]
    private Color backgroundOtherAccountColor;
    
    [Header("Interface references")]
    [SerializeField]
    private GameObject selectToggleContainer;

    [SerializeField]
    private Toggle selectToggle;
    
    [SerializeField]
    private Image backgroundImage;
    
    [SerializeField]
    private Text licenseID;

    [SerializeField]
    private Text productID;

    [SerializeField]
    private Text productName;

    [SerializeField]
    private Text beginDate;

    [SerializeField]
    private Text endDate;

    [SerializeField]
    private Text validityTime;

    [SerializeField]
    private Image productImage;

    [SerializeField]
    private Sprite productImageNone;

    [Header("Localization")]
    [SerializeField]
    private LanguageCode licenseIDLabelCode;

    [SerializeField]
    private LanguageCode productIDLabelCode;

    [SerializeField]
    private LanguageCode beginDateLabelCode;
    
    [SerializeField]
    private LanguageCode endDateLabelCode;
    
    [SerializeField]
    private LanguageCode validityTimeLabelCode;
    
    [SerializeField]
    private LanguageCode yearCode;
    
    [SerializeField]
    private LanguageCode monthCode;
    
    [SerializeField]
    private LanguageCode dayCode;
    
    [SerializeField]
    private LanguageCode yearsCode;
    
    [SerializeField]
    private LanguageCode monthsCode;
    
    [SerializeField]
    private LanguageCode daysCode;
    
    /// <summary>
    /// Owner of the coroutines and receiver of selection changes; set only by Init.
    /// </summary>
    private LicenseManagerUI manager;

    private Coroutine loadingURLCoroutine;
    private Coroutine loadingWaitingImageCoroutine;

    public LicenseData data { get; private set; }

    /// <summary>
    /// Call once per instance: each call adds another toggle listener and another language-change
    /// subscription.
    /// </summary>
    public void Init(LicenseManagerUI mng, LicenseData d)
    {
        manager = mng;
        data = d;

        selectToggle.onValueChanged.AddListener(Selected);

        LanguageManager.LanguageChanged += RefreshUI;

        RefreshUI();

        // Three cases: a product with a non-blank image URL starts a download; a product without
        // one gets the placeholder sprite; no product at all leaves the image unchanged.
        if (productImage != null && data.product is { img: { } img } && !string.IsNullOrWhiteSpace(img))
        {
            loadingURLCoroutine = manager.StartCoroutine(LoadingProductImageCoroutine(img));
        }
        else if (productImage != null && data.product.HasValue)
        {
            productImage.sprite = productImageNone;
        }
    }

    private void OnDestroy()
    {
        LanguageManager.LanguageChanged -= RefreshUI;

        // These coroutines run on the manager, so destroying this entry would not end them on its
        // own.
        if (loadingURLCoroutine != null)
        {
            manager.StopCoroutine(loadingURLCoroutine);
        }

        if (loadingWaitingImageCoroutine != null)
        {
            manager.StopCoroutine(loadingWaitingImageCoroutine);
        }
    }

    /// <summary>
    /// Rebuilds all texts from data for the current language. Labels are the label code, a space,
    /// then the value. Any missing reference field is skipped.
    /// </summary>
    protected void RefreshUI()
    {
        // Only French gets special handling here: the French product name and day-first dates.
        // Every other language uses English names and year-first dates.
        bool currentLanguageFR = LanguageManager.CurrentLanguage.Equals("french");
        
        if (licenseID != null)
        {
            licenseID.text = licenseIDLabelCode + " " + data.id;
        }
        
        if (backgroundImage != null)
        {
            backgroundImage.color = backgroundNormalColor;
        }

        if (productID)
        {
            // The product ID line appears only when exactly one product is authorized; with zero
            // or several it is hidden.
            if (data.authorizedProducts.Length == 1)
            {
                productID.gameObject.SetActive(true);
                productID.text = (productIDLabelCode + " " + data.authorizedProducts[0]);
            }
            else
            {
                productID.gameObject.SetActive(false);
            }
        }

        if (productName != null)
        {
            if (data.product is { name: var name })
            {
                productName.text = currentLanguageFR ? name.fr : name.en;
            }
            else
            {
                productName.text = "N/A";
            }
        }

        // An active licence shows its begin and end dates and hides the validity duration; an
        // inactive or unknown one shows the duration instead.
        if (data.active is not null && data.active.Value)
        {
            if (validityTime != null)
            {
                validityTime.gameObject.SetActive(false);
            }
            
            if (beginDate != null)
            {
                if (data.beginDate != null)
                {
                    // Dates are stored as Unix milliseconds, and the converted DateTime is the UTC
                    // clock time. The '/' in the format patterns is replaced by the current
                    // culture's date separator.
                    System.DateTime date = System.DateTimeOffset.FromUnixTimeMilliseconds(data.beginDate.Value).DateTime;

                    if (currentLanguageFR)
                    {
                        beginDate.text = beginDateLabelCode + " " + date.ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        beginDate.text = beginDateLabelCode + " " + date.ToString("yyyy/MM/dd");
                    }
                    
                    beginDate.gameObject.SetActive(true);
                }
                else
                {
                    beginDate.gameObject.SetActive(false);
                }
            }
            
            if (endDate != null)
            {
                if (data.endDate is { } end)
                {
                    System.DateTime date = System.DateTimeOffset.FromUnixTimeMilliseconds(end).DateTime;

                    if (currentLanguageFR)
                    {
                        endDate.text = endDateLabelCode + " " + date.ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        endDate.text = endDateLabelCode + " " + date.ToString("yyyy/MM/dd");
                    }
                    
                    endDate.gameObject.SetActive(true);
                }
                else
                {
                    endDate.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (beginDate != null)
            {
                beginDate.gameObject.SetActive(false);
            }
            
            if (endDate != null)
            {
                endDate.gameObject.SetActive(false);
            }
            
            if (validityTime != null)
            {
                if (data.validityTime is { } time)
                {
                    // Joins non-zero parts with ", " and chooses the plural code above 1. For
                    // example, y=1, m=0, d=3 gives "1 <yearCode>, 3 <daysCode>". When all three
                    // parts are zero, the label is followed by an empty value.
                    string timeStr = "";
                    
                    if (time.y > 0)
                    {
                        timeStr += (time.y + " " + (time.y > 1 ? yearsCode : yearCode));
                    }

                    if (time.m > 0)
                    {
                        if (time.y > 0)
                        {
                            timeStr += ", ";
                        }

                        timeStr += (time.m + " " + (time.m > 1 ? monthsCode : monthCode));
                    }
                
                    if (time.d > 0)
                    {
                        if (time.y > 0 || time.m > 0)
                        {
                            timeStr += ", ";
                        }

                        timeStr += (time.d + " " + (time.d > 1 ? daysCode : dayCode));
                    }
                    
                    validityTime.text = validityTimeLabelCode + " " + timeStr;
                    validityTime.gameObject.SetActive(true);
                }
                else
                {
                    validityTime.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Starts the loading animation only if it is not already running, then fetches the URL as a
    /// texture.
    /// </summary>
    protected IEnumerator LoadingProductImageCoroutine(string url)
    {
        if (loadingWaitingImageCoroutine == null)
        {
            loadingWaitingImageCoroutine = manager.StartCoroutine(WaitingImageCoroutine());
        }
        
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
        yield return www.SendWebRequest();

        if (www.downloadHandler.isDone && www.result == UnityWebRequest.Result.Success)
        {
            // The texture is read out before Dispose, and the sprite is built from it afterwards.
            Texture2D texture = DownloadHandlerTexture.GetContent(www);
            
            www.Dispose();

            if (loadingWaitingImageCoroutine != null)
            {
                manager.StopCoroutine(loadingWaitingImageCoroutine);
                loadingWaitingImageCoroutine = null;
            }

            // The waiting animation switched the image to Filled, so it is set back to Simple
            // before the real sprite is shown.
            productImage.type = Image.Type.Simple;

            if (texture != null)
            {
                // The sprite covers the whole texture, with its pivot at the bottom-left corner.
                productImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
            }
            else
            {
                productImage.sprite = productImageNone;
            }

            loadingURLCoroutine = null;
        }
        else
        {
            www.Dispose();
        }
    }

    [SerializeField]
    private float _waitingFillingSpeed = 1f;
    
    /// <summary>
    /// Sweeps a radial fill from the top, clockwise from 0 to 1 and then back to 0
    /// counter-clockwise, forever, until it is stopped. At speed 1 each half takes about one
    /// second.
    /// </summary>
    protected IEnumerator WaitingImageCoroutine()
    {
        productImage.type = Image.Type.Filled;
        productImage.fillAmount = 0f;
        productImage.fillMethod = Image.FillMethod.Radial360;
        productImage.fillOrigin = (int) Image.Origin360.Top;

        while (true)
        {
            productImage.fillClockwise = true;
            while (productImage.fillAmount < 1f)
            {
                productImage.fillAmount += Time.deltaTime * _waitingFillingSpeed;
                yield return null;
            }
            productImage.fillClockwise = false;
            
            while (productImage.fillAmount > 0f)
            {
                productImage.fillAmount -= Time.deltaTime * _waitingFillingSpeed;
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Forwards the toggle state with this entry, so the manager knows which licence changed.
    /// </summary>
    private void Selected(bool isOn)
    {
        manager?.Select(this, isOn);
    }

    /// <summary>
    /// Hides or shows the toggle's whole container, whereas ShowToggle affects only the toggle
    /// object itself.
    /// </summary>
    public void SetDisplayToggle(bool value)
    {
        selectToggleContainer.SetActive(value);
    }

    public void ShowToggle(bool show)
    {
        if (selectToggle != null)
        {
            selectToggle.gameObject.SetActive(show);
        }
    }
}
