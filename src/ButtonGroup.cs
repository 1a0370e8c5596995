/*
 * Makes every button interactable except the one at the given index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGroup : MonoBehaviour {
	public Button[] Buttons;

    public void SelectButton(int button)
    {
        for (int i = 0; i < Buttons.Length; ++i)
        {
            Buttons[i].interactable = (i != button);
        }
    }
}
