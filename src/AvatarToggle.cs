/*
 * Shows one avatar choice in a toggle group. Init stores its index, group, background sprite and
 * owning ProfileGUI. Index 0 also loads the player's Facebook picture when one is set. Each toggle
 * change reports the index back to ProfileGUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarToggle : MonoBehaviour {
	public Image background;
	public RawImage fbImage;
	public Toggle toggle;
	public int numavatar;
	public ProfileGUI profileGUI;

	public void Init(int _numavatar,ToggleGroup _ToggleGroup,ProfileGUI _ProfileGUI)
	{
		numavatar = _numavatar;
		toggle.group = _ToggleGroup;
		background.sprite = InfoController.Instance.getAvatarSprite(numavatar);
        //not initialize facebook image for non local players
        if (_numavatar == 0 && !string.IsNullOrEmpty(PlayerController.Instance.Player.fbPicture))
        {
            fbImage.gameObject.SetActive(true);
            InfoController.Instance.SetPlayerTextureByURL(PlayerController.Instance.Player.fbPicture, fbImage);
        }
		profileGUI = _ProfileGUI;
	}
	
	public void SetIsOn(bool _isOn)
	{
		toggle.isOn = _isOn;
	}

	public bool IsOn()
	{
		return toggle.isOn;
	}

	public void OnValueChange()
	{
		// profileGUI is set only by Init, so Init must run before the toggle fires.
		profileGUI.OnAvatarChange(numavatar);
	}
}
