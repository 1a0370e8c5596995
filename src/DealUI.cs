/*
 * Fills one shop deal's labels at Start from the economy deal picked by currency type and index.
 * Any display field left unassigned is skipped, so one script serves layouts that show different
 * subsets. Coin deals may also show a one-time offer while the player has not used it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DealUI : MonoBehaviour {
    public CurrencyType m_CurrencyType;
    public int m_Deal;

    public Text m_Number;
    public Text m_Free;
    public Text m_Total;
    public Text m_Price;
    public Text m_Coins;

    public GameObject m_Best;
    public GameObject m_Popular;
    
    //for coins only
    public GameObject m_OneTime;
    public Text m_OneTimePrice;
    public Text m_OneTimeDealPrice;
    public GameObject m_OneTimeButton;

    
    void Start () {
        Deal deal = GetDeal();

        if(m_Number != null)
            m_Number.text = deal.number.ToString();

        if (m_Free != null)
            m_Free.text = deal.free;

        if (m_Total != null)
            m_Total.text = deal.total.ToString();

        if (m_Price != null)
            m_Price.text = deal.price;

        if (m_Coins != null)
            m_Coins.text = deal.coins.ToString();

        if (m_Best != null)
            m_Best.SetActive(deal.best);

        if (m_Popular != null)
            m_Popular.SetActive(deal.popular);
        
        if (m_OneTime != null)
        {
            //One time only coins
            bool isdeal = deal.onetime && !PlayerController.Instance.Player.oneTimeDeal;
            m_OneTime.SetActive(isdeal);
            m_OneTimeButton.SetActive(isdeal);
            if(m_OneTimePrice!=null)
                m_OneTimePrice.text = deal.price;
            if (m_OneTimeDealPrice != null)
                m_OneTimeDealPrice.text = deal.onetimeprice;
        }
    }

    Deal GetDeal()
    {
        // m_Deal indexes the array for the chosen currency and must be within that array's bounds.
        switch (m_CurrencyType)
        {
            case CurrencyType.Coins:
                return InfoController.Instance.EconomyInfo.coinDeals[m_Deal];
            case CurrencyType.Tickets:
                return InfoController.Instance.EconomyInfo.ticketDeals[m_Deal];
            case CurrencyType.Energy:
                return InfoController.Instance.EconomyInfo.energyDeals[m_Deal];
            case CurrencyType.Keys:
                return InfoController.Instance.EconomyInfo.keyDeals[m_Deal];
            default:
                return null;
        }
    }
}
