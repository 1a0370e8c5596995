/*
 * Runs a short rating dialog chain. Start shows the enjoy question when the player is past the
 * tutorial and PlayerController says to ask. Yes leads to the rate popup and No to the feedback
 * offer. Each final answer hides its popup and shows either the feedback popup or the final
 * message with exactly one of its three variants on. Rating, accepting feedback and declining
 * feedback each record an AppRated state on PlayerController, while declining to rate records
 * nothing.
 */
using I2.Loc;
using UnityEngine;

public class RateFeedbackGUI : MonoBehaviour 
{
	public GameObject m_EnjoyPopup;
	public GameObject m_RatePopup;
	public GameObject m_AskForFeedbackPopup;

	public GameObject m_FinalMessagePopup;
	public GameObject m_FinalMessageRated;
	public GameObject m_FinalMessageNotRated;
	public GameObject m_FinalMessageFeedback;

	public GameObject m_FeedbackPopup;


	private int selectedRate;

	void Start()
	{
		if(!Singleton<PlayerController>.Instance.Player.tutorial && Singleton<PlayerController>.Instance.AskForRateApp() )
		{
			m_EnjoyPopup.SetActive(true);
		}
	}

	public void OnEnjoyYes()
	{

		m_EnjoyPopup.SetActive(false);
		m_RatePopup.SetActive(true);
		SoundController.Instance.Play_SoundClick();


	}

	public void OnEnjoyNo()
	{
		m_EnjoyPopup.SetActive(false);
		m_AskForFeedbackPopup.SetActive(true);
		SoundController.Instance.Play_SoundClick();
	}

	public void OnRateYes()
	{

		m_RatePopup.SetActive(false);
		m_FinalMessagePopup.SetActive(true);
		m_FinalMessageRated.SetActive(true);
		m_FinalMessageNotRated.SetActive(false);
		m_FinalMessageFeedback.SetActive(false);
		
		// RateApp plays the click sound itself, so it is not played here too.
		RateApp();
	}

	public void OnRateNo()
	{
		m_RatePopup.SetActive(false);
		m_FinalMessagePopup.SetActive(true);
		m_FinalMessageRated.SetActive(false);
		m_FinalMessageNotRated.SetActive(true);
		m_FinalMessageFeedback.SetActive(false);
		SoundController.Instance.Play_SoundClick();
	}

	public void OnFeedbackYes()
	{
		m_AskForFeedbackPopup.SetActive(false);
		m_FeedbackPopup.SetActive(true);
		Singleton<PlayerController>.Instance.ChangeAppRated(AppRated.Contact);
		SoundController.Instance.Play_SoundClick();
	}

	public void OnFeedbackNo()
	{
		m_AskForFeedbackPopup.SetActive(false);
		m_FinalMessagePopup.SetActive(true);
		Singleton<PlayerController>.Instance.ChangeAppRated(AppRated.DontAskMore);
		m_FinalMessageRated.SetActive(false);
		m_FinalMessageNotRated.SetActive(false);
		m_FinalMessageFeedback.SetActive(true);
		SoundController.Instance.Play_SoundClick();
	}

	/// <summary>
	/// Marks the app as rated before opening the store page and reporting the rating event to
	/// analytics.
	/// </summary>
	private void RateApp()
	{
		Singleton<PlayerController>.Instance.ChangeAppRated(AppRated.Done);
		Application.OpenURL("market://details?id=com.luabingo");
		SoundController.Instance.Play_SoundClick();
		BingoAnalytics.TrackEventRated();
	}
}
