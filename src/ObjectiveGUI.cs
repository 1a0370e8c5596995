/*
 * Drives one objective row through three visual states: a do-it or disabled collect button while
 * to-do, an enabled collect button when done, and a done image once collected. Facebook actions
 * start from OnDoIt and return through the two callbacks, which move the row to its collectable
 * state; OnCollect then claims the reward. Each row also keeps explicit up, down and left
 * navigation to its neighbours and must relink whenever its visible selectable changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveGUI : MonoBehaviour
{
	private string code;
	private ActionType actionType;
	private int coins;
	private int tickets;

	public Text descriptionText;
	public GameObject coinsGameObject;
    public Text coinsText;
	public GameObject ticketGameObject;
    public Text ticketsText;
    public Text progressText;
	public Button collectButton;
	public GameObject doneImage;
	public Button doitButton;

	//Interfaz navegacion 
	private ObjectiveGUI prev;
	private ObjectiveGUI next;
	private Selectable closeButton;
	private Selectable left;

	public void Init(string _code, ActionType _actionType, string _description, string _progress, int _coins, int _tickets, ActionState _ActionState)
	{
		code = _code;
		actionType = _actionType;
		descriptionText.text = _description;
		progressText.text = _progress;
		coinsText.text = _coins.ToString();
		coins = _coins;
		ticketsText.text = _tickets.ToString();
		tickets = _tickets;

		// Only one reward badge shows: tickets when above zero, coins otherwise.
		coinsGameObject.SetActive (tickets <= 0);
		ticketGameObject.SetActive (tickets > 0);

		switch (_ActionState) 
		{
			case ActionState.Todo:
			{
				doneImage.SetActive(false);
				collectButton.gameObject.SetActive(true);
				// The four Facebook actions show the do-it button instead of collect; sharing and
				// inviting stay disabled while Facebook is not logged in.
				if (actionType == ActionType.LoginFacebook || actionType == ActionType.ShareGameFacebook || actionType == ActionType.InviteFacebookFriends || actionType == ActionType.LikeFacebookPage)
				{
					doitButton.gameObject.SetActive(true);
					collectButton.gameObject.SetActive(false);

					Debug.Log("ActionState IsLoggedIn: "+FacebookController.IsLoggedIn () + " actionType:"+actionType);
					if (!FacebookController.IsLoggedIn () && (actionType == ActionType.ShareGameFacebook || actionType == ActionType.InviteFacebookFriends ))
					{
						doitButton.interactable = false;
					}
				}
				else
				{
					doitButton.gameObject.SetActive(false);
					collectButton.gameObject.SetActive(true);
					
					// Other to-do actions show a collect button that cannot be pressed yet.
					collectButton.interactable = false;
				}
			}
			break;
			case ActionState.Done:
			{
				doitButton.gameObject.SetActive(false);
				doneImage.SetActive(false);
				collectButton.gameObject.SetActive(true);

				collectButton.interactable = true;
			}
			break;
			case ActionState.Collected:
			{
				doitButton.gameObject.SetActive(false);
				doneImage.SetActive(true);
				collectButton.gameObject.SetActive(false);
			}
			break;
		}
	}

	public void OnDoIt()
	{
		switch (actionType)
		{
		case ActionType.LoginFacebook:
			// Facebook login is started by loading the Loading scene.
			Application.LoadLevel ("Loading");
			break;
		case ActionType.ShareGameFacebook:
			FacebookController.FeedShareGame(FeedShareGameCallback);
			break;
		case ActionType.InviteFacebookFriends:
			FacebookController.FriendsAppRequest(FriendsAppRequestCallback);
			break;
		case ActionType.LikeFacebookPage:
			// Liking is marked done at once; FeedShareGameCallback is invoked by name after 5
			// seconds, so renaming that method breaks this path.
			Singleton<RewardedActionsController>.Instance.SetActionDone(code);
			Invoke ("FeedShareGameCallback",5f);
			UtilsBingo.OpenURL("https://www.facebook.com/examplegamepage/");
			break;
		}
	}

	/// <summary>
	/// Switches the row to an enabled, selected collect button; relinking is needed because
	/// neighbours still point at the hidden do-it button.
	/// </summary>
	public void FeedShareGameCallback()
	{
		doitButton.gameObject.SetActive(false);
		doneImage.SetActive(false);
		collectButton.gameObject.SetActive(true);
		
		collectButton.interactable = true;
		collectButton.Select();

		RelinkNavigationElements();
	}

	public void FriendsAppRequestCallback()
	{
		// Rechecks actions and refreshes progress; the row only becomes collectable once the
		// action reports Done.
		Singleton<RewardedActionsController>.Instance.CheckRewardedActions();

		progressText.text = Singleton<RewardedActionsController>.Instance.GetActionProgress(code);

		if (Singleton<RewardedActionsController>.Instance.GetActionState(code) == ActionState.Done)
		{
			doitButton.gameObject.SetActive(false);
			doneImage.SetActive(false);
			collectButton.gameObject.SetActive(true);
			
			collectButton.interactable = true;
			collectButton.Select();

			RelinkNavigationElements();
		}
	}

	public void OnCollect()
	{
		// The UI moves to the done image, whose Selectable takes focus, before the reward is
		// claimed.
		collectButton.gameObject.SetActive(false);
		doneImage.SetActive(true);
		doneImage.GetComponent<Selectable>().Select();
		RelinkNavigationElements();
		Singleton<RewardedActionsController>.Instance.CollectActionReward(code, coins, tickets);
	}

	/// <summary>
	/// Called in row order: this row links up to prev, or to the close button when first, then
	/// tells prev about itself so prev's down link points here.
	/// </summary>
	public void SetPrevNavigationElements(ObjectiveGUI _prev, Selectable _closeButton, Selectable _left)
	{
		prev = _prev;
		closeButton = _closeButton;
		left = _left;

		LinkNavigationElements();

		if (prev != null)
		{
			prev.SetNextNavigationElement(this);
		}
	}

	protected void SetNextNavigationElement(ObjectiveGUI _next)
	{
		next = _next;

		LinkNavigationElements();
	}

	protected void LinkNavigationElements()
	{
		Selectable activeSelectable = GetActiveSelectable();

		// Navigation is a struct, so a copy is edited and assigned back at the end; the close
		// button's navigation is written back the same way.
		Navigation navigation = activeSelectable.navigation;

		// The first row points up to the close button and sets the close button's down link to
		// itself, so closeButton must be non-null here.
		if (prev == null)
		{
			navigation.selectOnUp = closeButton;
			
			Navigation prevSelectableNavigation = closeButton.navigation;
			prevSelectableNavigation.selectOnDown = activeSelectable;
			closeButton.navigation = prevSelectableNavigation;
		}
		else
		{
			navigation.selectOnUp = prev.GetActiveSelectable();
		}
		
		if (next == null)
		{
			// The last row's down link stays on itself.
			navigation.selectOnDown = activeSelectable;
		}
		else
		{
			navigation.selectOnDown = next.GetActiveSelectable();
		}

		// Left always goes to the scrollbar passed in.
		navigation.selectOnLeft = left;

		activeSelectable.navigation = navigation;

	}

	/// <summary>
	/// Neighbours are relinked too, since their up and down links still hold this row's previous
	/// selectable.
	/// </summary>
	protected void RelinkNavigationElements()
	{
		LinkNavigationElements();

		if (prev != null)
		{
			prev.LinkNavigationElements();
		}

		if (next != null)
		{
			next.LinkNavigationElements();
		}
	}

	/// <summary>
	/// Priority is do-it, then collect, then the done image, which must carry a Selectable for
	/// linking to work.
	/// </summary>
	private Selectable GetActiveSelectable()
	{
		if (doitButton.gameObject.activeSelf)
		{
			return doitButton;
		}

		if (collectButton.gameObject.activeSelf)
		{
			return collectButton;
		}


		return doneImage.GetComponent<Selectable>();
	}
}
