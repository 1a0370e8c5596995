using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chest of the open-chests popup. Opening it spends a key; without keys the keys shop opens
/// and the chest stays closed.
/// </summary>
public class ChestButtonGUI : MonoBehaviour
{
	public GameObject closedChest;
	public GameObject openChest;
	public RawImage itemRawImage;
	public GameObject coinsResult;
	public Text coinsText;
	public Text ticketsText;

	public float spacing = 150f;

	private EconomicGUI m_EconomicGUI;
	private bool isOpen;

	/// <summary>
	/// The chests are spread in a row centred on the popup, e.g. 3 chests at -150, 0 and 150.
	/// </summary>
	public void Init(EconomicGUI _EconomicGUI, int index, int count)
	{
		m_EconomicGUI = _EconomicGUI;
		isOpen = false;
		gameObject.name = "Chest" + index;

		transform.localPosition += new Vector3 ((index - (count - 1) / 2f) * spacing, 0, 0);

		closedChest.SetActive (true);
		openChest.SetActive (false);
	}

	public bool IsOpen()
	{
		return isOpen;
	}

	/// <summary>
	/// Returns null when the chest is not opened. The spent key is counted in the reward's keys, so
	/// the caller's backend update takes it off.
	/// </summary>
	public ChestReward OpenChest()
	{
		if (isOpen) {
			return null;
		}

		if (!Singleton<PlayerController>.Instance.SpendKey ()) {
			m_EconomicGUI.OpenPanelKeys ();
			return null;
		}

		ChestReward chestReward = Singleton<PlayerController>.Instance.OpenChest ();
		chestReward.keys -= 1;
		isOpen = true;

		closedChest.SetActive (false);
		openChest.SetActive (true);

		int room = Singleton<PlayerController>.Instance.GetSelectedRoom ();
		if (chestReward.item >= 0) {
			itemRawImage.texture = Singleton<InfoController>.Instance.getColletionableTexture (room, chestReward.item);
			itemRawImage.gameObject.SetActive (true);
			coinsResult.SetActive (false);
			Singleton<NotificationsController>.Instance.NotifiqueChestRewardItem (room, chestReward.item);
		} else {
			coinsText.text = chestReward.coins.ToString ();
			ticketsText.text = chestReward.tickets.ToString ();
			itemRawImage.gameObject.SetActive (false);
			coinsResult.SetActive (true);
			Singleton<NotificationsController>.Instance.NotifiqueChestRewardCoins (chestReward.coins, chestReward.tickets);
		}

		SoundController.Instance.Play_Coins ();

		return chestReward;
	}

	public void Delete()
	{
		Destroy (gameObject);
	}
}
