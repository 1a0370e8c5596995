/*
 * Rebuilds the rewarded-objectives list. AddObjectives2Show destroys old rows, sizes the content
 * for the actions RewardedActionsController wants shown, and adds one ObjectiveGUI per action with
 * its state, progress and localized description. Rows are linked for controller navigation in
 * creation order: each new row receives the previous one, the close button and the scrollbar.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ObjectiveContent : MonoBehaviour 
{
	public GameObject objectivePrefab;
	public Button closeButton;
	public Scrollbar scrollbar;

	private float firstpos = -50;
	private float swift = 100;
	private float width = 760;
	private List<GameObject> rows = new List<GameObject>();
	/// <summary>
	/// Last row added; Clear resets it so the next first row links up to the close button.
	/// </summary>
	private ObjectiveGUI prevObjectiveGUI;

	private void Start()
	{
		if (objectivePrefab == null)
		{
			Debug.Log("Objective prefab not set");
		}
	}

	public void AddObjectives2Show()
	{
		Clear();

		List<RewardedAction> actions = Singleton<RewardedActionsController>.Instance.GetActions2Show();

		// e.g. 4 actions give 100*5 = 500.
		base.gameObject.GetComponent<RectTransform>().SetSize(new Vector2(width, swift * (actions.Count + 1)));

		foreach (RewardedAction action in actions)
		{
			ActionState actionState = Singleton<RewardedActionsController>.Instance.GetActionState(action.code);

			string progress = Singleton<RewardedActionsController>.Instance.GetActionProgress(action.code);

			Debug.Log("Action " + I2.Loc.LocalizationManager.GetTermTranslation(action.loc) + " " + action.number);
			// The localized term is a format string whose {0} is filled with action.number.
			string description = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(action.loc), action.number);
			
			AddObjective(action.code, action.type, description, progress, action.coins, action.tickets, actionState);
		}

		scrollbar.value = 1;
	}

	private void Clear()
	{
		for (int i = 0 ; i < rows.Count() ; i++ )
		{
			Destroy(rows[i]);
		}
		rows.Clear();
		prevObjectiveGUI = null;
	}

	private void AddObjective(string code, ActionType type, string description, string progress, int coins, int tickets, ActionState _ActionState)
	{
		GameObject row = Instantiate(objectivePrefab);
		row.transform.SetParent(base.gameObject.transform, true);

		// Rows sit at x -76 and step down by 100 from -50: -50, -150, -250.
		row.GetComponent<RectTransform> ().SetPositionOfPivot (new Vector2 (-76f, -rows.Count () * swift + firstpos));
		row.GetComponent<RectTransform> ().SetDefaultScale (); // para que se ajuste el tamaño del objeto
		ObjectiveGUI objectiveGUI = row.GetComponent<ObjectiveGUI>();
		objectiveGUI.Init(code, type, description, progress, coins, tickets, _ActionState);
		objectiveGUI.SetPrevNavigationElements(prevObjectiveGUI, closeButton, scrollbar);

		rows.Add(row);
		prevObjectiveGUI = objectiveGUI;
	}

}
