/*
 * Sets the static ad consent flags by region. Regions not in the country list get both general and
 * personalised ads at once. For listed regions a stored consent value is read, and if it is
 * missing a popup is shown whose Accept button enables non-personalised ads only and saves that
 * choice with a timestamp. The same region test picks which policy text the privacy panel shows.
 */
using GameExtensions;
using UnityEngine;

public class PrivacyController : MonoBehaviour {
	[HideInInspector]
	public static PrivacyController inst;

	/// <summary>
	/// Compared by exact string match against PreciseLocale.GetRegion, so a region code in another
	/// case or format is treated as outside the list.
	/// </summary>
	static string[] eeaCountries = { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", 
		"DE", "GR", "HU", "IS", "IE", "IT", "LV", "LI", "LT", "LU", "MT", "NL", "NO", "PL", 
		"PT", "RO", "SK", "SI", "ES", "SE", "GB" };

	/// <summary>
	/// PlayerPrefs keys; renaming them would lose consent already stored on devices.
	/// </summary>
	static string consentAds = "concentAds";
	static string consentTime = "concentTime";

	static string requiredMsg = "To comply with EU regulations, no previously collected or historical data will be used to determine or influence the advert selection.\n\n" +
	"Any adverts shown will still use mobile identifiers, but only to combat fraud and abuse, for frequency capping, and for aggregated ad reporting.\n\n" +
	"View the <color=#6699FF>Privacy Policy</color> for more details.";

	static string policyEUMsg = "This game uses third-party software that may collect and use the following personal data.\n\n" +
	"<b>Non-Personalized Adverts</b>\n\n" +
	"For non-personalized adverts, mobile identifiers are only used to combat fraud and abuse, for frequency capping, and for aggregated ad reporting.\n\n" +
	"<b>Game Services</b>\n\n" +
	"If game services are enabled, then the character information will be recorded against the user to show in the leaderboards.\n\n" +
	"<b>In-App Purchases</b>\n\n" +
	"If purchases are made within the game, then information will be recorded by the in-app purchase provider for purposes of completing the purchase.\n\n" +
	"<b>Third Party APIs Used:</b>\n\n" +
	"• AdMob Advertising\n" +
	"• Google Play Services\n" +
	"• Apple Game Center\n" +
	"• Google In-App Purchases API\n" +
	"• Amazon In-App Purchases API\n" +
	"• Apple In-App Purchases API\n\n" +
	"<b>Further Information:</b>\n\n" +
	"<color=#6699FF>http://www.studio.example/policy/clicker-champions</color>\n";

	static string policyNonEUMsg = "This game uses third-party software that may collect and use the following personal data.\n\n" +
	"<b>Personalized Adverts</b>\n\n" +
	"For personalized adverts, mobile identifiers along with previously collected or historical data are used to determine or influence the advert selection.\n\n" +
	"<b>Game Services</b>\n\n" +
	"If game services are enabled, then the character information will be recorded against the user to show in the leaderboards.\n\n" +
	"<b>In-App Purchases</b>\n\n" +
	"If purchases are made within the game, then information will be recorded by the in-app purchase provider for purposes of completing the purchase.\n\n" +
	"<b>Third Party APIs Used:</b>\n\n" +
	"• AdMob Advertising\n" +
	"• Google Play Services\n" +
	"• Apple Game Center\n" +
	"• Google In-App Purchases API\n" +
	"• Amazon In-App Purchases API\n" +
	"• Apple In-App Purchases API\n\n" +
	"<b>Further Information:</b>\n\n" +
	"<color=#6699FF>http://www.studio.example/policy/clicker-champions</color>\n";

	static string policyWebLink = "http://www.studio.example/policy/clicker-champions";

	/// <summary>
	/// Public statics, so other code can read the consent state without a reference to this
	/// component. allowTime is in Unix milliseconds.
	/// </summary>
	public static bool allowAds = false;
	public static bool allowPersonalAds = false;
	public static long allowTime = 0;
	public GameObject privacyPanel;
	public UnityEngine.UI.Text privacyText;

	void Awake () {
		// CheckSettings reaches the popup through inst, so Awake must have run before it is
		// called.
		inst = this;
	}

	public static bool TreatAsEU () {
		string region = PreciseLocale.GetRegion ();
		for (int i = 0; i < eeaCountries.Length; i++) {
			if (region == eeaCountries[i]) {
				return true;
			}
		}
		return false;
	}

	public static void CheckSettings () {
		if (!TreatAsEU ()) {
			allowAds = true;
			allowPersonalAds = true;
		}else{
			// In this branch allowPersonalAds is not touched and keeps its prior value, which is
			// false at start.
			allowAds = PlayerPrefs.GetInt (consentAds, 0) == 1;
			if (!allowAds) {
				inst.ShowConsentRequired ();
			}
		}
	}

	public void ShowPolicy () {
		inst.ShowPolicyDetail ();
	}

	void ShowConsentRequired () {
		PopupDialog dialog = GameController.inst.OpenMainPopup ("Non-Personalized Adverts");
		dialog.CloseControl (false, 0);
		dialog.SetDescription (requiredMsg);
		dialog.SetButton (1, "Accept", gameObject, "AcceptRequired");
		// Tapping the dialog text opens the full policy panel.
		dialog.SetTextMethod (gameObject, "ShowPolicyDetail");
	}

	public void AcceptRequired () {
		allowAds = true;
		allowPersonalAds = false;
		SaveSettings ();
	}

	public void ShowPolicyDetail () {
		privacyPanel.SetActive (true);

		privacyText.text = TreatAsEU () ? policyEUMsg : policyNonEUMsg;
	}

	public void ShowWebPolicy () {
		Application.OpenURL (policyWebLink);
	}

	void SaveSettings () {
		// The timestamp is saved as a decimal string. PlayerPrefs.Save writes the values to disk
		// at once instead of waiting for the application to quit.
		allowTime = UnixTime.CurrentTimeMillis ();
		PlayerPrefs.SetInt (consentAds, allowAds ? 1 : 0);
		PlayerPrefs.SetString (consentTime, "" + allowTime);
		PlayerPrefs.Save ();
	}
}
