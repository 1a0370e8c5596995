using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before a friend is removed; the dialog is this component's own GameObject.
/// </summary>
public class FriendDeleteDialogGUI : MonoBehaviour
{
	public Text playerNameText;
	public RawImage playerRawImage;

	private string m_PlayerId;

	public void Show(string playerId, string playerName, Texture texture)
	{
		m_PlayerId = playerId;
		playerNameText.text = playerName;
		playerRawImage.texture = texture;
		gameObject.SetActive (true);
	}

	public void OnDeleteConfirm()
	{
		BackendController.RemoveFriend (m_PlayerId);
		gameObject.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnDeleteCancel()
	{
		gameObject.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
	}
}
