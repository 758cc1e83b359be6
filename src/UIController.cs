/*
 * Sets and shows the HUD and menu texts and drives the health, water and stamina sliders. Health
 * changes go through the Slider, which clamps each value to its range. ReduceHealth reports when
 * health crosses a threshold back to the GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {

	public GameObject gameOverItems;

	public Text messageText;
	public Text helpText;
	public Text adText;
	public Text levelText;
	public Text currencyText;
	public Text menuCurrencyText;

	public Slider healthSlider;
	public Slider waterSlider;
	public Slider staminaSlider;

	void Start () {
		UpdateMenuUI ();
	}

	public void SetMessageText (string text) {
		messageText.text = text;
	}

	public void ShowMessageText () {
		messageText.gameObject.SetActive (true);
	}

	public void HideMessageText () {
		messageText.gameObject.SetActive (false);
	}

	public void SetHelpText (string text) {
		helpText.text = text;
	}

	public void ShowHelpText () {
		helpText.gameObject.SetActive (true);
	}

	public void HideHelpText () {
		helpText.gameObject.SetActive (false);
	}

	public void SetAdText (string text) {
		adText.text = text;
	}

	public void ShowAdText () {
		adText.gameObject.SetActive (true);
	}

	public void HideAdText () {
		adText.gameObject.SetActive (false);
	}

	public void UpdateGameplayLevel () {
		levelText.text = "Level " + Controller.GetLevel ();
	}

	public void UpdateGameplayCurrencyText (int value) {
		currencyText.text = value.ToString ();
	}

	public void UpdateMenuUI () {
		menuCurrencyText.text = Controller.GetCurrency ().ToString ();
	}

	public void ShowGameOverItems () {
		gameOverItems.SetActive (true);
	}

	public void ReduceHealth (int damage) {
		float before = healthSlider.value;
		// The slider clamps the result, so health stops at its minValue instead of going below it.
		healthSlider.value -= damage;

		// Only crossings count. From 25, damage of 10 leaves 15 and calls SliderLessThan20;
		// another 10 leaves 5 and calls nothing; a single hit from 25 straight to 0 calls only
		// SliderEmpty.
		if (healthSlider.value <= 0 && before > 0) {
			GameController.SharedController ().SliderEmpty ();
		} else if (healthSlider.value < 20 && before >= 20) {
			GameController.SharedController ().SliderLessThan20 ("Low Energy");
		}
	}

	public void HealPlayerHealth (float value) {
		healthSlider.value += value;
	}

	public void RefillHealth () {
		healthSlider.value = healthSlider.maxValue;
	}

	public void RefillWater () {
		waterSlider.value = waterSlider.maxValue;
	}

	public void RefillStamina () {
		staminaSlider.value = staminaSlider.maxValue;
	}
}
