using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each daub fills one of the room's booster steps; when they are full the player draws a booster
/// and applies it to the cards in play, paying one energy a card.
/// </summary>
public class BoostersGUI : MonoBehaviour
{
	public Slider stepsSlider;
	public Text stepsText;
	public Button newBoosterButton;

	public GameObject boosterPopup;
	public Text boosterDescriptionText;
	public Text energyCostText;
	public Text energyText;

	private int steps;
	private int numCards;
	private Booster booster;

	public void Init(int _numCards)
	{
		numCards = _numCards;
		steps = 0;
		booster = null;
		boosterPopup.SetActive (false);
		gameObject.SetActive (true);
		UpdateSteps ();
	}

	public void OnDaub()
	{
		int boosterSteps = Singleton<RoomController>.Instance.GetRoomProperties ().boosterSteps;
		if (steps < boosterSteps) {
			steps++;
			if (steps == boosterSteps) {
				SoundController.Instance.Play_BoosterFull ();
			}
		}
		UpdateSteps ();
	}

	/// <summary>
	/// Draws a booster once the steps are full and a card still has a free cell; a drawn booster waits to be paid.
	/// </summary>
	public void OnNewBooster()
	{
		if (booster != null || steps < Singleton<RoomController>.Instance.GetRoomProperties ().boosterSteps || !Singleton<RoomController>.Instance.HasSpaceInCards ()) {
			return;
		}

		booster = Singleton<RoomController>.Instance.NewBooster ();

		boosterDescriptionText.text = booster.description;
		energyCostText.text = numCards.ToString ();
		energyText.text = Singleton<PlayerController>.Instance.GetEnergy ().ToString ();
		boosterPopup.SetActive (true);
		UpdateSteps ();

		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// Without energy nothing is boosted and the energy shop opens; the drawn booster waits.
	/// </summary>
	public void OnBoostCards()
	{
		if (booster == null) {
			return;
		}

		if (!Singleton<PlayerController>.Instance.HasEnergy ()) {
			FindObjectOfType<EconomicGUI> ().OpenPanelEnergy ();
			return;
		}

		Singleton<RoomController>.Instance.BoostCards ();

		booster = null;
		steps = 0;
		boosterPopup.SetActive (false);
		UpdateSteps ();

		SoundController.Instance.Play_SoundClick ();
	}

	void UpdateSteps()
	{
		int boosterSteps = Singleton<RoomController>.Instance.GetRoomProperties ().boosterSteps;
		stepsSlider.value = (float)steps / (float)boosterSteps;
		stepsText.text = steps + "/" + boosterSteps;
		newBoosterButton.interactable = steps >= boosterSteps && booster == null;
	}
}
