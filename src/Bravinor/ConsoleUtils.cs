/*
 * Records the app's first launch in PlayerPrefs, then reports launch and payment events to an
 * analytics server and checks purchase receipts with it. Awake decides IsFirstLaunch before Start
 * reads it, and Start sends the first-launch report only when autoRegisterFirstLaunch is set. Each
 * request URL is built by string.Format from the app id, platform, locale, version, build type and
 * user id. Receipts are UTF-8 encoded and then Base64 encoded before they go into a URL. Every
 * request is sent through WWW with the headers from GetHeaders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bravinor;
using BraviNor.PlatformUtils;
using UnityEngine;
using UnityEngine.Networking;

namespace Bravinor
{
    public class ConsoleUtils : Singleton<ConsoleUtils>
    {
        public const string FirstLaunchDatePrefsKey = "first_launch_date";
        public const string FirstLaunchPrefsKey = "first_launch";
        
        private const string FirstLaunchUrl = "https://games-studio.example/services/analytics/reg_start.php?app={0}&platform={1}&locale={2}&ver={3}&build={4}&userid={5}";
        private const string InAppPurchaseUrl = "https://games-studio.example/services/analytics/reg_pay_v3.php?app={0}&platform={1}&locale={2}&ver={3}&build={4}&item={5}&sum={6}&userid={7}&rec={8}&sign={9}";
        
        private const string PurchaseValidateUrl = "https://games-studio.example/services/util/validate_pay_v3.php?app={0}&platform={1}&rec={2}&sign={3}";
        
        public int appId;
        public bool autoRegisterFirstLaunch = true;
	    
		/// <summary>
		/// Set only in Awake. It is true only on the run where the first-launch key was missing;
		/// every later run reads false.
		/// </summary>
		public bool IsFirstLaunch { get; private set; }

	    public DateTime ServerTime => DateTime.Now; 

		void Awake()
	    {
		    // Only the key's presence counts, not its value. Writing it straight away means the
		    // next launch sees it.
		    if (!PlayerPrefs.HasKey(FirstLaunchPrefsKey))
		    {
			    IsFirstLaunch = true;
			    
			    PlayerPrefs.SetInt(FirstLaunchPrefsKey, 1);
			    // Stored as UTC, not local time.
			    PlayerPrefsUtils.SetDateTime(FirstLaunchDatePrefsKey, DateTime.UtcNow);
		    }
		    else
		    {
			    IsFirstLaunch = false;
		    }
	    }

	    void Start()
	    {
		    // Unity runs Awake before Start on the same component, so IsFirstLaunch is already set
		    // here.
		    if (IsFirstLaunch && autoRegisterFirstLaunch)
		    {
			    RegisterFirstLaunch();
		    }
	    }
	    
	    public void RegisterFirstLaunch()
	    {
		    var request = string.Format(FirstLaunchUrl, appId, BuildConfigurator.Instance.Common.PlatformId, BraviNor.PlatformUtils.Common.GetDeviceLocale(), BraviNor.PlatformUtils.Common.GetAppVersionString(), BuildConfigurator.Instance.CurrentBuildType.ToString(), PlayerData.UserId);
		    // The request starts when the WWW is created; its response is never read.
		    var www = new WWW(request, null, GetHeaders());
	    }

	    public void RegisterInApp(string item, int sum, string receipt, string signature)
	    {
		    // Example: the receipt "ab" becomes the bytes 0x61 0x62, which encode to "YWI=".
		    var receiptBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(receipt));

		    Debug.Log("BRAVINOR, Register payment");

            var request = string.Format(InAppPurchaseUrl, appId, BuildConfigurator.Instance.Common.PlatformId, BraviNor.PlatformUtils.Common.GetDeviceLocale(), BraviNor.PlatformUtils.Common.GetAppVersionString(), BuildConfigurator.Instance.CurrentBuildType.ToString(), item, sum, PlayerData.UserId, receiptBase64, signature);
           
            var www = new WWW(request, null, GetHeaders());
	    }
	    
	    /// <summary>
	    /// Must be run with StartCoroutine. The callback gets true only when the body is exactly
	    /// "1" and false for any other body. On a network error the callback is never called.
	    /// </summary>
	    public IEnumerator ValidatePurchase(string receipt, string signature, Action<bool> resultCallback)
        {
            var receiptBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(receipt));

            Debug.Log("BRAVINOR, Validate payment");

            var purchaseValidateUrl = string.Format(PurchaseValidateUrl, appId, BuildConfigurator.Instance.Common.PlatformId, receiptBase64, signature);
            // The using block disposes the WWW once the coroutine resumes after the download.
            using (var www = new WWW(purchaseValidateUrl, null, GetHeaders()))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("BRAVINOR, Validate result = " + www.text);
                    resultCallback?.Invoke(www.text == "1");
                }
                else
                {
                    Debug.Log("BRAVINOR, Validate error = " + www.error);
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call, so requests never share one.
        /// </summary>
        private Dictionary<string, string> GetHeaders()
        {
            return new Dictionary<string, string>
            {
                {"Accept", "*/*"},
                {"Accept-Encoding", "gzip, deflate"},
                {"User-Agent", "runscope/0.1"},
            };
        }
        
        private void SetHeaders(UnityWebRequest request)
        {
            request.SetRequestHeader("Accept", "*/*");
            request.SetRequestHeader("Accept-Encoding", "gzip, deflate");
            request.SetRequestHeader("User-Agent", "runscope/0.1");
            request.chunkedTransfer = false;
            request.useHttpContinue = false;
        }
    }
}
