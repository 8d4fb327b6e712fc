using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Errors;
using System;
using System.IO;
using System.Security.Policy;
using UnityEngine;

namespace NorviMex.Sauron.Launcher
{
    /// <summary>
    /// This class is used launch other NorviMex application
    /// </summary>
    public static class ProductLauncher
    {
        public const string KEY_ROOT_INSTALL_PATH = "keyInstallPath";
        private const string RESOURCE_FOLDER = "Sauron";
        private const string DATA_FILE_NAME = "LData";

        private static InstalledProduct currentProduct;
        private static AbstractProduct selfUpdater;
        private static LauncherData launcherData { get; set; }

        /// <summary>
        /// CALL THIS FUNCTION BEFORE USE OF THIS CLASS
        /// </summary>
        public static void Initialise()
        {
            launcherData = GetLauncherData();

            if (CurrentProductID < 0)
            {
                IFLog.Error = "Network data are not initialised. Product ID is empty";
            }

            // Check if current app is registered in database (else we create it)
            LocalDatabase.GetInstalledProductByID(CurrentProductID, (crProd) =>
            {
                if (crProd == null)
                {
                    IFLog.Info = "[LAUNCHER] No data found for current product in database. " + CurrentProductID;
                    currentProduct = new InstalledProduct();
                    currentProduct.id = CurrentProductID;
                    currentProduct.installationDate = SystemApp.DateNow.ToString();

                    var handler = ImplementationSelector.GetProductHandler(currentProduct);
                    currentProduct.installationPath = Path.GetDirectoryName(UnityEngine.Application.dataPath);
                    currentProduct.executableName = handler.FindExecutable(currentProduct.installationPath);

                    LocalDatabase.InsertInstalledProduct(currentProduct,
                    () => {
                        IFLog.Info = "[LAUNCHER] Insert current product in database.";
                    },
                    (x) => { IFLog.Error = x.Message; });
                }
                else
                {
                    currentProduct = crProd;
                    IFLog.Info = "[LAUNCHER] Data found for current product " + currentProduct.id + "\n-" 
                        + currentProduct.installationPath+ "\n-"
                        + currentProduct.executableName + "\n-" + currentProduct.installationDate;
                }
            });
        }

        /// <summary>
        /// Return the local data of the launcher
        /// </summary>
        /// <returns> Could be null if the launcher data resource is missing</returns>
        public static LauncherData GetLauncherData()
        {
            if (launcherData == null)
            {
                launcherData = Resources.Load<LauncherData>(RESOURCE_FOLDER + "/" + DATA_FILE_NAME);
            }
            return launcherData;
        }

        /// <summary>
        /// Check if the connected backend is prod
        /// </summary>
        public static bool IsProd
        {
            get
            {
                return NetworkData.LocalData.Backend == BackendType.Prod;
            }
        }
        /// <summary>
        /// Check if the connected backend is dev
        /// </summary>
        public static bool IsDev
        {
            get
            {
                return NetworkData.LocalData.Backend == BackendType.Dev;
            }
        }

        /// <summary>
        /// Search the current product ID based on the backend
        /// </summary>
        /// <returns> -1 if not found</returns>
        public static int CurrentProductID
        {
            get
            {
                if (launcherData == null)
                {
                    return -1;
                }
                if (!IsProd)
                {
                    return launcherData.ProductIdDev;
                }
                return launcherData.ProductIdProd;
            }
        }

        /// <summary>
        /// Check if a new version is available for the launcher
        /// </summary>
        /// <param name="Callback"> Return TRUE if new version is available</param>
        public static void CheckSelfUpdate(Action<bool> Callback)
        {
            selfUpdater = ImplementationSelector.GetProductHandler(currentProduct);

            selfUpdater.CheckRemoteVersionAvailable((remoteVersion) => {
                int index = remoteVersion.LastIndexOf('.');
                string vers = remoteVersion.Substring(0, index);
                if (VersionComparator(Application.version, vers) < 0)
                {
                    Callback?.Invoke(true);
                }
                else
                {
                    Callback?.Invoke(false);
                }
            }, (x) =>
            {
                IFLog.Error = x.Message;
                Callback?.Invoke(false);
            });
        }

