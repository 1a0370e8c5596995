using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fans each room event out to every registered receiver, in registration order.
/// </summary>
public class RoomBroadcaster : MonoBehaviour {

    // Lista de elementos que recibiran los datos de la sala por broadcast
    [System.Serializable]
    public class ElementsBrodcastGUI {
        public GameGUI gameGUI;                     // GUI de la sala
        public GameInfoGUI gameInfoGUI;             // GUI de la información de la partida
        public GameInfoGUI gameInfoWaitingNextGameGUI;   // GUI de la información de la partida en espera del proximo juego
        public SocialChatGUI socialChatGUI;       // GUI del chat
        public BingoBallsSlider bingoBallsSlider;   // GUI de las bolas
        public RankingGUI rankingGUI;               // GUI del Ranking
        public PlayerAuto playerAuto;                // Script que hace jugar seleccionar al usuario automaticamente
        public InfoRewardsGUI infoRewardsGUI;        // GUI de recompensas
        public GameInfoAdmin adminGameInfo;         // GUI de administración
    }

    // Componentes necesarios
    public ElementsBrodcastGUI m_ElementsBrodcastGUI;
    /// <summary>
    /// Null until Init runs; RegisterReceiver or any broadcast before then throws.
    /// </summary>
    IList<IRoomReceiver> receivers;

    RoomProperties m_RoomProperties; // Propiedades de la sala

    /// <summary>
    /// Inicia los componentes a repartir la información
    /// </summary>
    public void Init () {
        // Calling Init again drops any receiver registered from outside.
        receivers = new List<IRoomReceiver>();

        // Registration 
        if(m_ElementsBrodcastGUI.gameGUI != null) RegisterReceiver(m_ElementsBrodcastGUI.gameGUI);
        if(m_ElementsBrodcastGUI.gameInfoGUI != null) RegisterReceiver(m_ElementsBrodcastGUI.gameInfoGUI);
        if(m_ElementsBrodcastGUI.gameInfoWaitingNextGameGUI != null) RegisterReceiver(m_ElementsBrodcastGUI.gameInfoWaitingNextGameGUI);
        if(m_ElementsBrodcastGUI.socialChatGUI != null) RegisterReceiver(m_ElementsBrodcastGUI.socialChatGUI);
        if(m_ElementsBrodcastGUI.bingoBallsSlider != null) RegisterReceiver(m_ElementsBrodcastGUI.bingoBallsSlider);
        if(m_ElementsBrodcastGUI.rankingGUI != null) RegisterReceiver(m_ElementsBrodcastGUI.rankingGUI);
        if(m_ElementsBrodcastGUI.playerAuto != null) RegisterReceiver(m_ElementsBrodcastGUI.playerAuto);
        if(m_ElementsBrodcastGUI.infoRewardsGUI != null) RegisterReceiver(m_ElementsBrodcastGUI.infoRewardsGUI);
        if(m_ElementsBrodcastGUI.adminGameInfo != null) RegisterReceiver(m_ElementsBrodcastGUI.adminGameInfo);
    }

    /// <summary>
    /// Registra un objeto que recibirá la información
    /// </summary>
    public void RegisterReceiver(IRoomReceiver receiver) {
        receivers.Add(receiver);
    }

	/// <summary>
    /// Carga los datos que definen la sala
    /// </summary>
    /// <param name="_RoomProperties">Alguna propiedad de la sala.</param>
    public void BroadcastRoomProperties(RoomProperties _RoomProperties) {
        // Kept for later use by this component.
        m_RoomProperties = _RoomProperties;

        foreach(IRoomReceiver r in receivers) r.OnRoomProperties(_RoomProperties);
    }

	/// <summary>
    /// infoma sobre el estado de un juego
    /// </summary>
    /// <param name="gameState">Gamestate.</param>
    public void BroadcastGameState(GameState gameState, string playerId) {
        foreach(IRoomReceiver r in receivers) r.OnGameState(gameState, playerId);
    }

	/// <summary>
    /// Muestra y envia sobre la secuencia de bolas que han salido
    /// </summary>
    /// <param name="numbers">Números salidos.</param>
    public void BroadcastBallCallOut(IList<int> numbers) {
        foreach(IRoomReceiver r in receivers) r.OnBallCallOut(numbers);
    }

	/// <summary>
    /// Avisa que se han actualizado todos los cartones
    /// </summary>
    public void BroadcastUpdateAllCards() {
        foreach(IRoomReceiver r in receivers) r.OnUpdateAllCards();
    }

	/// <summary>
    /// Avisa que se ha actualizado un cartón en concreto
    /// </summary>
    public void BroadcastUpdateCard(int numcard) {
        foreach(IRoomReceiver r in receivers) r.OnUpdateCard(numcard);
    }

    /// <summary>
    /// Avisa que hay cambios en el estado de la partida
    /// </summary>
    public void BroadcastGameInfo(CurrentGameInfo m_CurrentGameInfo) {
        foreach(IRoomReceiver r in receivers) r.OnGameInfo(m_CurrentGameInfo);
    }

    /// <summary>
    /// Avisa que hay un nuevo mensaje
    /// </summary>
    public void BroadcastGameChatMessage(ChatMessage message, string senderId) {
        foreach(IRoomReceiver r in receivers) r.OnGameChatMessage(message, senderId);
    }

    /// <summary>
    /// Avisa que hay un nuevo ranking
    /// </summary>
    public void BroadcastRanking(Dictionary<string,int> ranking) {
        foreach(IRoomReceiver r in receivers) r.OnRanking(ranking);
    }
}
