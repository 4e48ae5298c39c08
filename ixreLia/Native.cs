/*
 * Supplies a static set of platform services: platform and memory queries, idle detection, trial
 * mode, URL opening, keyboard and message-box prompts, and store listing, purchase and license
 * lookups. Almost every member answers at once with a fixed value and ignores its arguments. The
 * keyboard and message-box prompts use the delegate Begin/End async pattern. Each End call must
 * get the IAsyncResult from its own Begin call. The only shared state is msgBoxResult, which
 * BeginShowMessageBox resets and the async function reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace ixreLia {
    public static class Native {
        /// <summary>
        /// BeginShowMessageBox sets this to 0 before each prompt, so EndShowMessageBox returns 0
        /// unless the value changes between those two calls.
        /// </summary>
        private static int msgBoxResult = 0;

        public enum IdleDetectionMode {
            Enabled,
            Disabled
        }

        public enum MessageBoxButton {
            OK,
            OKCancel
        }

        public enum MessageBoxIcon {
            None,
            Error,
            Warning,
            Alert,
        }

        /// <summary>
        /// Yes = 6 shifts No to 7, while None, OK and Cancel keep 0, 1 and 2.
        /// </summary>
        public enum MessageBoxResult {
            None,
            OK,
            Cancel,
            Yes = 6,
            No,
        }

        public enum Platform {
            Editor,
            WP8,
            WinStore,
        }

        public enum ProductType {
            Unknown,
            Durable,
            Consumable,
        }

        public delegate void TListingInformationCallback(object listingResult);
        public delegate void TMessageBoxAction(MessageBoxResult messageBoxResult);
        public delegate void TRequestProductPurchaseAsyncCallbackString(string purchaseResult, Exception ex);
        public delegate void TTryStopBackgroundMusicAction(bool canPlayGameMusic);

        /// <summary>
        /// Always reports Editor, so any check on the platform always takes the Editor branch.
        /// </summary>
        public static Platform platform {
            get {
                return Platform.Editor;
            }
        }

        public static int AvailableMemory {
            get {
                return 0;
            }
        }

        public static int UsedMemory {
            get {
                return 0;
            }
        }

        /// <summary>
        /// The setter drops the assigned value, so reading this property right after setting it
        /// Enabled still returns Disabled; the same holds for ApplicationIdleDetectionMode.
        /// </summary>
        public static IdleDetectionMode UserIdleDetectionMode {
            get {
                return IdleDetectionMode.Disabled;
            }
            set {
            }
        }

        public static IdleDetectionMode ApplicationIdleDetectionMode {
            get {
                return IdleDetectionMode.Disabled;
            }
            set {
            }
        }

        public static bool IsTrialMode {
            get {
                return true;
            }
        }

        public static void ShowMarketplace() {
        }

        public static void OpenUrl(string uri) {
			// Process.Start passes the string to the operating system, which opens it with its
			// default handler.
			System.Diagnostics.Process.Start(uri);
        }

        #region Keyboard Input

        private static string KeyboardInputFunction() {
            return "24";    // for editor testing
        }

        /// <summary>
        /// title, description and defaultText are ignored. BeginInvoke runs KeyboardInputFunction
        /// on a thread-pool thread, then calls callback with state once it finishes.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(string title, string description, string defaultText, AsyncCallback callback, object state) {
            Func<string> func = new Func<string>(KeyboardInputFunction);
            return func.BeginInvoke(callback, state);
        }

        /// <summary>
        /// usePasswordMode is ignored as well, so this overload behaves the same as the one above.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(string title, string description, string defaultText, AsyncCallback callback, object state, bool usePasswordMode) {
            Func<string> func = new Func<string>(KeyboardInputFunction);
            return func.BeginInvoke(callback, state);
        }

        /// <summary>
        /// The cast works only on an IAsyncResult made by a delegate's BeginInvoke. If that
        /// delegate is not a Func&lt;string&gt;, func is null. EndInvoke blocks until the function
        /// finishes and returns its string.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result) {
            var func = ((AsyncResult)result).AsyncDelegate as Func<string>;
            return func.EndInvoke(result);
        }

        #endregion

        /// <summary>
        /// The callback runs synchronously with None before this method returns. A null callback is
        /// skipped.
        /// </summary>
        public static void ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, TMessageBoxAction finishCallback) {
            // NOTE not implemented yet
            if(finishCallback != null)
                finishCallback(MessageBoxResult.None);
        }

        public static void ShowMessageBox(string messageBoxText, TMessageBoxAction finishCallback) {
            // NOTE not implemented yet
            if(finishCallback != null)
                finishCallback(MessageBoxResult.None);
        }

        /// <summary>
        /// The return type is nullable, but this function only returns the int field, so the result
        /// is never null.
        /// </summary>
        private static int? MsgBoxInputFunction() {
            return msgBoxResult;
        }

        /// <summary>
        /// buttons, focusButton and icon are ignored. Resetting the field first keeps an earlier
        /// prompt's value from being returned.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state) {
            msgBoxResult = 0;
            Func<int?> func = new Func<int?>(MsgBoxInputFunction);
            return func.BeginInvoke(callback, state);
        }

        /// <summary>
        /// This needs the IAsyncResult from BeginShowMessageBox, because the delegate it recovers
        /// must be a Func&lt;int?&gt; for EndInvoke to be reached.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result) {
            var func = ((AsyncResult)result).AsyncDelegate as Func<int?>;
            return func.EndInvoke(result);
        }

        /// <summary>
        /// The callback always gets true, synchronously, and a null callback is skipped.
        /// </summary>
        public static void TryStopBackgroundMusic(string messageBoxText, string messageBoxCaption, TTryStopBackgroundMusicAction finishCallback) {
            // NOTE returning always true
            if(finishCallback != null)
                finishCallback(true);
        }

        /// <summary>
        /// There is no null check here, so callback must be non-null. It runs synchronously with a
        /// null listing, as in the two overloads below.
        /// </summary>
        public static void LoadListingInformationAsync(TListingInformationCallback callback) {
            callback(null);
        }

        public static void LoadListingInformationByProductIdsAsync(IEnumerable<string> productIds, TListingInformationCallback callback) {
            callback(null);
        }

        public static void LoadListingInformationByKeywordsAsync(IEnumerable<string> keywords, TListingInformationCallback callback) {
            callback(null);
        }

        /// <summary>
        /// The callback runs synchronously with an empty result string and a null exception, and it
        /// must be non-null.
        /// </summary>
        public static void RequestProductPurchaseAsync(string productId, bool includeReceipt, TRequestProductPurchaseAsyncCallbackString callback) {
            callback("", null);
        }

        public static object LicenseInformation {
            get { return null; }
        }

        #region Product Purchase

        
        public static void ReportProductFulfillment(string productId) {
        }

        #endregion

        #region Product Information

        #region Product Listing
        /// <summary>
        /// The ProductListing and ListingInformation accessors ignore their argument and return
        /// fixed text, null or Unknown. Callers get no real store data from them.
        /// </summary>
        public static string ProductListing_Description(object productListing) {
            return "Faked";
        }

        public static string ProductListing_FormattedPrice(object productListing) {
            return "Faked";

        }

        public static Uri ProductListing_ImageUri(object productListing) {
            return null;

        }

        public static IEnumerable<string> ProductListing_Keywords(object productListing) {
            return null;
        }

        public static string ProductListing_Name(object productListing) {
            return "Faked";
        }

        public static string ProductListing_ProductId(object productListing) {
            return "Faked";
        }

        public static ProductType ProductListing_ProductType(object productListing) {
            return ProductType.Unknown;
        }

        public static string ProductListing_Tag(object productListing) {
            return "Faked";
        }
        #endregion

        #region Listing Information

        public static string ListingInformation_Description(object listingInformation) {
            return "Faked";
        }

        public static string ListingInformation_FormattedPrice(object listingInformation) {
            return "Faked";
        }

        public static string ListingInformation_Name(object listingInformation) {
            return "Faked";
        }

        /// <summary>
        /// This returns null, not an empty dictionary, so callers must check for null before
        /// enumerating.
        /// </summary>
        public static IDictionary<string, object> ListingInformation_ProductListings(object listingInformation) {
            return null;
        }

        #endregion

        #region Product License

        public static bool ProductLicense_IsActive(object productLicence) {
            return false;
        }

        public static bool ProductLicense_IsConsumable(object productLicence) {
            return false;
        }

        public static string ProductLicense_ProductId(object productLicence) {
            return "Faked";
        }

        #endregion

        #region License Information

        /// <summary>
        /// MinValue is the earliest value DateTimeOffset can hold.
        /// </summary>
        public static DateTimeOffset LicenseInformation_ExpirationDate(object licenseInformation) {
            return DateTimeOffset.MinValue;
        }

        public static bool LicenseInformation_IsActive(object licenseInformation) {
            return false;
        }

        public static bool LicenseInformation_IsTrial(object licenseInformation) {
            return false;
        }

        /// <summary>
        /// Every productId gives null, so the result must be checked before it is passed on to the
        /// ProductLicense accessors.
        /// </summary>
        public static object LicenseInformation_ProductLicense(object licenseInformation, string productId) {
            return null;
        }

        public static IDictionary<string, object> LicenseInformation_ProductLicenses(object licenseInformation) {
            return null;
        }

        #endregion

        #endregion
    }
}
