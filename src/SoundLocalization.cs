/*
 * Holds audio clip references for game announcements, per-letter calls and number call-outs. It
 * has no logic: Unity serializes the public fields, the clips are assigned in the Inspector, and
 * other components read them.
 */
using UnityEngine;

public class SoundLocalization : MonoBehaviour
{
    public AudioClip m_Ready;
    public AudioClip m_GameStarts;
    public AudioClip m_Line;
    public AudioClip m_DoubleLine;
    public AudioClip m_Bingo;
    public AudioClip m_LineCalled;
    public AudioClip m_DoubleLineCalled;
    public AudioClip m_BingoCalled;
    public AudioClip m_LetsContinue2DoubleLine;
    public AudioClip m_LetsContinue2Bingo;
    public AudioClip m_GameEnds;
    public AudioClip m_BingoLettersB;
    public AudioClip m_BingoLettersI;
    public AudioClip m_BingoLettersN;
    public AudioClip m_BingoLettersG;
    public AudioClip m_BingoLettersO;
    /// <summary>
    /// Array lengths are set in the Inspector, and nothing here checks them against any range of
    /// numbers.
    /// </summary>
    public AudioClip[] m_BingoNumbersCallOuts;
    public AudioClip[] m_Bingo75NumbersCallOuts;
}
