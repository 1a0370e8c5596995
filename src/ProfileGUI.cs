/*
 * Drives the player profile panel. On wake it builds 33 avatar toggles in a horizontal scroll
 * strip, and OpenPanel fills the popup from the PlayerController and InfoController singletons
 * before moving UI focus into it. UI events for the name field, avatar toggles and birthday
 * dropdowns write changes back to PlayerController and refresh the shown pictures and texts. On TV
 * builds Update reads which object has focus and uses the left and right keys to step the avatar
 * or the birthday dropdowns, showing at most one highlight mark at a time. selectedAvatar is the
 * cursor shared by the popup fill, the key handler and the toggles.
 */
using I2.Loc;
using MyExtensions;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProfileGUI : MonoBehaviour
{
    #region public
    public GameObject panel;

    public Text dialogPlayerNamePlaceholder;
    public InputField dialogPlayerNameInputField;

    /// <summary>
    /// Indexed by avatar number. Awake replaces whatever the inspector held with the 33 toggles it
    /// creates, so each toggle's index is the avatar id stored on the player.
    /// </summary>
    public AvatarToggle[] avatars;
    public ToggleGroup _ToggleGroup;
    public GameObject avatarTogglePrefab;
    public GameObject avatarsContent;
    public Scrollbar avatarsScrollbar;
    public ScrollRect avatarsScrollrect;

    public Dropdown birthdayDay;
    public Dropdown birthdayMonth;

    public RawImage signRawImage;
    public Texture[] signs;

    public Button dialogSignupButton;

    public RawImage playerImage;
    public Text playerNameText;
    public Text playerLevelText;

    public Text dialogPlayerNameText;
    public RawImage dialogPlayerImage;
    public Text dialogPlayerLevelText;
    public Slider dialogPlayerXpSlider;
    public Text dialogPlayerXpText;
    public Text dialogTotalGamesText;
    public Text dialogBingosText;
    public Text dialogDoubleLinesText;
    public Text dialogLinesText;
    public Text dialogPeriodBingosText;
    public Text dialogPeriodDoubleLinesText;
    public Text dialogPeriodLinesText;
    public Text dialogPeriodCoinsText;
    public Text dialogPlayerIdText;
    public GameObject resetDialog;
    public GameObject resetDefaultSelected;

    public GameObject m_DefaultSelected;

    public Selectable m_Button;
    
    public RawImage selectableMark;
    public RawImage selectableMarkBirthadayDay;
    public RawImage selectableMarkBirthadayMonth;

    #endregion public

    #region private
    /// <summary>
    /// Avatar index the TV key handler moves from. It is resynced to the player's avatar when the
    /// popup is filled or a key changes it, and Update keeps it within 0..32.
    /// </summary>
    private int selectedAvatar;

    /// <summary>
    /// Object that had focus when OpenPanel ran, given focus again shortly after the panel closes.
    /// </summary>
    private GameObject m_SelectedOnClose;
    /// <summary>
    /// Avatar strip layout in pixels: the first toggle sits at x = 10, each next one 125 further
    /// on, and the row is 110 high.
    /// </summary>
    private float firstpos = 10;
    private float swift = 125;
    private float height = 110;
    private float scrollrectwith = 550;
    #endregion private

    #region  Init
    private void Awake()
    {
        // Builds toggles 0 to 32. The bound of 32 in Update and of 31 in CalcCenterAvatarScroll
        // assume this count of 33.
        avatars = new AvatarToggle[33];
        for(int i=0;i<33;i++)
            {
            AddAvatar(i);
        }
    }

    private void Update()
    {
        // Key navigation runs only on TV. Elsewhere the focused controls are left to the regular
        // UI input.
        if (UtilsBingo.IsTV())
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            // The branch is picked by the focused object's name, so renaming the Avatars,
            // BirthdayDay or BirthdayMonth objects in the scene silently turns this handling off.
            if (selected != null && selected.name.Equals("Avatars"))
            {
                if (!selectableMark.gameObject.activeInHierarchy)
                    selectableMark.gameObject.SetActive(true);

                // Stepping stops at the ends rather than wrapping: from 32 Right does nothing, and
                // from 0 Left does nothing.
                if (UtilsBingo.IsKeyDownRight() && selectedAvatar < 32)
                {
                    selectedAvatar++;
                    OnAvatarChangeByKeys(selectedAvatar);
                }
                if (UtilsBingo.IsKeyDownLeft() && selectedAvatar > 0)
                {
                    selectedAvatar--;
                    OnAvatarChangeByKeys(selectedAvatar);
                }

                if (selectableMarkBirthadayDay.gameObject.activeInHierarchy)
                    selectableMarkBirthadayDay.gameObject.SetActive(false);

                if (selectableMarkBirthadayMonth.gameObject.activeInHierarchy)
                    selectableMarkBirthadayMonth.gameObject.SetActive(false);
            }
            else if (selected != null && selected.name.Equals("BirthdayDay"))
            {
                if (!selectableMarkBirthadayDay.gameObject.activeInHierarchy)
                    selectableMarkBirthadayDay.gameObject.SetActive(true);

                if (UtilsBingo.IsKeyDownRight())
                {
                    Debug.Log("selectableMarkBirthadayDay Right");
                    // Each key press moves the dropdown by one entry through Dropdown.value, so
                    // the dropdown's change event fires as it does for a manual pick.
                    birthdayDay.value++;
                }
                if (UtilsBingo.IsKeyDownLeft())
                {
                    Debug.Log("selectableMarkBirthadayDay Left");
                    birthdayDay.value--;
                }

                if (selectableMark.gameObject.activeInHierarchy)
                    selectableMark.gameObject.SetActive(false);

                if (selectableMarkBirthadayMonth.gameObject.activeInHierarchy)
                    selectableMarkBirthadayMonth.gameObject.SetActive(false);
            }
            else if (selected != null && selected.name.Equals("BirthdayMonth"))
            {
                if (!selectableMarkBirthadayMonth.gameObject.activeInHierarchy)
                    selectableMarkBirthadayMonth.gameObject.SetActive(true);


                if (UtilsBingo.IsKeyDownRight())
                {
                    Debug.Log("selectableMarkBirthadayMonth Right");
                    birthdayMonth.value++;
                }
                if (UtilsBingo.IsKeyDownLeft())
                {
                    Debug.Log("selectableMarkBirthadayMonth Left");
                    birthdayMonth.value--;
                }

                if (selectableMark.gameObject.activeInHierarchy)
                    selectableMark.gameObject.SetActive(false);

                if (selectableMarkBirthadayDay.gameObject.activeInHierarchy)
                    selectableMarkBirthadayDay.gameObject.SetActive(false);
            }
            else
            {          
                // Focus is on none of the three controls, so every mark is hidden.
                if (selectableMark.gameObject.activeInHierarchy)        
                    selectableMark.gameObject.SetActive(false);

                if (selectableMarkBirthadayDay.gameObject.activeInHierarchy)
                    selectableMarkBirthadayDay.gameObject.SetActive(false);

                if (selectableMarkBirthadayMonth.gameObject.activeInHierarchy)             
                    selectableMarkBirthadayMonth.gameObject.SetActive(false);             
            }
        }
    }
    #endregion Init

    #region Controls
    /// <summary>
    /// Shows the panel and refills it from the current player data. The signup button is enabled
    /// only for a non-empty stored name, and focus moves to m_DefaultSelected.
    /// </summary>
    public void OpenPanel()
    {

        Debug.Log("OpenPanelProfile");

        panel.SetActive(true);
        SetPopupProfileInfo();

        if (dialogSignupButton)
        {
            dialogSignupButton.interactable = (Singleton<PlayerController>.Instance.GetPlayerName().Length > 0);

        }

        // Captured before the next line changes the selection. Swapping the two lines would make
        // closing return focus to m_DefaultSelected.
        m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;

        EventSystem.current.SetSelectedGameObject(m_DefaultSelected);

    }

    public void OnCloseProfileButtonWithAnim()
    {
        ClosePanelProfile();
    }

    public void ClosePanelProfile()
    {
        Debug.Log("ClosePanelProfile");
        panel.SetActive(false);
        // Invoke looks the method up by its name string, so renaming ClosePanelProfileSetSelected
        // breaks focus restore without a compile error. The restore happens 0.1 s after the panel
        // is hidden.
        Invoke("ClosePanelProfileSetSelected", 0.1f);
    }

    private void ClosePanelProfileSetSelected()
    {
        EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);
    }

    /// <summary>
    /// Refreshes the header widgets and the popup's name fields from PlayerController. Each widget
    /// is optional and is skipped when not assigned, using Unity's object truthiness.
    /// </summary>
    public void SetProfileInfo()
    {
        if (playerImage)
        {
            playerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }

        if (dialogPlayerImage)
        {
            dialogPlayerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }

        if (playerNameText)
        {
            playerNameText.text = Singleton<PlayerController>.Instance.GetPlayerName();
        }

        if (playerLevelText)
        {
            playerLevelText.text = Singleton<PlayerController>.Instance.GetLevel().ToString();
        }

        if (dialogPlayerNamePlaceholder)
        {
            dialogPlayerNamePlaceholder.text = Singleton<PlayerController>.Instance.GetPlayerName();
        }

        if (dialogPlayerNameText)
        {
            dialogPlayerNameText.text = Singleton<PlayerController>.Instance.GetPlayerName();
        }
    }


    /// <summary>
    /// Loads every popup control from the player record. Unlike the stats texts, the name input
    /// field, avatar toggles, dropdowns and sign image are used without checks and must be
    /// assigned.
    /// </summary>
    private void SetPopupProfileInfo()
    {
        dialogPlayerNameInputField.text = Singleton<PlayerController>.Instance.Player.playerName;

        //Avatars
        for (int i = 0; i < avatars.Length; i++)
        {
            // Only the toggle matching the stored avatar is switched on. If the stored index is
            // outside 0..32, no toggle is set and selectedAvatar keeps its old value.
            if (Singleton<PlayerController>.Instance.Player.avatar == i)
            {
                avatars[i].SetIsOn(true);
                selectedAvatar = i;
            }
        }
        //Center scroll
        CenterAvatarScroll(false);

        // Dropdown indices are the stored day and month. Index 0 means not set, which
        // SetZodiacSign turns into a hidden sign.
        birthdayDay.value = Singleton<PlayerController>.Instance.Player.birthDay;
        birthdayMonth.value = Singleton<PlayerController>.Instance.Player.birthMonth;

        SetZodiacSign(Singleton<PlayerController>.Instance.Player.birthDay, Singleton<PlayerController>.Instance.Player.birthMonth);

        //Profile Data
        if (dialogPlayerNameText)
        {
            dialogPlayerNameText.text = Singleton<PlayerController>.Instance.GetPlayerName();
        }

        if (dialogPlayerImage)
        {
            dialogPlayerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }

        if (dialogPlayerLevelText)
        {
            dialogPlayerLevelText.text = Singleton<PlayerController>.Instance.GetLevel().ToString();
        }

        if (dialogPlayerXpSlider)
        {
            // Float division gives the fraction of the level done: 50 XP of 200 puts the slider at
            // 0.25. A level XP of 0 gives Infinity or NaN rather than an exception.
            dialogPlayerXpSlider.value = (float)Singleton<PlayerController>.Instance.GetXP() / (float)Singleton<PlayerController>.Instance.GetLevelXP();
        }

        if (dialogPlayerXpText)
        {
            dialogPlayerXpText.text = Singleton<PlayerController>.Instance.GetXP() + "/" + Singleton<PlayerController>.Instance.GetLevelXP();
        }

        if (dialogPlayerNamePlaceholder)
        {
            dialogPlayerNamePlaceholder.text = Singleton<PlayerController>.Instance.GetPlayerName();
        }

        if (dialogTotalGamesText)
        {
            dialogTotalGamesText.text = Singleton<PlayerController>.Instance.GetTotalGames();
        }

        if (dialogBingosText)
        {
            dialogBingosText.text = Singleton<PlayerController>.Instance.GetTotalBingos();
        }

        if (dialogDoubleLinesText)
        {
            dialogDoubleLinesText.text = Singleton<PlayerController>.Instance.GetTotalDoubleLines();
        }

        if (dialogLinesText)
        {
            dialogLinesText.text = Singleton<PlayerController>.Instance.GetTotalLines();
        }

        if (dialogPeriodBingosText)
        {
            dialogPeriodBingosText.text = Singleton<PlayerController>.Instance.GetPeriodBingos().ToString();
        }

        if (dialogPeriodDoubleLinesText)
        {
            dialogPeriodDoubleLinesText.text = Singleton<PlayerController>.Instance.GetPeriodDoubleLines().ToString();
        }

        if (dialogPeriodLinesText)
        {
            dialogPeriodLinesText.text = Singleton<PlayerController>.Instance.GetPeriodLines().ToString();
        }

        if (dialogPeriodCoinsText)
        {
            dialogPeriodCoinsText.text = Singleton<PlayerController>.Instance.GetPeriodCoins().ToString();
        }

        if (dialogPlayerIdText)
        {
            dialogPlayerIdText.text = Singleton<PlayerController>.Instance.GetPlayerId();
        }
    }


    #endregion Controls

    #region Avatars
    private void AddAvatar(int navatar)
    {
        // Called once per avatar, setting the same content size each time: 33 × 125 = 4125 wide by
        // 110 high, so the scroll range covers every toggle.
        avatarsContent.GetComponent<RectTransform>().SetSize(new Vector2(swift * 33, height));

        GameObject avatarToggle = Instantiate(avatarTogglePrefab);
        avatarToggle.transform.SetParent(avatarsContent.transform, true);
        // Pivot x = index × 125 + 10, so avatar 5 sits at 635.
        avatarToggle.GetComponent<RectTransform>().SetPositionOfPivot(new Vector2(navatar * swift+ firstpos, 0));
        avatarToggle.GetComponent<RectTransform>().SetDefaultScale();

        AvatarToggle avatar = avatarToggle.GetComponent<AvatarToggle>();
        // Each toggle joins the shared ToggleGroup and gets a back reference to this panel,
        // through which it reports changes.
        avatar.Init(navatar, _ToggleGroup, this);

        avatars[navatar] = avatar;
    }
    #endregion Avatars

    #region Events
    /// <summary>
    /// The moderated text is saved only when something remains after trimming, though the saved
    /// value itself is not trimmed. A blank or all-space entry leaves the old name and disables
    /// signup. A new name goes to PlayerController, to InfoController under the player id and to
    /// the backend display name.
    /// </summary>
    public void OnPlayerNameChange()
    {

        string name = UtilsBingo.ModerateString(dialogPlayerNameInputField.text);
        if (name.Trim().Length > 0)
        {
           Singleton<PlayerController>.Instance.SetNewPlayerName(name);
           Singleton<InfoController>.Instance.ChangePlayerName(Singleton<PlayerController>.Instance.GetPlayerId(), name);
           BackendController.UpdateUserDisplayName(null);
           SetProfileInfo();
            if (dialogSignupButton)
                {
                    dialogSignupButton.interactable = true;
                }
        }
        else
        {
            if (dialogSignupButton)
                {
                    dialogSignupButton.interactable = false;
                }
        }
    }

    /// <summary>
    /// The value argument is only logged. The stored avatar is the index of the toggle that is on;
    /// if several were on, the highest index wins because each match overwrites the last. Both
    /// profile pictures are then reloaded, since they are looked up by player id.
    /// </summary>
    public void OnAvatarChange(int value)
    {
        Debug.Log("OnAvatarChange " + value);
        for (int i = 0; i < avatars.Length; i++)
        {
            if (avatars[i].IsOn())
            {
                Singleton<PlayerController>.Instance.SetAvatar(i);
            }
        }

        if (playerImage)
        {
            playerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }

        if (dialogPlayerImage)
        {
            dialogPlayerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }
    }

    /// <summary>
    /// Works the other way round from OnAvatarChange. The player record is written first and the
    /// toggles then follow it, after which the strip scrolls with animation to the new avatar.
    /// </summary>
    private void OnAvatarChangeByKeys(int value)
    {
        Debug.Log("OnAvatarChange " + value);

        Singleton<PlayerController>.Instance.SetAvatar(value);

        for (int i = 0; i < avatars.Length; i++)
        {
            if (Singleton<PlayerController>.Instance.Player.avatar == i)
            {
                avatars[i].SetIsOn(true);
                selectedAvatar = i;
            }
        }

        if (playerImage)
        {
            playerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }

        if (dialogPlayerImage)
        {
            dialogPlayerImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(Singleton<PlayerController>.Instance.GetPlayerId());
        }

        CenterAvatarScroll(true);
    }

    public void OnBirthdayChange()
    {
        Debug.Log("OnBirthdayChange " + birthdayDay.value + "/" + birthdayMonth.value);
        SetZodiacSign(birthdayDay.value, birthdayMonth.value);
        // The sign is updated on every change, but the birthday is stored only once both dropdowns
        // are past index 0. For example, day 15 with month 0 hides the sign and saves nothing.
        if (birthdayDay.value != 0 && birthdayMonth.value != 0)
        {
            Singleton<PlayerController>.Instance.SetBirthday(birthdayDay.value, birthdayMonth.value);
        }
    }
    #endregion Events



    private void SetZodiacSign(int day, int month)
    {
        if (day == 0 || month == 0)
        {
            signRawImage.gameObject.SetActive(false);
            return;
        }

        // The returned index selects from signs, so that array needs an entry for every value
        // GetSignByDate can return.
        int sign = UtilsBingo.GetSignByDate(day, month);

        signRawImage.texture = signs[sign];
        signRawImage.gameObject.SetActive(true);
    }

    private void CenterAvatarScroll(bool withAnim)
    {
        if (withAnim)
            StartCoroutine(AnimeElementAvatarScroll(CalcCenterAvatarScroll()));
        else
            avatarsScrollbar.value = CalcCenterAvatarScroll();

    }

    /// <summary>
    /// Maps the player's avatar to a scrollbar position. Avatars 0 and 1 pin to the start and 31
    /// and 32 to the end. Others give (avatar - 2) / 28 + 0.006, since swift cancels out; avatar 16
    /// gives 14/28 + 0.006 = 0.506.
    /// </summary>
    private float CalcCenterAvatarScroll()
    {
        float value = 0;
        if (Singleton<PlayerController>.Instance.Player.avatar <= 1)
        {
            value = 0f;
        }
        else if (Singleton<PlayerController>.Instance.Player.avatar >= 31)
        {
            value = 1f;
        }
        else
        {
            value = (Singleton<PlayerController>.Instance.Player.avatar - 2) * swift / (28f * swift)+0.006f;
        }
        return value;
    }

    IEnumerator AnimeElementAvatarScroll(float newPosition)
    {
        float aTime = 0.2f;
        float startValue = avatarsScrollbar.value;
        // t rises by the frame time divided by 0.2 s, so the lerp runs for about 0.2 s. The
        // assignment after the loop lands exactly on the target, because the last frame inside the
        // loop stops short of t = 1.
        for (float t = 0.0f; t < 1.0; t += Time.deltaTime / aTime)
        {
            avatarsScrollbar.value = Mathf.Lerp(startValue, newPosition, t);

            yield return null;
        }
        avatarsScrollbar.value = newPosition;
    }
}
