/*
 * A settings screen that copies the volume and three option toggles from GameState into its
 * controls on enable, and writes them back and saves them in SaveSettings.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour {

	public Slider effectsVolume;
	public Text effectsValue;
	public Toggle confirmBuy;
	public Toggle confirmSell;
	public Toggle abilityCounters;
	public Text xdebug;

	private bool loading;

	private void OnEnable() {
		// Setting a slider value or toggle state raises its change event; while this flag is set,
		// SaveSettings returns early, so loading writes nothing back.
		loading = true;

		effectsVolume.value = GameState.effectsVolume;
		effectsValue.text = GameState.effectsVolume.ToString("0.00");
		confirmBuy.isOn = GameState.confirmBuy;
		confirmSell.isOn = GameState.confirmSell;
		abilityCounters.isOn = GameState.abilityCounters;
		if (GameState.xdebug.Length > 0)
			xdebug.text = GameState.xdebug.ToString();

		loading = false;
	}

	public void SaveSettings() {
		if (loading)
			return;

		GameState.effectsVolume = effectsVolume.value;
		effectsValue.text = GameState.effectsVolume.ToString("0.00");
		GameState.confirmBuy = confirmBuy.isOn;
		GameState.confirmSell = confirmSell.isOn;
		GameState.abilityCounters = abilityCounters.isOn;
		GameState.SaveOptions();

		// An active divine shield counter is refreshed at once, showing the charges, or 0 when
		// counters are off.
		if (GameState.abilDivineShield > 0) {
			var img = GameController.inst.ability.activeDivine;
			if (img != null)
				img.SetCounter(GameState.abilityCounters ? GameState.abilDivineShield : 0);
		}
	}
}