        /// <summary>
        /// This Callback compare the version of the launcher with the main application
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns>return 0 if same version, 1 if v1>v2 , -1 if v1<v2 </returns>
        public static int VersionComparator(string v1, string v2)
        {
            Version version1 = new Version(v1);
            Version version2 = new Version(v2);
            return version1.CompareTo(version2);
        }

        /// <summary>
        /// Check if user is authorized to use the current product (which is this launcher)
        /// </summary>
        /// <param name="Callback"></param>
        /// <param name="ErrorCallback"></param>
        [Obsolete]
        public static void CheckSelfAuthorize(Action<bool> Callback, Action<RequestError> ErrorCallback)
        {
            IsAuhtorized(currentProduct.id, Callback, ErrorCallback);
        }

        /// <summary>
        /// launch pre requisite setup and then launch the current application (the launcher)
        /// This function should not return. It will quit the current app to let the new install do its job.
        /// </summary>
        /// <param name="Callback">Triggered if an error occured and product was not launched</param>
        [Obsolete]
        public static void DoSelfUpdate(Action<bool> Callback)
        {
            if(selfUpdater == null)
            {
                selfUpdater = ImplementationSelector.GetProductHandler(currentProduct);
                IFLog.Error = "[LAUNCHER] You should CHECK for available updates before DOING an update";
                Callback?.Invoke(false);
                return;
            }

            GetLastProductData(currentProduct.id, (prodData) => {
                selfUpdater.buildInfo = prodData;
                selfUpdater.InstallLastVersion(true, Callback);
            }, (x) => { Callback?.Invoke(false); });
        }

        /// <summary>
        /// Install software form async GET order
        /// </summary>
        /// <param name="id">ProductID</param>
        /// <param name="SuccessCallback"> Triggered when product install succeed</param>
        /// <param name="ErrorCallback"> Triggered when an error occur during installation or product already installed</param>
        public static void InstallProduct(int id, Action<InstalledProduct> SuccessCallback, Action<RequestError> ErrorCallback)
        {
            LocalDatabase.GetInstalledProductByID(id, (product) => {
                if(product == null || string.IsNullOrEmpty( product.installationDate))
                {
                    GetLastProductData(id, (prodData)=> {
                        product = new InstalledProduct()
                        {
                            id = id,
                            installationPath = Path.Combine(ImplementationSelector.DefaultInstallationPath(), id.ToString()),
                            installationDate = SystemApp.DateNow.ToString(),
                            executableName = "PLACEHOLDER"
                        };

                        AbstractProduct prodInstall = ImplementationSelector.GetProductHandler(product);
                        prodInstall.buildInfo = prodData;
                        prodInstall.InstallLastVersion(false, (success) => {
                            if(success)
                            {
                                LocalDatabase.InsertInstalledProduct(product, null, null);
                                SuccessCallback?.Invoke(product);
                            }
                            else
                            {
                                ErrorCallback?.Invoke(new RequestErrorLocal(ErrorCode.Unkown, "Unknown error"));
                            }
                        });
                        
                    }, ErrorCallback);
                    
                }
                else
                {
                    ErrorCallback?.Invoke(new RequestErrorLocal(0, "[LAUNCHER] Product is already installed, you should check for update"));
                }
            });
        }

