/*
 * Evaluates the rewarded actions defined in the game data against the player's counters and
 * decides which of them to show. CheckRewardedActions walks every action unlocked at the player's
 * level that is still NotDone, records a progress string such as "7/10" in progressDictionary, and
 * marks the action done in PlayerController once its target is reached. GetActions2Show runs that
 * check first, so the list it returns reflects the latest counters. Action state is read and
 * written through PlayerController; this class keeps only the progress text.
 */
using System.Collections.Generic;

public class RewardedActionsController : Singleton<RewardedActionsController>
{
    /// <summary>
    /// Maps an action code to the progress text shown for it. Only CheckAction fills it, so actions
    /// that were already done or were locked by level when checked have no entry.
    /// </summary>
    public Dictionary<string, string> progressDictionary = new Dictionary<string, string>();

    protected RewardedActionsController()
    {

    }

    /// <summary>
    /// Done actions are always listed, while NotDone actions are limited to one per ActionType, the
    /// first in GameInfo order; actions in any other state or above the player's level are left
    /// out. For example, with two unlocked NotDone CallLines actions for 10 and 50 lines, only the
    /// one listed first is returned.
    /// </summary>
    public List<RewardedAction> GetActions2Show()
    {
        // Runs first so that actions whose targets were met since the last call are already Done
        // and are listed as such.
        CheckRewardedActions();

        List<RewardedAction> ret = new List<RewardedAction>();
        // Holds the types that already have a pending NotDone action in the result; a Done action
        // does not add its type here.
        List<ActionType> typesToShow = new List<ActionType>();
        for (int i = 0; i < Singleton<InfoController>.Instance.GameInfo.RewardedActions.Length; i++)
        {
            RewardedAction a = Singleton<InfoController>.Instance.GameInfo.RewardedActions[i];
            if (a.level <= Singleton<PlayerController>.Instance.GetLevel())
            {
                if (Singleton<PlayerController>.Instance.GetRewardedAction(a.code) == ActionState.Done)
                {
                    ret.Add(a);
                }
                else if (Singleton<PlayerController>.Instance.GetRewardedAction(a.code) == ActionState.NotDone &&
                         !typesToShow.Contains(a.type))
                {
                    ret.Add(a);
                    typesToShow.Add(a.type);
                }
            }
        }

        return ret;
    }

    public ActionState GetActionState(string code)
    {
        return Singleton<PlayerController>.Instance.GetRewardedAction(code);
    }

    public void SetActionDone(string code)
    {
        Singleton<PlayerController>.Instance.SetActionDone(code);
    }

    public void CollectActionReward(string code, int coins, int tickets)
    {
        Singleton<PlayerController>.Instance.CollectActionReward(code, coins, tickets);
    }

    public bool AnyActionDone()
    {
        return Singleton<PlayerController>.Instance.AnyActionDone();
    }

    /// <summary>
    /// Only unlocked NotDone actions are evaluated, and CheckAction only ever sets actions done, so
    /// this check never moves an action back from Done.
    /// </summary>
    public void CheckRewardedActions()
    {
        for (int i = 0; i < Singleton<InfoController>.Instance.GameInfo.RewardedActions.Length; i++)
        {
            RewardedAction a = Singleton<InfoController>.Instance.GameInfo.RewardedActions[i];
            if (a.level <= Singleton<PlayerController>.Instance.GetLevel())
            {
                if (Singleton<PlayerController>.Instance.GetRewardedAction(a.code) == ActionState.NotDone)
                {
                    CheckAction(a);
                }
            }
        }
    }

    /// <summary>
    /// Each case writes the current progress before comparing, so the stored text reflects this
    /// check even when the goal is not met; once the counter reaches the target (&gt;=), the action
    /// is marked done. A type without a case gets no progress entry and is never completed here.
    /// </summary>
    private void CheckAction(RewardedAction _Action)
    {
        switch (_Action.type)
        {
            case ActionType.LoginFacebook:
                // Facebook login has no count to show, so its progress is an empty string and
                // completion depends only on the current login state.
                progressDictionary[_Action.code] = string.Empty;
                if (FacebookController.IsLoggedIn())
                {
                    SetActionDone(_Action.code);
                }
                break;

            case ActionType.CallLines:
                // Progress is written as "current/target"; for example, 7 lines against a target
                // of 10 gives "7/10", and at 10 or more lines the action becomes Done.
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.totalLines.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.totalLines >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;

            case ActionType.CallDoubleLines:
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.totalDoubleLines.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.totalDoubleLines >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;

            case ActionType.CallBingos:
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.totalBingos.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.totalBingos >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;
            case ActionType.CompleteCollections:
                // Completed collections are counted through PlayerController rather than read from
                // a stored total, and the same count is used for both the text and the comparison.
                int numcollations = Singleton<PlayerController>.Instance.GetNumCollectionsCompleted();
                progressDictionary[_Action.code] = numcollations.ToString() + "/" + _Action.number.ToString();
                if (numcollations >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;
            case ActionType.PlayGames:
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.totalGames.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.totalGames >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;
            case ActionType.ChatMessages:
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.totalChatMessages.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.totalChatMessages >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;
            case ActionType.InviteFacebookFriends:
                // The counter compared here is the player's tFriendReq field.
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.tFriendReq.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.tFriendReq >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;
            case ActionType.PrivateChatMessages:
                progressDictionary[_Action.code] = Singleton<PlayerController>.Instance.Player.totalPrivateChatMessages.ToString() + "/" + _Action.number.ToString();
                if (Singleton<PlayerController>.Instance.Player.totalPrivateChatMessages >= _Action.number)
                {
                    SetActionDone(_Action.code);
                }
                break;
        }
    }

    /// <summary>
    /// Returns an empty string for any code with no recorded progress, which includes every code
    /// before CheckRewardedActions has run.
    /// </summary>
    public string GetActionProgress(string code)
    {
        if (progressDictionary.ContainsKey(code))
        {
            return progressDictionary[code];
        }
        return "";
    }
}
