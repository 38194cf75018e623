using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using Sdkbox;
using TORDATRA.TelbetorStarterKit;

namespace TORDATRA.TelbetorStarterKit.InApp
{
    /// <summary>
    /// OnAwake reads the IAP component from the same object, so it must be there.
    /// </summary>
    [RequireComponent(typeof(IAP))]
    public class IapManager : SingletonMB<IapManager>
    {
        #region Nested types

        /// <summary>
        /// Pairs a store-event argument with the handler that should get it, so that the event can
        /// be queued on the store thread and run later on the main thread.
        /// </summary>
        private struct Callback<T>
        {
            public T arg;
            public Action<T> function;
        }

        private struct Callback<T0,T1>
        {
            public T0 arg0;
            public T1 arg1;
            public Action<T0, T1> function;
        }

        enum SubPurchaseCheckState //used to track check for expired subscriptions, we check by default for all products
        {
            NotChecking,
            Checking,
            Found
        }

        public delegate void StoreInitCallback(string[] purchases);
        public delegate void PurchaseCompleteCallback(bool result, string id, string error);
        public delegate void PurchaseRestoredCallback(bool result, string message);
        public delegate void ProductRestoredCallback(string productName);

        #endregion

        #region Public events

        //Called the first time the product list has been loaded from the server
        public event Action onProductsLoaded;

        public event StoreInitCallback onStoreInitialized;

        //called when a product has been purchased
        public event PurchaseCompleteCallback onPurchased;

        //called when the user has restored his purchases
        public event ProductRestoredCallback onRestored;

        #endregion

        #region Fields/Properties

        #region Constants

        /// <summary>
        /// The full key is this prefix plus the product name. The value is the subscription expiry
        /// in whole seconds since 1970-01-01 UTC, and 0 means nothing has been saved.
        /// </summary>
        private const string SUBSCRIPTION_KEY_PREFIX = "subscription_exp_";

        /// <summary>
        /// The value is a comma-separated list of product names, such as "a,b".
        /// </summary>
        private const string GP_PURCHASES_KEY = "gp_purchases";

        #endregion

        private IapPopup _popup;
        private IAP _iap;

        /// <summary>
        /// All epoch values in PlayerPrefs are measured from this instant. ToEpoch and
        /// IsSubscriptionValid both depend on it being UTC.
        /// </summary>
        private readonly DateTime EPOCH_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        //called when the user has restored his purchases
        private PurchaseCompleteCallback _currentRestoredPurchaseHandler;

        //called when a product has been purchased
        private PurchaseCompleteCallback _purchaseCompleteCallback;

        //called when the user has restored his purchases
        private PurchaseRestoredCallback _purchaseRestoredCallback;

        //stores in memory (in Google Play's case) purchased products, lost when the app is closed (may get restored next time the app launches)
        private HashSet<string> _gpPurchases;

        //Stores the gp purchases that are saved in PlayerPrefs
        private HashSet<string> _savedGpPurchases;

        //stores the serialization of the hashset when the game is minimized or closed
        private StringBuilder _gpPurchasesSerializer;

        //The currently purchasing productId, to avoid parallel purchases mixing callbacks up
        //In Sdkbox, the callbacks for product success/fail is done through global callbacks,
        //OnProductSuccess and OnProductFailed. We need to know in this class which purchase is being done to know which one to call the handler callback for.
        private string _purchasingProductName;

        private SubPurchaseCheckState _checkSubPurchaseState;

        private Dictionary<string, Product> _products = new Dictionary<string, Product>();
        /// <summary>
        /// Returns false with a default Product when the name is unknown. Lookups go by product
        /// name, not by store id.
        /// </summary>
        public bool TryGetProduct(string productName, out Product product)
        {
            if (_products == null)
            {
                product = new Product();
                return false;
            }

            if (_products.ContainsKey(productName))
            {
                product = _products[productName];
                return true;
            }

            product = new Product();
            return false;
        }

        private bool _isInitialized;
        private bool _isShowingPopup;

        //Multithreading

        //Result of the store initialization, received from another thread
        private bool? _storeInitResult;

        //Callbacks received from another thread, waiting to be called on the main thread
        private List<Callback<Product[]>> _productsLoadedCallbacks;
        private List<Callback<string>> _stringCallbacks;
        private List<Callback<Product>> _productCallbacks;
        private List<Callback<Product, string>> _productStringCallbacks;
        private List<Callback<bool, string>> _boolStringCallbacks;