        /// <summary>
        /// @deprecated This function should be called in a coroutine
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="SuccessCallback"> TRUE if user is authorized</param>
        /// <param name="ErrorCallback"> REQUEST ERROR </param>
        [Obsolete]
        public static void IsAuhtorized(int productId, Action<bool> SuccessCallback, Action<RequestError> ErrorCallback)
        {
            var cmd = new GET_ProductAuthorized(productId, true);

            cmd.Send(() => {

                if (cmd.HasError)
                {
                    ErrorProvider.TriggerErrorByCode("SR-003", new DynamicValue("MSG", cmd.RequestErrorData.Message));
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                    return;
                }

                LicenseData license = cmd.outputData;
                if (license.canBeUsed == true)
                {
                    SuccessCallback?.Invoke(true);
                }
                else
                {
                    SuccessCallback?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Launch an application (real code is deleguated to platform launchers)
        /// </summary>
        /// <param name="product"></param>
        [Obsolete]
        public static void LaunchProduct(InstalledProduct product, string args = "", Action<bool> SuccessCallback = null)
        {
            AbstractProduct platformProduct = ImplementationSelector.GetProductHandler(product);
            platformProduct.Launch(args, SuccessCallback);
        }

        [Obsolete]
        public static void LaunchProduct(int productID, Action<bool> SuccessCallback = null)
        {
            LaunchProduct(productID, "", SuccessCallback);
        }

        /// <summary>
        /// Launch an application giving its ID in database.
        /// </summary>
        /// <remarks>This functions will search product data in database using the ID</remarks>
        /// <param name="productID"></param>
        [Obsolete]
        public static void LaunchProduct(int productID, string args = "", Action<bool> SuccessCallback = null)
        {
            // Find product using id in our application database
            GetInstalledProduct(productID, (Prod) => {

                if (Prod != null)
                {
                    LaunchProduct(Prod, args, SuccessCallback);
                }
                else
                {
                    SuccessCallback?.Invoke(false);
                }

            }, () => { SuccessCallback?.Invoke(false); });
        }

        /// <summary>
        /// Get install instance of product in database. Or callback when not found
        /// </summary>
        /// <param name="id"></param>
        /// <param name="SuccessCallback"></param>
        /// <param name="NotFoundCallback"></param>
        public static void GetInstalledProduct(int id, Action<InstalledProduct> SuccessCallback, Action NotFoundCallback)
        {
            // Find product using id in our application database
            LocalDatabase.GetInstalledProductByID(id, (product) => {
                if (product != null)
                {
                    SuccessCallback?.Invoke(product);
                }
                else
                {
                    NotFoundCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Return the last data available for the product on the server
        /// </summary>
        /// <param name="id"></param>
        /// <param name="Callback"></param>
        /// <param name="ErrorCallback"> Triggered when the request fails</param>
        public static void GetLastProductData(int id, Action<ProductData> Callback, Action<RequestError> ErrorCallback = null)
        {
            var command = new GET_ProductData(id);

            command.Send(() => {
                if (command.HasError)
                {
                    IFLog.Error = command.RequestErrorData.Message;
                    ErrorCallback?.Invoke(command.RequestErrorData);
                    return;
                }

                Callback?.Invoke(command.outputData);
            });
        }

        /// <summary>
        /// Return installed product provided by the platform to the callback
        /// </summary>
        /// <param name="SuccessCallback"> return installed product</param>
        /// <param name="ErrorCallback"> no parameter</param>
        public static void GetInstalledProducts(Action<InstalledProduct[]> SuccessCallback, Action ErrorCallback)
        {
            LocalDatabase.GetInstalledProducts(
            (product) => {
                if (product != null)
                {
                    SuccessCallback?.Invoke(product);
                }
                else
                {
                    ErrorCallback?.Invoke();
                }
            }
            );
        }

        /// <summary>
        /// Uninstall a product giving its ID from the registry
        /// </summary>
        /// <remarks> This use Platform Implementation detail </remarks>
        /// <param name="id"></param>
        public static void UninstallProduct(int id, Action<bool> SuccessCallback)
        {
            LocalDatabase.GetInstalledProductByID(id, (product) => {
                if (product != null)
                {
                    AbstractProduct prodHandler = ImplementationSelector.GetProductHandler(product);
                    prodHandler.Uninstall((b)=> {
                        LocalDatabase.RemoveInstalledProductByID(id,null);
                        SuccessCallback?.Invoke(b);
                        });
                }
                else
                {
                    IFLog.Info = "[LAUNCHER] Product " + id + " is not installed";
                    SuccessCallback?.Invoke(false);
                }
            });
        }
    }
}
