using UnityEngine;
using Billing;

/// <summary>
/// In-app purchases through the store. A bought or restored remove-ads product saves removeAds,
/// which MenuManager reads to skip banners and interstitials, and hides the banner.
/// </summary>
public class IAPManager : MonoBehaviour {

	public enum IAPType {
		REMOVE_ADS
	};

	public string removeAdsProductID = string.Empty;

	public void BuyIAP(IAPType type) {
		if (type == IAPType.REMOVE_ADS)
			Store.Purchase (removeAdsProductID, ProductPurchased);
	}

	public void RestoreIAP() {
		Store.Restore (ProductPurchased);
	}

	private void ProductPurchased(string productID) {
		if (productID == removeAdsProductID) {
			PlayerPrefs.SetInt (SharedData.removeAds, 1);
			GameObject.FindGameObjectWithTag ("AdsManager").GetComponent<AdsManager> ().HideAdmobBannaer ();
		}
	}
}