        /// <summary>
        /// Guards every queue below and _storeInitResult. Both the store thread and CheckCallbacks
        /// take it.
        /// </summary>
        private object _callbacksLock;
        /// <summary>
        /// Set under the lock whenever something is queued, and cleared after a drain. It is
        /// volatile so that the coroutine can read it without taking the lock.
        /// </summary>
        private volatile bool _callbacksFlag;

        /// <summary>
        /// Used on Android only. Store events arrive off the main thread, so each listener only
        /// queues its handler. The init result goes into _storeInitResult instead of a queue.
        /// </summary>
        private void InitThreadedCallbacksRelay()
        {
            _callbacksLock = new object();

            _productsLoadedCallbacks = new List<Callback<Product[]>>();
            _stringCallbacks = new List<Callback<string>>();
            _productCallbacks = new List<Callback<Product>>();
            _productStringCallbacks = new List<Callback<Product, string>>();
            _boolStringCallbacks = new List<Callback<bool, string>>();

            IAP.Callbacks callbacks = _iap.callbacks;

            callbacks.onInitialized.AddListener(OnStoreInitThreaded);
            callbacks.onProductRequestSuccess.AddListener((Product[] arg) =>
            {
                AddCallback(_productsLoadedCallbacks, arg, OnProductsLoaded);
            });
            callbacks.onProductRequestFailure.AddListener((string arg) =>
            {
                AddCallback(_stringCallbacks, arg, OnProductsLoadFailed);
            });
            callbacks.onSuccess.AddListener((Product arg) =>
            {
                AddCallback(_productCallbacks, arg, OnProductSuccess);
            });
            callbacks.onFailure.AddListener((Product arg0, string arg1) =>
            {
                AddCallback(_productStringCallbacks, arg0, arg1, OnProductFailed);
            });
            callbacks.onCanceled.AddListener((Product arg) =>
            {
                AddCallback(_productCallbacks, arg, OnProductCanceled);
            });
            callbacks.onRestored.AddListener((Product arg) =>
            {
                AddCallback(_productCallbacks, arg, OnRestored);
            });
            callbacks.onRestoreComplete.AddListener((bool arg0, string arg1) =>
            {
                AddCallback(_boolStringCallbacks, arg0, arg1, OnRestoreComplete);
            });

            // Queued handlers run at most every 0.5 s of real time, so they can lag the store
            // event by up to that much.
            StartCoroutine(CheckCallbacks(0.5f));
        }

        public static SimulationMode simulationMode = default(SimulationMode);
        #endregion

        #region Initialization

        /// <summary>
        /// Android routes every store event through the thread relay. Other platforms call the
        /// handlers directly from the listeners.
        /// </summary>
        protected override void OnAwake()
        {
            _iap = GetComponent<IAP>();
            _isInitialized = false;

            if (Application.platform == RuntimePlatform.Android)
            {
                //For Google Play Store, we only receive the cipher payload in the receipt, we won't be able to figure out subscriptions
                //We save every purchase made instead.
                LoadSavedGpPurchases();
                // Needs _iap already assigned, because it reads _iap.callbacks.
                InitThreadedCallbacksRelay();
            }
            else
            {
                _iap.callbacks.onInitialized.AddListener(OnStoreInit);
                _iap.callbacks.onProductRequestSuccess.AddListener(OnProductsLoaded);
                _iap.callbacks.onProductRequestFailure.AddListener(OnProductsLoadFailed);
                _iap.callbacks.onSuccess.AddListener(OnProductSuccess);
                _iap.callbacks.onFailure.AddListener(OnProductFailed);
                _iap.callbacks.onCanceled.AddListener(OnProductCanceled);
                _iap.callbacks.onRestored.AddListener(OnRestored);
                _iap.callbacks.onRestoreComplete.AddListener(OnRestoreComplete);
            }
        }

        /// <summary>
        /// Android purchases are written to PlayerPrefs only when the app is paused. An empty or
        /// missing set returns early, so the previously saved list is left as it was.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                if (_gpPurchases == null || _gpPurchases.Count == 0) { return; }

                if (_gpPurchasesSerializer == null)
                {
                    _gpPurchasesSerializer = new StringBuilder();
                }

                _gpPurchasesSerializer.Length = 0;

