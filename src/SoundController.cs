/*
 * A singleton that survives scene loads, owns the scene's AudioListener, and plays music and
 * one-shot effects through AudioSource components it reuses or adds, up to 16. Music sources are
 * marked with ignoreListenerVolume. As a result, SetSoundVolume, which sets the global
 * AudioListener.volume, changes only effects, while SetMusicVolume scales music sources directly.
 * Both volumes are saved to PlayerPrefs and restored in Awake. Start then installs the listener,
 * applies the volumes and loads the localized voice clips through CheckLocalization, which the
 * bingo call-out methods depend on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SoundController : MonoBehaviour
{
    private static SoundController instance;
    /// <summary>
    /// Falls back to searching the scene when accessed before any Awake has run. A SoundController
    /// must then exist in the scene, otherwise instance.gameObject throws.
    /// </summary>
    public static SoundController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundController>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public int m_MaxAudioSource = 8;
    public float m_SoundVolume = 1.0f;
    public float m_MusicVolume = 0.4f;

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; any later copy, such as
    /// one in a newly loaded scene, is destroyed. Destroy takes effect at frame end, so the volume
    /// loading below still runs on the copy.
    /// </summary>
    private void Awake()
    {
        if( instance == null )
        {
            instance = this;

            DontDestroyOnLoad( gameObject );
        }
        else if( this != instance )
        {
            // Start runs only once on the surviving instance, so a copy arriving with a new scene
            // is what clears that scene's extra listeners.
            InitAudioListener();

            Destroy( gameObject );
        }

        Debug.Log( "m_MusicVolume " + PlayerPrefs.GetFloat( "m_MusicVolume" ) );
        // Saved values override the inspector defaults only when a key exists; the log line above
        // prints 0 when none is saved.
        if( PlayerPrefs.HasKey( "m_SoundVolume" ) )
        {
            m_SoundVolume = PlayerPrefs.GetFloat( "m_SoundVolume" );
        }
        if( PlayerPrefs.HasKey( "m_MusicVolume" ) )
        {
            m_MusicVolume = PlayerPrefs.GetFloat( "m_MusicVolume" );
        }
    }

    void Start()
    {
        // The listener is set up first, since the volume and play methods find their sources
        // through FindObjectOfType<AudioListener>.
        InitAudioListener();

        SetMusicVolume( m_MusicVolume );
        SetSoundVolume( m_SoundVolume );

        CheckLocalization( false );
    }

    /// <summary>
    /// Prevents to have two audio listeners, one from scenes and other from Audio controller
    /// </summary>
    private void InitAudioListener()
    {
        AudioListener[] audioListeners = FindObjectsOfType<AudioListener>();
        for( int i= 0; i < audioListeners.Length; i++ )
        {
            // Listeners on any object carrying a SoundController are kept, including this one.
            if( audioListeners[ i ].gameObject.GetComponent<SoundController>() == null )
            {
                Destroy( audioListeners[ i ] );
            }
        }

        if( gameObject.GetComponent<AudioListener>() == null )
            gameObject.AddComponent<AudioListener>();
    }

    /// <summary>
    /// Chooses a source in three steps. First, every music source already playing is restarted with
    /// the new clip, so tracks replace rather than overlap. Otherwise the first idle source is
    /// taken. Otherwise a new one is added to the listener's object. Sources are searched on this
    /// object, which is the listener's object when this object's listener is the one found.
    /// </summary>
    private void PlayMusic( AudioClip pAudioClip, bool loop )
    {
        if( pAudioClip == null )
            return;

        // With no listener in the scene, nothing plays.
        AudioListener pAudioListener = FindObjectOfType<AudioListener>();
        if( pAudioListener != null )
        {
            bool foundPlaying = false;
            AudioSource[] pAudioSources = gameObject.GetComponents<AudioSource>();
            if( pAudioSources.Length > 0 )
            {
                for( int i = 0; i < pAudioSources.Length; i++ )
                {
                    if( pAudioSources[ i ].isPlaying && pAudioSources[ i ].ignoreListenerVolume )
                    {
                        pAudioSources[ i ].Stop();
                        pAudioSources[ i ].loop = loop;
                        pAudioSources[ i ].clip = pAudioClip;
                        // The ignoreListenerVolume flag marks the source as music for these
                        // searches and for IsMusicPlaying, and keeps the global effects volume
                        // from scaling it.
                        pAudioSources[ i ].ignoreListenerVolume = true;
                        pAudioSources[ i ].playOnAwake = false;
                        // With m_MusicVolume 0.4, the source plays at 0.4 × 0.5 = 0.2.
                        pAudioSources[ i ].volume = m_MusicVolume * CORRECTOR_MUSIC_VOLUME;
                        pAudioSources[ i ].Play();
                        foundPlaying = true;
                    }
                }
                
                if( ! foundPlaying )
                {
                    for( int i = 0; i < pAudioSources.Length; i++ )
                    {
                        if( ! pAudioSources[ i ].isPlaying )
                        {
                            pAudioSources[ i ].loop = loop;
                            pAudioSources[ i ].clip = pAudioClip;
                            pAudioSources[ i ].ignoreListenerVolume = true;
                            pAudioSources[ i ].playOnAwake = false;
                            pAudioSources[ i ].volume = m_MusicVolume * CORRECTOR_MUSIC_VOLUME;
                            pAudioSources[ i ].Play();
                            foundPlaying = true;
                            break;
                        }
                    }
                }
            }

            // With 16 or more sources and none chosen, the request is dropped silently.
            if( ! foundPlaying && pAudioSources.Length < 16 )
            {
                AudioSource audioSource = pAudioListener.gameObject.AddComponent<AudioSource>();
                audioSource.rolloffMode = AudioRolloffMode.Linear;
                audioSource.loop = loop;
                audioSource.clip = pAudioClip;
                audioSource.ignoreListenerVolume = true;
                audioSource.playOnAwake = false;
                audioSource.volume = m_MusicVolume * CORRECTOR_MUSIC_VOLUME;
                audioSource.Play();
            }
        }
    }

    private void PlaySoundOneShot( AudioClip pAudioClip )
    {
        if( pAudioClip == null )
            return;

        // Effects requested in the first 1.5 seconds after a scene loads are skipped, so sounds
        // fired during scene setup stay silent.
        if( Time.timeSinceLevelLoad < 1.5f )
            return;

        AudioListener pAudioListener = FindObjectOfType<AudioListener>();
        if( pAudioListener != null )
        {
            bool foundPlaying = false;
            AudioSource[] pAudioSources = gameObject.GetComponents<AudioSource>();
            if( pAudioSources.Length > 0 )
            {
                for( int i = 0; i < pAudioSources.Length; i++ )
                {
                    // An idle source of either kind is taken. Only its volume is set, so a reused
                    // music source keeps its ignoreListenerVolume flag.
                    if( ! pAudioSources[ i ].isPlaying )
                    {
                        pAudioSources[ i ].volume = m_SoundVolume;
                        pAudioSources[ i ].PlayOneShot( pAudioClip );
                        foundPlaying = true;
                        break;
                    }
                }
            }

            // A newly added source keeps ignoreListenerVolume false, so later searches treat it as
            // an effect source.
            if( ! foundPlaying && pAudioSources.Length < 16 )
            {
                AudioSource audioSource = pAudioListener.gameObject.AddComponent<AudioSource>();
                audioSource.rolloffMode = AudioRolloffMode.Linear;
                audioSource.playOnAwake = false;
                audioSource.volume = m_SoundVolume;
                audioSource.PlayOneShot( pAudioClip );
            }
        }
    }

    /// <summary>
    /// Applies the music volume to every source on the listener's object, effect sources included;
    /// effect sources reset their volume on their next play. The value is saved to PlayerPrefs at
    /// once.
    /// </summary>
    public void SetMusicVolume( float volume )
    {
        m_MusicVolume = volume;

        AudioListener pAudioListener = FindObjectOfType<AudioListener>();
        if( pAudioListener != null )
        {
            AudioSource[] pAudioSources = pAudioListener.gameObject.GetComponents<AudioSource>();
            if( pAudioSources.Length > 0 )
            {
                for( int i = 0; i < pAudioSources.Length; i++ )
                {
                    pAudioSources[ i ].volume = m_MusicVolume * CORRECTOR_MUSIC_VOLUME;
                }
            }
        }

        PlayerPrefs.SetFloat( "m_MusicVolume", m_MusicVolume );
        PlayerPrefs.Save();
        Debug.Log( "m_MusicVolume " + PlayerPrefs.GetFloat( "m_MusicVolume" ) );
    }

    public bool IsMusicPlaying()
    {
        // Reports false when no listener exists; otherwise reports true only while a music-marked
        // source is playing.
        if( FindObjectOfType<AudioListener>() != null )
        {
            AudioSource[] pAudioSources = gameObject.GetComponents<AudioSource>();
            if( pAudioSources.Length > 0 )
            {
                for( int i = 0; i < pAudioSources.Length; i++ )
                {
                    if( pAudioSources[ i ].ignoreListenerVolume && pAudioSources[ i ].isPlaying )
                        return true;
                }
            }
        }
        return false;
    }

    public void SetSoundVolume( float volume )
    {
        m_SoundVolume = volume;
        // AudioListener.volume scales every source except music ones with ignoreListenerVolume, so
        // this acts as the effects master volume; an effect at m_SoundVolume 0.8 plays at 0.8 ×
        // 0.8 = 0.64.
        AudioListener.volume = volume;
        PlayerPrefs.SetFloat( "m_SoundVolume", m_SoundVolume );
        PlayerPrefs.Save();
    }

    public AudioClip m_MusicLobby;
    public AudioClip m_MusicGame;
    public AudioClip m_ButtonBack;
    public AudioClip m_ButtonClick;
    public AudioClip m_ButtonSwitch;
    public AudioClip m_ButtonMarkCell;
    public AudioClip m_BadCall;
    public AudioClip m_BoosterFull;
    public SoundLocalization m_bingoSounds;
    public AudioClip m_Coins;
    public AudioClip m_Zap;

    /// <summary>
    /// Halves music relative to m_MusicVolume wherever a music source's volume is set.
    /// </summary>
    public const float CORRECTOR_MUSIC_VOLUME = 0.5f;

    /// <summary>
    /// Any room above 0 plays the game track once without looping; 0 or below plays the lobby track
    /// on a loop. The volume is reapplied afterwards.
    /// </summary>
    public void Play_Music( int room )
    {
        Debug.Log( "Play music " + room );

        if( room > 0 )
        {
            Debug.Log( "Play music game" );
            PlayMusic( m_MusicGame, false );
        }
        else
        {
            Debug.Log( "Play music lobby" );
            PlayMusic( m_MusicLobby, true );
        }

        SetMusicVolume( m_MusicVolume );
    }

    public void Play_SoundBack()
    {
        PlaySoundOneShot( m_ButtonBack );
    }

    public void Play_SoundClick()
    {
        Debug.Log( "Play Sound Click" );
        PlaySoundOneShot( m_ButtonClick );
    }

    public void Play_SoundSwitch()
    {
        PlaySoundOneShot( m_ButtonSwitch );
    }

    public void Play_Daub()
    {
        PlaySoundOneShot( m_ButtonMarkCell );
    }

    public void Play_BadCall()
    {
        PlaySoundOneShot( m_BadCall );
    }

    public void Play_BoosterFull()
    {
        PlaySoundOneShot( m_BoosterFull );
    }

    public void Play_Coins()
    {
        PlaySoundOneShot( m_Coins );
    }

    public void Play_Zap()
    {
        PlaySoundOneShot( m_Zap );
    }

    /// <summary>
    /// Voice clips come from the localized object; until CheckLocalization has set m_bingoSounds,
    /// these methods do nothing.
    /// </summary>
    public void Play_Ready()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_Ready );
    }

    public void Play_GameStarts()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_GameStarts );
    }

    public void Play_Line()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_Line );
    }

    public void Play_DoubleLine()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_DoubleLine );
    }

    public void Play_Bingo()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_Bingo );
    }

    public void Play_LineCalled()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_LineCalled );
    }

    public void Play_DoubleLineCalled()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_DoubleLineCalled );
    }

    public void Play_LetsContinue2DoubleLine()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_LetsContinue2DoubleLine );
    }

    public void Play_LetsContinue2Bingo()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_LetsContinue2Bingo );
    }

    public void Play_BingoCalled()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_BingoCalled );
    }

    public void Play_GameEnds()
    {
        if( m_bingoSounds != null ) PlaySoundOneShot( m_bingoSounds.m_GameEnds );
    }

    /// <summary>
    /// Unlike Play_Music with a room above 0, this loops the game track.
    /// </summary>
    public void Play_MusicToBingo()
    {
        PlayMusic( m_MusicGame, true );
    }

    public void Play_CallOut( int number, BingoType m_BingoType )
    {
        if( m_bingoSounds == null )
            return;

        if( m_BingoType == BingoType.Bingo75 || m_BingoType == BingoType.BingoFast60 )
        {
            if( m_bingoSounds.m_Bingo75NumbersCallOuts.Length == 75 )
            {
                if( number - 1 < 0 || number > m_bingoSounds.m_Bingo75NumbersCallOuts.Length )
                    return;

                PlaySoundOneShot( m_bingoSounds.m_Bingo75NumbersCallOuts[ number - 1 ] );
            }
            else
            {
                switch( ( number - 1 ) / 15 )
                {
                    case 0:
                        PlaySoundOneShot( m_bingoSounds.m_BingoLettersB );
                        break;
                    case 1:
                        PlaySoundOneShot( m_bingoSounds.m_BingoLettersI );
                        break;
                    case 2:
                        PlaySoundOneShot( m_bingoSounds.m_BingoLettersN );
                        break;
                    case 3:
                        PlaySoundOneShot( m_bingoSounds.m_BingoLettersG );
                        break;
                    case 4:
                        PlaySoundOneShot( m_bingoSounds.m_BingoLettersO );
                        break;
                }
                StartCoroutine( Play_DelayedNumber( number, 0.4f ) );
            }
        }
        else
        {
            if( number - 1 < 0 || m_bingoSounds.m_BingoNumbersCallOuts.Length == 0 )
                return;

            PlaySoundOneShot( m_bingoSounds.m_BingoNumbersCallOuts[ ( number - 1 ) % m_bingoSounds.m_BingoNumbersCallOuts.Length ] );
        }
    }

    /// <summary>
    /// Runs as a coroutine on this object. m_BingoNumbersCallOuts must be non-empty here, as the
    /// modulo by a zero length throws.
    /// </summary>
    IEnumerator Play_DelayedNumber( int number, float delayTime )
    {
        yield return new WaitForSeconds( delayTime );

        PlaySoundOneShot( m_bingoSounds.m_BingoNumbersCallOuts[ ( number - 1 ) % m_bingoSounds.m_BingoNumbersCallOuts.Length ] );
    }

    /// <summary>
    /// Looks up the current locale's entry and asks AssetBundleManager for the bundle at the base
    /// address plus url, with its version. On success, it instantiates the named asset under this
    /// object and takes its SoundLocalization as the voice set.
    /// </summary>
    public void CheckLocalization( bool isLocaleChange )
    {
        int localeInt = UtilsBingo.GetLocaleInt();

        // GameInfo must be loaded and AudioLocalizations must hold an entry at the locale index,
        // or this indexing throws.
        AssetBundle assetBundle = AssetBundleManager.getAssetBundle( "https://cdn.example/AssetBundles/" + InfoController.Instance.GameInfo.AudioLocalizations[ localeInt ].url, InfoController.Instance.GameInfo.AudioLocalizations[ localeInt ].version );
        if( assetBundle == null )
        {
            if( PlayerController.online )
            {
                if( isLocaleChange )
                {
                    Debug.Log( "Go to Loading scene to download audio" );
                    // Destroying the singleton lets the SoundController in the Loading scene take
                    // over, since Unity's == null is true for a destroyed object.
                    Destroy( instance.gameObject );
                    Application.LoadLevel( "Loading" );
                }
                else
                {
                    Debug.Log( "Something wrong happends. Continue without localized audio." );
                }
            }
            else
            {
                Debug.Log( "No internet connectoin to download audio" );
            }
        }
        else
        {
            // assetName must name a GameObject in the bundle; any other asset type becomes null
            // through the as cast, and the next line throws.
            GameObject obj = Instantiate( assetBundle.LoadAsset( InfoController.Instance.GameInfo.AudioLocalizations[ localeInt ].assetName ), Vector3.zero, Quaternion.identity ) as GameObject;
            obj.transform.parent = transform;
            // The previous language's object under this one goes, so they do not pile up.
            if( m_bingoSounds != null && m_bingoSounds.transform.parent == transform ) Destroy( m_bingoSounds.gameObject );
            m_bingoSounds = obj.GetComponent<SoundLocalization>();
        }
    }
}
