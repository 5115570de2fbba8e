using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class AdvertController : MonoBehaviour
{
	public RectTransform panels;

	public string googleBannerForIOS;
	public string googleBannerForGoogle;
	public string googleBannerForAmazon;
	public string googleBannerForAltStore;
	public string googleIntersForIOS;
	public string googleIntersForGoogle;
	public string googleIntersForAmazon;
	public string googleIntersForAltStore;



	/// <summary>
	/// Seconds between banner load requests while ads are still allowed.
	/// </summary>
	private const float REQUEST_PERIOD = 45;

	private enum Provider { NONE, GOOGLE };
	private Provider activeBanner;

	private string googleBannerId;
	private string googleIntersId;

	private BannerView googleBanner;
	private InterstitialAd googleInters;
	private bool initCompleted;



	// Use this for initialization
	void Start()
	{
		//Determine Ad unit IDs based on platform
		switch(SocialAPI.provider)
		{
			case SocialAPI.Provider.IOS:
				googleBannerId = googleBannerForIOS;
				googleIntersId = googleIntersForIOS;
				break;
			case SocialAPI.Provider.GOOGLE:
				googleBannerId = googleBannerForGoogle;
				googleIntersId = googleIntersForGoogle;
				break;
			case SocialAPI.Provider.AMAZON:
				googleBannerId = googleBannerForAmazon;
				googleIntersId = googleIntersForAmazon;
				break;
			default:
				googleBannerId = googleBannerForAltStore;
				googleIntersId = googleIntersForAltStore;
				break;
		}

		googleBanner = new BannerView(googleBannerId, AdSize.Banner, AdPosition.Bottom);

		// Starts hidden; it is shown only once a load succeeds and ChangeActiveBanner switches to
		// it.
		googleBanner.Hide();
		googleBanner.OnAdLoaded += GoogleBannerLoaded;
		googleBanner.OnAdFailedToLoad += GoogleBannerFailed;
		googleBanner.OnAdOpening += GoogleBannerClicked;

		initCompleted = true;

		StartCoroutine(BannerLoadLoop());
	}

	// Clean up ads when ending game
	void OnDestroy()
	{
		googleBanner.Destroy();
	}

	//Remove warnings for bad coding
	private IEnumerator UnusedMethod()
	{
		yield return null;
	}

	//Repeatedly request banner ads (and show ones that are successful)
	private IEnumerator BannerLoadLoop()
	{
		// Checks purchases on every pass, so a purchase made while playing ends the loop within
		// one period and removes the banner.
		while(GameStatistics.purchaseCount <= 0 && !GameState.DEMO_MODE)
		{
			// Without consent the loop keeps waiting but sends no request, so later consent is
			// picked up.
			if(PrivacyController.allowAds)
				TryGoogleBanner();
			yield return new WaitForSeconds(REQUEST_PERIOD);
		}

		DisableBanners();
	}



	//Purchase removes ads banner: remove banners and readjust panel positions
	public void DisableBanners()
	{
		HideActiveBanner();
		// The panels are raised while a banner is in use; this returns them to the screen bottom.
		panels.offsetMin = Vector2.zero;        //From (0,90) when banner is used
	}

	//Try to preload an advert before actual trigger to improve performance
	public void EarlyPrepInters()
	{
		if(GameStatistics.purchaseCount > 0) return;
		PrepInters();
	}

	//After player death, pause, or results, try to request interstitial ad
	public void PrepInters()
	{
		if(GameStatistics.purchaseCount > 0) return;

		//Do not all more than one interstitial ad to be prepared
		if(googleInters != null) return;

		//Do not try until initialization has finished
		if(!initCompleted) return;

		TryGoogleInters();
	}

	//When interstitial ad is ready to display, show the ad
	public void ShowInters()
	{
		if(googleInters != null)
		{
			if(googleInters.IsLoaded())
			{
				googleInters.Show();
				// Each interstitial is shown at most once; clearing it lets PrepInters request a
				// new one.
				googleInters = null;
			}
			else
			{
				googleInters.Destroy();
				googleInters = null;
			}
		}
	}



	//Switch which banner is visible
	private void ShowActiveBanner()
	{
		switch(activeBanner)
		{
			case Provider.GOOGLE: googleBanner.Show(); break;
		}
	}

	//Deactivate active banner ad so another may be used
	private void HideActiveBanner()
	{
		switch(activeBanner)
		{
			case Provider.GOOGLE: googleBanner.Hide(); break;
		}
	}

	//Switch to new banner ad with specific service provider
	private void ChangeActiveBanner(Provider newBanner)
	{
		//New banner is already displaying
		if(newBanner == activeBanner) return;

		//Disable old banner
		HideActiveBanner();

		//Set and enable new banner
		activeBanner = newBanner;
		ShowActiveBanner();
	}

	//Opening an ad should simulate pausing the game
	private void PauseGame()
	{
		GameController.inst.pauseCover.SetActive(true);
	}



	//Call the Google Mobile Ad attempt process for banner video
	private void TryGoogleBanner()
	{
		AdRequest.Builder builder = new AdRequest.Builder();

		if(!PrivacyController.allowPersonalAds)
			builder.AddExtra("npa", "1");   // Non-personalized ads

		googleBanner.LoadAd(builder.Build());
	}

	//If an advert successfully loads then allow it to be displayed to player
	private void GoogleBannerLoaded(object sender, System.EventArgs args)
	{
		ChangeActiveBanner(Provider.GOOGLE);
	}

	//Advert failed to load, so do nothing
	private void GoogleBannerFailed(object sender, AdFailedToLoadEventArgs args)
	{
	}

	//If an advert is clicked by the player, pause game
	private void GoogleBannerClicked(object sender, System.EventArgs args)
	{
		PauseGame();
	}



	//Call the Google Mobile Ad attempt process for interstitial ads
	private void TryGoogleInters()
	{
		googleInters = new InterstitialAd(googleIntersId);

		googleInters.OnAdLoaded += GoogleIntersLoaded;
		googleInters.OnAdFailedToLoad += GoogleIntersFailed;
		googleInters.OnAdClosed += GoogleIntersClosed;

		AdRequest.Builder builder = new AdRequest.Builder();

		if(!PrivacyController.allowPersonalAds)
			builder.AddExtra("npa", "1");   // Non-personalized ads

		googleInters.LoadAd(builder.Build());
	}

	//Adverts should not be shown immediately and the timer updated separately
	private void GoogleIntersLoaded(object sender, System.EventArgs args)
	{}

	//A shown advert is released once the player closes it
	private void GoogleIntersClosed(object sender, System.EventArgs args)
	{
		((InterstitialAd)sender).Destroy();
	}

	//Advert failed to load, so do nothing
	private void GoogleIntersFailed(object sender, AdFailedToLoadEventArgs args)
	{
		try
		{
			// Cleanup is wrapped so a failing Destroy still lets the reference be cleared below.
			((InterstitialAd)sender).Destroy();
		}
		catch(System.Exception e)
		{
			Debug.Log("Google Interstitial cleanup failed: " + e);
		}
		// A newer request may have replaced the failed one since; that one is kept.
		if(googleInters == sender) googleInters = null;
	}
}