                foreach (var product in _gpPurchases)
                {
                    _gpPurchasesSerializer.Append(product);
                    _gpPurchasesSerializer.Append(',');
                }
                // Drops the trailing comma. The set is known to be non-empty here, so Length never
                // goes below 0. For {"a","b"} the result is "a,b".
                _gpPurchasesSerializer.Length--;
                PlayerPrefs.SetString(GP_PURCHASES_KEY, _gpPurchasesSerializer.ToString());
            }
        }
        #endregion

        #region Callbacks

        private void OnStoreInit(bool result)
        {
            Debug.LogFormat("Store init: {0}", result);
            _isInitialized = true;
            if (Application.platform == RuntimePlatform.Android)
            {
                // A silent restore on Android refills _gpPurchases with products the account
                // already owns.
                RestorePurchases(null, null, false);
            }
        }

        private void OnProductsLoaded(Product[] products)
        {
            // An empty or null list is reported as a load failure and leaves _isInitialized
            // unchanged.
            if (products == null || products.Length == 0)
            {
                OnProductsLoadFailed("No products could be loaded.");
                return;
            }

            foreach (var product in products)
            {
                // If two products share a name, the first one is kept.
                if (!_products.ContainsKey(product.name))
                {
                    _products.Add(product.name, product);
                }
            }

            _isInitialized = true;
            if (onProductsLoaded != null)
            {
                onProductsLoaded();
            }
        }

        private void OnProductsLoadFailed(string error)
        {
            Debug.LogError(error);
        }

        /// <summary>
        /// Handles both user purchases and products confirmed by a restore check. On Android the
        /// product is recorded as owned. Elsewhere the receipt is parsed so that the saved
        /// subscription expiry gets updated.
        /// </summary>
        private void OnProductSuccess(Product product)
        {
            string receipt;
            string signature;
            string transactionId;

            //In Google Play, no access to receipt data. Only a hashed version.
            if (Application.platform == RuntimePlatform.Android)
            {
                AddGpPurchase(product.name);
                receipt = product.receipt;
                signature = product.receiptCipheredPayload;
                transactionId = null;
            }
            else
            {
                receipt = product.receiptCipheredPayload;
                signature = null;
                // receiptCipheredPayload must be valid base64 here, because
                // Convert.FromBase64String throws on anything else.
                var receiptData = Convert.FromBase64String(product.receiptCipheredPayload);
                transactionId = CheckSubscriptionAndGetTransactionId(product.name, receiptData);
            }

            // Transaction data is built only when Buy started a purchase, not when the store
            // reports one on its own.
            if (!string.IsNullOrEmpty(_purchasingProductName)) //only if purchase was called (non-restored)
            {
                TORDATRA.TelbetorStarterKit.Tracking.TransactionData transaction;
                transaction.productId = product.id;
                transaction.currencyCode = product.currencyCode;
                transaction.quantity = 1;
                transaction.receipt = receipt;
                transaction.signature = signature;
                transaction.transactionId = transactionId;
                transaction.unitPrice = product.priceValue;
            }
            if (_purchaseCompleteCallback != null)
            {
                _purchaseCompleteCallback(true, product.name, string.Empty);
            }

            // Clearing the pending name lets the next Buy go ahead.
            if (_purchasingProductName != null)
            {
                _purchaseCompleteCallback = null;
                _purchasingProductName = null;
            }

            if (_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Purchase);
                _isShowingPopup = false;
            }

            // This fires for every success, including ones that have no pending Buy.
            if (onPurchased != null)
            {
                onPurchased(true, product.name, string.Empty);
            }
        }

        private void OnProductCanceled(Product product)
        {
            OnProductFailed(product, string.Format("Cancelled purchase of '{0}'", product.name));
        }

        /// <summary>
        /// Failures and cancellations end up here. On Android, a non-consumable failure whose
        /// message doesn't start with "Cancel" is not reported. A restore check starts instead, and
        /// OnRestored or OnRestoreComplete settles the result.
        /// </summary>
        private void OnProductFailed(Product product, string error)
        {
            /* On Google Play, a purchase request for a non-consumable is cancelled if the player has already made the purchase,
             * with the error CANCELED: {"response":8}. (Google Play Error Code 8: Item already owned.)
             * 
             * The IAP script assumes that if this error occurs, the player has cancelled the purchase.
             * However, we can use this error as an indication that we should restore purchases and recheck the subscription status.
             */

            if (Application.platform == RuntimePlatform.Android 
                && product.type == Product.Type.NON_CONSUMABLE  
                && !(error.StartsWith("Cancel")))
            {
                _checkSubPurchaseState = SubPurchaseCheckState.Checking;
                RestorePurchases(null, null, false);
                return;
            }

            // Failures for anything other than the pending product are ignored. The pending
            // callback stays in place.
            if (!product.name.Equals(_purchasingProductName))
            {
                return;
            }

            if (_purchaseCompleteCallback != null)
            {
                _purchaseCompleteCallback(false, _purchasingProductName, error);
            }

            _purchaseCompleteCallback = null;
            _purchasingProductName = null;

            if (_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Error);
                _isShowingPopup = false;
            }
        }

        /// <summary>
        /// Called once for each product the store restores.
        /// </summary>
        private void OnRestored(Product product)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AddGpPurchase(product.name);
            }
            else
            {
                var receiptData = Convert.FromBase64String(product.receiptCipheredPayload);
                CheckSubscriptionAndGetTransactionId(product.name, receiptData);
            }

            //if we check the subscriptions, cancel the check, as we have already found the item
            if (_checkSubPurchaseState == SubPurchaseCheckState.Checking && product.name.Equals(_purchasingProductName))
            {
                _checkSubPurchaseState = SubPurchaseCheckState.Found;
                OnProductSuccess(product);
                return;
            }

            if (_currentRestoredPurchaseHandler != null)
            {
                _currentRestoredPurchaseHandler(true, product.name, string.Empty);
            }

            if (onRestored != null)
            {
                onRestored(product.name);
            }
        }

        /// <summary>
        /// Ends a restore. If a check is still running at this point, the pending product was not
        /// among the restored ones, so it is reported as failed.
        /// </summary>
        private void OnRestoreComplete(bool result, string message)
        {
            Debug.LogFormat("Restore has {0}: {1}",
                    result ? "completed" : "failed", message);

            //In the case we check subscriptions, we were waiting for a CurrentRestore call (the OnRestore callback) to see
            //if we found the correct product, otherwise the CheckingState isn't set to NotChecking, and trying to restore will restore the purchase without calling OnProductSuccess or OnProductFailed when the program should be able to understand that the IAP is still in use!
            if (_checkSubPurchaseState == SubPurchaseCheckState.Checking)
            {
                //Check to see what happened
                OnProductFailed(_products[_purchasingProductName],
                    string.Format("{0} was not found in purchased products.", _purchasingProductName));
            }

            // Reset after the failure report so that the next restore starts with no check in
            // progress.
            _checkSubPurchaseState = SubPurchaseCheckState.NotChecking;


            if (_purchaseRestoredCallback != null)
            {
                _purchaseRestoredCallback(result, message);
            }

            // Clearing both handlers lets RestorePurchases accept a new request.
            _currentRestoredPurchaseHandler = null;
            _purchaseRestoredCallback = null;

            if (_isShowingPopup)
            {
                _popup.UpdatePopup(result ? IapPopupType.Restore : IapPopupType.Error);
                _isShowingPopup = false;
            }
        }
        #endregion

        /// <summary>
        /// Checks the subscription and returns its transaction id.
        /// </summary>
        /// <returns>The subscription transaction id.</returns>
        /// <param name="id">Product ID.</param>
        /// <param name="receiptData">Receipt data.</param>
        private string CheckSubscriptionAndGetTransactionId(string id, byte[] receiptData)
        {
            // Returns null when the product is unknown or when no receipt entry replaces the saved
            // expiry.
            string transactionId = null;

            if (!_products.ContainsKey(id))
            {
                return null;
            }

            var key = string.Format("{0}{1}", SUBSCRIPTION_KEY_PREFIX, id);
            // Starts from the saved expiry, so only receipt entries that expire at the same time
            // or later are taken.
            var currentSubExpirationDate = EPOCH_START.AddSeconds(PlayerPrefs.GetInt(key, 0));
            DateTime? cancellationDate = null;

            // Parse receipt
            var receipt = new AppleReceiptParser().Parse(receiptData);

            // Find the latest subscription
            foreach (var purchase in receipt.inAppPurchaseReceipts)
            {
                // Receipt entries are matched by store id, ignoring case, while the id parameter
                // is a product name.
                if (!string.Equals(purchase.productID, _products[id].id, StringComparison.OrdinalIgnoreCase)) { continue; }

                // Year 1 is DateTime.MinValue, meaning the entry has no subscription expiry. The
                // first such match returns right away and nothing is saved.
                if (purchase.subscriptionExpirationDate.Year == 1)
                {
                    return purchase.transactionID; //for consumables
                }

                // current subscription
                if (purchase.subscriptionExpirationDate >= currentSubExpirationDate)
                {
                    transactionId = purchase.transactionID;
                    currentSubExpirationDate = purchase.subscriptionExpirationDate;
                    cancellationDate = purchase.cancellationDate;
                }
            }

            // A cancellation already in the past moves the expiry to now, so IsSubscriptionValid
            // reports it as expired from then on.
            if (cancellationDate.HasValue && cancellationDate.Value.Year > 1)
            {
                var today = DateTime.UtcNow;

                if (cancellationDate.HasValue && cancellationDate.Value <= today)
                {
                    currentSubExpirationDate = today;
                }
            }
            PlayerPrefs.SetInt(key, ToEpoch(currentSubExpirationDate));
            return transactionId;
        }

        /// <summary>
        /// Whole seconds since 1970 UTC, with fractions dropped. 1970-01-01 00:01:40.7 UTC gives
        /// 100.
        /// </summary>
        private int ToEpoch(DateTime date)
        {
            return (int)(date - EPOCH_START).TotalSeconds;
        }

        /// <summary>
        /// Always returns false so that Buy can return it directly. Without a callback the error is
        /// only logged and no popup is shown.
        /// </summary>
        private bool HandleImmediatePurchaseError(string productName, string errorMsg, PurchaseCompleteCallback callback, bool showPopup)
        {
            Debug.LogError(errorMsg);

            if (callback == null) return false;
            if (showPopup)
            {
                _popup.ShowErrorPopup();
            }

            callback(false, productName, errorMsg);
            return false;
        }

        /// <summary>
        /// Waits in real time, so a paused game (timeScale 0) does not delay it.
        /// </summary>
        private IEnumerator SimulateDelayedCallback(PurchaseCompleteCallback callback, string productId)
        {
            yield return new WaitForSecondsRealtime(1);

            if (callback != null)
            {
                callback(true, productId, string.Empty);
            }

            if (_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Purchase);
                _isShowingPopup = false;
            }
        }

        private IEnumerator SimulateDelayedCallback(PurchaseRestoredCallback callback)
        {
            yield return new WaitForSecondsRealtime(1);

            if (callback != null)
            {
                callback(true, null);
            }

            if (_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Restore);
                _isShowingPopup = false;
            }
        }

        #region GP Purchases Saving

        private void AddGpPurchase(string productName)
        {
            if (_gpPurchases == null)
            {
                _gpPurchases = new HashSet<string>();
            }

            if (!_gpPurchases.Contains(productName))
            {
                _gpPurchases.Add(productName);
            }
        }

        /// <summary>
        /// Fills only _savedGpPurchases. Products bought or restored during this session go into
        /// _gpPurchases.
        /// </summary>
        private void LoadSavedGpPurchases()
        {
            if (!PlayerPrefs.HasKey(GP_PURCHASES_KEY))
            {
                return;
            }

            var savedPurchases = PlayerPrefs.GetString(GP_PURCHASES_KEY);
            var purchases = savedPurchases.Split(',');
            _savedGpPurchases = new HashSet<string>(purchases);

            foreach (var purchase in _savedGpPurchases)
            {
                Debug.Log("Already purchased: " + purchase);
            }
        }
        #endregion

        #region Thread callback relays

        //Special callback for initializing the store with specific handling to avoid threaded callback errors
        private void OnStoreInitThreaded(bool result)
        {
            // Not a queue entry. Because the flag isn't set here, it is handled on the next drain.
            lock (_callbacksLock)
            {
                _storeInitResult = result;
            }
        }

        #endregion

        #region Add callbacks to lists

        //Adding callback relay to callback lists with arguments and functions

        private void AddCallback<T>(List<Callback<T>> list, T arg, Action<T> function)
        {
            lock (_callbacksLock)
            {
                Callback<T> callback;

                callback.arg = arg;
                callback.function = function;

                list.Add(callback);
                _callbacksFlag = true;
            }
        }

        private void AddCallback<T0, T1>(List<Callback<T0, T1>> list, T0 arg0, T1 arg1, Action<T0, T1> function)
        {
            lock (_callbacksLock)
            {
                Callback<T0, T1> callback;

                callback.arg0 = arg0;
                callback.arg1 = arg1;
                callback.function = function;

                list.Add(callback);
                _callbacksFlag = true;
            }
        }
        #endregion

        #region Process Callbacks

        /// <summary>
        /// Runs on the main thread with _callbacksLock held. Items appended to the same list during
        /// the loop also run in this pass, because Count is re-read each iteration.
        /// </summary>
        private void ProcessCallbacks<T>(List<Callback<T>> callbacks)
        {
            for (int i = 0; i < callbacks.Count; i++)
            {
                callbacks[i].function(callbacks[i].arg);
            }

            callbacks.Clear();
        }

        private void ProcessCallbacks<T0, T1>(List<Callback<T0, T1>> callbacks)
        {
            for (int i = 0; i < callbacks.Count; i++)
            {
                callbacks[i].function(callbacks[i].arg0, callbacks[i].arg1);
            }

            callbacks.Clear();
        }

        /* Calling callback methods while being in a thread would throw multiple exceptions, probably because we would be accessing Unity code from another thread,
         * So they are relayed to this coroutine method to call our methods here
         */

        private IEnumerator CheckCallbacks(float checkInterval = 0)
        {
            const int millis = 16;
            while (gameObject.activeInHierarchy)
            {
                if (_callbacksFlag)
                {
                    // Waits at most 16 ms for the lock. If the wait fails, the flag stays set and
                    // the drain is retried on the next tick.
                    if (Monitor.TryEnter(_callbacksLock, millis)) //... if we are not already checking callbacks in the pipe
                    {
                        try
                        {
                            //Special handling for Init Store

                            if (_storeInitResult != null)
                            {
                                OnStoreInit((bool)_storeInitResult);
                                _storeInitResult = null;
                            }

                            ProcessCallbacks(_productsLoadedCallbacks);
                            ProcessCallbacks(_stringCallbacks);
                            ProcessCallbacks(_productCallbacks);
                            ProcessCallbacks(_productStringCallbacks);
                            ProcessCallbacks(_boolStringCallbacks);

                        }
                        finally
                        {
                            // Cleared even if a handler throws. Whatever that handler left in the
                            // lists waits for the next event that sets the flag.
                            _callbacksFlag = false;
                            Monitor.Exit(_callbacksLock);
                        }
                    }
                }

                //Return back only when checking is done to avoid freeze
                yield return new WaitForSecondsRealtime(checkInterval);
            }
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Initializes a transaction with the platform's store.
        /// </summary>
        /// <param name="productName">The product name itemized in the platform's store.</param>
        /// <param name="callback">A callback with the result of the purchase as a parameter.</param>
        /// <param name="showPopup"></param>
        /// <returns>True if the buy request has been made, false if an error occured in the process.</returns>
        public bool Buy(string productName, PurchaseCompleteCallback callback, bool showPopup = true)
        {
            if (showPopup && _popup == null)
            {
                // The popup is looked up lazily, the first time one is needed.
                _popup = PopupView.GetPopup<IapPopup>();
            }

            if (_purchasingProductName != null)
            {
                return HandleImmediatePurchaseError(productName, "A purchase is already pending.", callback, showPopup);
            }

            if (!_isInitialized)
            {
                return HandleImmediatePurchaseError(productName, string.Format("Cannot buy'{0}': store is not initialized", productName), callback, showPopup);
            }

            if (_products.ContainsKey(productName))
            {
                if (showPopup)
                {
                    _isShowingPopup = true;
                    PopupView.ShowPopup<IapPopup>();
                }

                // The pending state is stored before the store call, so the result handlers can
                // match the product against it.
                _purchaseCompleteCallback = callback;
                _purchasingProductName = productName;
                _iap.purchase(productName);
                return true;
            }

            return HandleImmediatePurchaseError(productName, string.Format("Cannot buy'{0}': product was not found", productName), callback, showPopup);
        }

        /// <summary>
        /// Restores transactions.
        /// </summary>
        /// <param name="restoreCompleteCallback">A callback with the result of the restore as a parameter.</param>
        /// <param name="restoredPurchasesHandler"></param>
        /// <param name="showPopup"></param>
        public void RestorePurchases(PurchaseCompleteCallback restoredPurchasesHandler, PurchaseRestoredCallback restoreCompleteCallback = null, bool showPopup = true)
        {
            if (showPopup && _popup == null)
            {
                _popup = PopupView.GetPopup<IapPopup>();
            }

            if (!_isInitialized)
            {
                Debug.LogError("RestorePurchases FAIL. Not initialized.");
                if (restoreCompleteCallback != null)
                {
                    restoreCompleteCallback(false, "RestorePurchases FAIL. Not initialized.");
                }

                if (showPopup)
                {
                    _popup.ShowErrorPopup();
                }

                return;
            }

            if (_purchaseRestoredCallback != null || _currentRestoredPurchaseHandler != null)
            {
                Debug.LogError("A restore is already pending.");
                // Unlike the not-initialized case, no error popup is shown here.
                if (restoreCompleteCallback != null) restoreCompleteCallback(false, "A restore is already pending.");
                return;
            }

            _purchaseRestoredCallback = restoreCompleteCallback;
            _currentRestoredPurchaseHandler = restoredPurchasesHandler;

            if (showPopup)
            {
                _isShowingPopup = true;
                PopupView.ShowPopup<IapPopup>();
            }

            _iap.restore();
        }

        /// <summary>
        /// Check if a subscription is valid.
        /// </summary>
        /// <returns>True if the subscription exists and is still valid.</returns>
        /// <param name="id">Subscription's ID.</param>
        public bool IsSubscriptionValid(string id)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                //GooglePlayStore
                //No access to receipt data to know expiration date. We can't locally know if a subscription has expired or not this way.
                //Instead, we check if the subscription has a gp functional purchase saved, but this only keeps track of locally purchased IAPs

                if (_gpPurchases != null)
                {
                    return _gpPurchases.Contains(id);
                }

                return _savedGpPurchases != null && _savedGpPurchases.Contains(id);
            }
            //Retrieve receipt, update subscription status
            //https://docs.unity3d.com/ScriptReference/Purchasing.Security.AppleReceiptParser.html
            var receiptPath = ReceiptLocator.GetReceiptPath();
            if (System.IO.File.Exists(receiptPath))
            {
                var receiptData = System.IO.File.ReadAllBytes(receiptPath);
                // Refreshes the saved expiry from the receipt file before it is read below.
                CheckSubscriptionAndGetTransactionId(id, receiptData);
            }
            else
            {
                Debug.LogWarning("The receipt was not found (fresh install?)");
            }

            var subExpirationDateInEpoch = PlayerPrefs.GetInt(SUBSCRIPTION_KEY_PREFIX + id, 0);
            // 0 means no expiry was ever saved for this id.
            if (subExpirationDateInEpoch == 0)
            {
                return false;
            }
            var currentDateInEpoch = ToEpoch(DateTime.UtcNow);
            // Valid only strictly before the expiry second. A subscription is already invalid at
            // the exact saved second.
            return currentDateInEpoch < subExpirationDateInEpoch;
        }

        #endregion

        #region Interface Relays

        /// <summary>
        /// Does nothing before initialization.
        /// </summary>
        public void LoadProducts()
        {
            if (!_isInitialized)
            {
                return;
            }

            if (_iap != null)
            {
                _iap.getProducts();
            }
        }

        #endregion
    }

    [Serializable]
    public struct ProductDesc
    {
        public string id;
        public BuyType[] buyTypes;
        public IapType type;
        public int amountVideo;
        public int amountCurrency;
        public string fakePrice;
        public SkinData skin;
        public Sprite spriteItemNotSkin;
        public bool isBuyableMultipleTime;

        /// <summary>
        /// Every field is compared except amountVideo. buyTypes must match element by element in
        /// the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ProductDesc))
            {
                return false;
            }

            ProductDesc prodDescObj = (ProductDesc)obj;

            if (prodDescObj.id != id || prodDescObj.type != type || 
                prodDescObj.amountCurrency != amountCurrency || prodDescObj.fakePrice != fakePrice||
                prodDescObj.skin != skin || prodDescObj.spriteItemNotSkin!=spriteItemNotSkin || prodDescObj.isBuyableMultipleTime!=isBuyableMultipleTime)
            {
                return false;
            }

            if (prodDescObj.buyTypes.Length != buyTypes.Length)
            {
                return false;
            }

            for (int i = 0; i < buyTypes.Length; i++)
            {
                if (prodDescObj.buyTypes[i] != buyTypes[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
