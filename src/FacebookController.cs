/*
 * Wraps the Facebook Unity SDK for sign-in, profile loading, friend requests and feed sharing, all
 * through static members. Awake must run first: it picks the read permission list and starts
 * FB.Init, whose callbacks activate the app and pause or resume game time when the SDK hides the
 * game. A login chains three asynchronous steps before the caller's callback runs: the login
 * itself, a Graph request for profile fields handed to PlayerController, and a picture request
 * stored in facebookLastResponseTexture. Sharing while logged out first logs in and links the
 * account through BackendController, keeping the share arguments in static fields until the link
 * callback fires.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookController
{
    /// <summary>
    /// Read permission lists handed to the SDK at login; facebookPermsZodi differs from
    /// facebookPermsLua only by also asking for user_birthday.
    /// </summary>
    public static List<String> facebookPermsLua = new List<string> {"public_profile", "user_friends"};
    public static List<String> facebookPermsZodi = new List<string> { "public_profile", "user_friends", "user_birthday" };
    /// <summary>
    /// Stays null until Awake or other code assigns it; LogIn and FeedShareOrLogin pass it
    /// unchanged to LogInWithReadPermissions.
    /// </summary>
    public static List<String> facebookPerms = null;
    
    public delegate void FacebookCallBack();
    public delegate void FacebookCancelLoginCallBack();
    public delegate void FacebookFriendsAppRequestCallBack();

    /// <summary>
    /// Starts as a blank 128x128 RGB texture without mipmaps and is replaced by GetProfilePhoto on
    /// each successful picture response.
    /// </summary>
    public static Texture2D facebookLastResponseTexture = new Texture2D(128, 128, TextureFormat.RGB24, false);

    /// <summary>
    /// One-shot flags read by LogInOnGUI and FriendsAppRequestOnGUI; each is cleared right after
    /// its action starts, so setting one true triggers a single call.
    /// </summary>
    public static bool showFacebookLoginGUI = false;
    public static bool showFacebookFriendsAppRequestGUI = false;
    
    /// <summary>
    /// Share arguments held between FeedShareOrLogin and LinkFacebookAccountCallback while the
    /// account link runs; a later logged-out share overwrites them, so the link callback shares
    /// whatever values were stored last.
    /// </summary>
    public static string _caption;
    public static string _description;
    public static string _image;
    public static string _uri;
    public static UtilsBingo.ShareTextCallback _callback;

    /// <summary>
    /// First Init the Facebook
    /// </summary>
    public static void Awake()
    {
        // A list assigned before Awake, such as facebookPermsZodi, is kept; only a null list falls
        // back to facebookPermsLua.
        if (facebookPerms == null)
        {
            facebookPerms = facebookPermsLua;
        }
        
        Debug.Log("FACEBOOK-->Initialize the Facebook SDK");
        // InitCallback runs when initialization finishes and OnHideUnity whenever the SDK shows or
        // hides the game.
        FB.Init(InitCallback, OnHideUnity, null);
    }

    /// <summary>
    /// Callback to init sdk
    /// </summary>
    private static void InitCallback()
    {
        Debug.Log("FACEBOOK-->Init Callback");
        
        // A failed init is only logged; IsInit lets callers check FB.IsInitialized before using
        // the SDK.
        if (FB.IsInitialized)
        {
            Debug.Log("FACEBOOK-->ActivateApp");
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("FACEBOOK-->Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Is the SDK Init?
    /// </summary>
    /// <returns></returns>
    public static bool IsInit()
    {
        return FB.IsInitialized;
    }

    /// <summary>
    /// Callback to OnHideUnity
    /// </summary>
    /// <param name="isGameShown"></param>
    private static void OnHideUnity(bool isGameShown)
    {
        // Time.timeScale 0 stops time-scaled updates while SDK dialogs cover the game; showing the
        // game again sets it to 1, not to any value it held before.
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }


    /// <summary>
    /// Does nothing unless showFacebookLoginGUI is set; the flag is cleared as soon as LogIn has
    /// started, before the result arrives, so each setting starts at most one login.
    /// </summary>
    public static void LogInOnGUI(FacebookCallBack callback, FacebookCancelLoginCallBack cancelLoginCallback)
    {
        if (showFacebookLoginGUI)
        {
            Debug.Log("OnGUI showFacebook Log in GUI");
            LogIn(callback, cancelLoginCallback);
            showFacebookLoginGUI = false;
        }
    }


    public static bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// On Facebook Login
    /// </summary>
    public static void LogIn(FacebookCallBack callback, FacebookCancelLoginCallBack cancelLoginCallback)
    {
        Debug.Log("FACEBOOK-->Facebook login");

        // The outcome is judged by FB.IsLoggedIn rather than by the result's fields, so an error
        // that leaves the SDK logged out takes the same path as a cancel.
        FB.LogInWithReadPermissions(facebookPerms, (ILoginResult result) =>
        {
            Debug.Log("FACEBOOK-->FacebookAuthCallback");

            if (FB.IsLoggedIn)
            {
                // Token details are only logged; the flow continues to the player data request
                // even when no current token exists.
                if (AccessToken.CurrentAccessToken != null)
                {
                    AccessToken token = AccessToken.CurrentAccessToken;
                    Debug.Log("FACEBOOK--> token:" + token.UserId);

                    foreach (string perm in token.Permissions)
                    {
                        Debug.Log(perm);
                    }
                }
                else
                {
                    Debug.Log("FACEBOOK-->CurrentAccessToken=null");
                }
                
                // callback is not called here; it is handed on and runs only after the profile
                // data and photo requests finish.
                RequestFacebookPlayerData(callback);
            }
            else
            {
                Debug.Log("FACEBOOK-->User cancelled login");
                // Invoked without a null check, so callers must pass a delegate.
                cancelLoginCallback.Invoke();
            }
        });
    }

    public static String GetCurrentAccessToken()
    {
        // Needs a current token, which exists after a successful login; FeedShareOrLogin calls
        // this only after checking IsLoggedIn.
        return AccessToken.CurrentAccessToken.TokenString;
    }

    /// <summary>
    /// On Request in to API Facebook to Get Player Data
    /// </summary>
    public static void RequestFacebookPlayerData(FacebookCallBack callback)
    {
        Debug.Log("[Loading 6] Get Facebook Data");

        string requestString = "/me?fields=id,name,first_name,locale,picture";
        // The birthday field is added only when BingoSkin.LuaBingo equals BingoSkin.ZodiacBingo;
        // otherwise day, month and year stay 0 below unless a birthday key comes back anyway.
        if (BingoSkin.LuaBingo.Equals(BingoSkin.ZodiacBingo))
        {
            requestString = "/me?fields=id,name,first_name,locale,picture,birthday";
        }
        
        FB.API(requestString, HttpMethod.GET, (IGraphResult result) =>
        {
            Debug.Log("FACEBOOK-->HandleResult");

            // A null result returns before GetProfilePhoto, so the caller's callback never runs;
            // error, cancelled and empty responses still fall through to the photo request at the
            // end.
            if (result == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("FACEBOOK-->Error Response: " + result.Error);
                Debug.Log(result.Error);
            }
            else if (result.Cancelled)
            {
                Debug.Log("FACEBOOK-->Cancelled Response: " + result.RawResult);
                Debug.Log(result.RawResult);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Debug.Log("FACEBOOK-->Success Response: " + result.RawResult);

                IDictionary<string, object> dictionary = result.ResultDictionary;

                // Fields missing from the response stay null and the birthday parts stay 0, and
                // these defaults are passed to PlayerController as they are.
                String facebookid = null;
                String firstname = null;
                String name = null;
                String locale = null;
                String picture = null;
                int day = 0;
                int month = 0;
                int year = 0;
                
                if (dictionary.ContainsKey("id"))
                {
                    facebookid = dictionary["id"].ToString();
                }
                
                if (dictionary.ContainsKey("first_name"))
                {
                    firstname = dictionary["first_name"].ToString();
                }

                if (dictionary.ContainsKey("name"))
                {
                    name = dictionary["name"].ToString();
                }
                
                if (dictionary.ContainsKey("locale"))
                {
                    locale = dictionary["locale"].ToString();
                }

                if (dictionary.ContainsKey("picture"))
                {
                    // The URL sits two levels down, under picture then data; the casts require
                    // both levels to be dictionaries, and data must be present whenever picture
                    // is.
                    IDictionary<string, object> picture_dico = (IDictionary<string, object>)dictionary["picture"];
                    IDictionary<string, object> picture_dico_data  = (IDictionary<string, object>)picture_dico["data"];
                    if (picture_dico_data.ContainsKey("url"))
                    {
                        picture = picture_dico_data["url"].ToString();
                    }
                }

                if (dictionary.ContainsKey("birthday"))
                {
                    String facebook_str = dictionary["birthday"].ToString();
                    // Like american format: 03/12/1987MM/dd/yyyy
                    // They could have type less:
                    // 10/25
                    // 1963
                    // 03/12/1987
                    // MM/dd/yyyy
                    // To have the format: 10 4 1972
                    // day month year.
                    string[] birthday_spit = facebook_str.Split('/');
                    // Parts are read as month/day/year: "03/12/1987" gives month 3, day 12, year
                    // 1987; "10/25" gives month 10, day 25, year 0; "1963" gives only year 1963,
                    // with day and month 0.
                    if (birthday_spit.Length == 3)
                    {
                        day = Int32.Parse(birthday_spit[1]);
                        month = Int32.Parse(birthday_spit[0]);
                        year = Int32.Parse(birthday_spit[2]);
                    } 
                    else
                    {
                        if (birthday_spit.Length == 2)
                        {
                            day = Int32.Parse(birthday_spit[1]);
                            month = Int32.Parse(birthday_spit[0]);
                        }
                        else
                        {
                            if (birthday_spit.Length == 1)
                            {
                                year = Int32.Parse(birthday_spit[0]);
                            }
                        }
                    }
                }
                
                Singleton<PlayerController>.Instance.SetUserInfoFromFacebook(facebookid, firstname, name, locale, picture, day, month, year);
            }
            else
            {
                Debug.Log("FACEBOOK-->Empty Response");
            }
            
            // Runs for every non-null response, so the photo is fetched even after a failed or
            // cancelled data request.
            GetProfilePhoto(callback);
        });
    }

    /// <summary>
    /// Get the profile photo Object of the User
    /// </summary>
    private static void GetProfilePhoto(FacebookCallBack callback)
    {
        Debug.Log("FACEBOOK-->GetProfilePhoto");
        FB.API("/me/picture", HttpMethod.GET, (IGraphResult result) =>
        {
            // On error or a missing texture the previous facebookLastResponseTexture is kept, and
            // callback still runs, ending the login chain either way.
            if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
            {
                facebookLastResponseTexture = result.Texture;
            }
            callback.Invoke();
        });
    }

    /// <summary>
    /// On Friends App Request from GUI
    /// </summary>
    public static void FriendsAppRequestOnGUI(FacebookFriendsAppRequestCallBack callback)
    {
        // Same one-shot pattern as LogInOnGUI: the flag is cleared once the request dialog has
        // been started.
        if (showFacebookFriendsAppRequestGUI)
        {
            FriendsAppRequest(callback);
            showFacebookFriendsAppRequestGUI = false;
        }
    }

    /// <summary>
    /// On Friends App Request
    /// </summary>
    /// <param name="callback"></param>
    public static void FriendsAppRequest(FacebookFriendsAppRequestCallBack callback)
    {
        // When logged out nothing is shown and callback never runs.
        if (FacebookController.IsLoggedIn())
        {
            FB.AppRequest(I2.Loc.LocalizationManager.GetTermTranslation("friend.request"), callback: (IAppRequestResult result) =>
            {
                Debug.Log(result.RawResult);
                // callback runs only for a non-cancelled answer whose dictionary has a to entry;
                // every other answer ends after logging.
                if (!result.Cancelled)
                {
                    // An answer without a result dictionary, such as an error, lists nothing.
                    foreach (string key in result.ResultDictionary != null ? result.ResultDictionary.Keys : new List<string>())
                    {
                        Debug.Log("OnFriends result: " + key + " " + result.ResultDictionary[key]);
                    }

                    if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("to"))
                    {
                        Debug.Log("OnFriends result to " + result.ResultDictionary["to"]);

                        // The to value is read as a comma-separated string of recipient ids:
                        // "111,222" gives two entries, adds 2 to the player's tFriendReq and
                        // reports 2 to BingoAnalytics.
                        string[] requestArray = ((string)result.ResultDictionary["to"]).Split(',');
                        Debug.Log("OnFriends result to List " + requestArray.Length);

                        foreach(string key in requestArray)
                        {
                            Debug.Log("Friend " + key);
                        }

                        Singleton<PlayerController>.Instance.Player.tFriendReq += requestArray.Length;

                        // Analytics Facebook Request
                        BingoAnalytics.TrackEventAppRequest(requestArray.Length, requestArray);

                        // CallBack
                        callback();
                    }
                }
            });
        }
    }

    public static void FeedShareGame(UtilsBingo.ShareTextCallback callback)
    {
        string caption = I2.Loc.LocalizationManager.GetTermTranslation("title");
        string description = I2.Loc.LocalizationManager.GetTermTranslation("feedshare.game");
        string image = "https://www.bingo-content.example/luabingo/img/luabingo.png";
        string uri = "https://www.facebook.com/luabingo/";
        // The translated description is a format string whose {0} receives the title, so a
        // description "Play {0} now" with title "Title" becomes "Play Title now".
        description = string.Format(description, caption);

        FeedShareOrLogin(caption, description, image, uri, callback);
    }

    public static void FeedShareOrLogin (string caption, string description, string image, string uri, UtilsBingo.ShareTextCallback callback)
    {
        // Logged-in players share at once; otherwise the share waits for a login and an account
        // link, and a failed or cancelled login drops it without calling callback.
        if (FacebookController.IsLoggedIn())
        {
            FeedShare(caption, description, image, uri, callback);
        } else
        {
            FacebookDelegate<ILoginResult> callback_auth = (ILoginResult result) =>
            {
                Debug.Log("FacebookAuthCallback");

                if (FacebookController.IsLoggedIn())
                {
                    _caption = caption;
                    _description = description;
                    _image = image;
                    _uri = uri;
                    _callback = callback;
                    // The arguments are parked in static fields because
                    // LinkFacebookAccountCallback takes no parameters and must rebuild the share
                    // from them.
                    BackendController.LinkFacebookAccount(FacebookController.GetCurrentAccessToken(), LinkFacebookAccountCallback);
                }
                else
                {
                    Debug.Log("User cancelled login");
                }
            };

            FB.LogInWithReadPermissions(facebookPerms, callback_auth);
        }
    }

    private static void LinkFacebookAccountCallback()
    {
        FeedShare(_caption, _description, _image, _uri, _callback);
    }

    private static void FeedShare(string caption, string description, string image, string uri, UtilsBingo.ShareTextCallback callback)
    {
        string title = I2.Loc.LocalizationManager.GetTermTranslation("title");
        // The link and picture strings must be absolute URIs, as new Uri rejects relative ones;
        // the title comes from the same title term FeedShareGame uses as the caption.
        FB.FeedShare(
            string.Empty,
            new Uri(uri),
            title,
            caption,
            description,
            new Uri(image),
            string.Empty,
            delegate (IShareResult result)
            {
                // Only a share that was not cancelled is tracked and reported; a null callback is
                // allowed here, unlike the login callbacks.
                if (!result.Cancelled)
                {
                    BingoAnalytics.TrackEventFeedShare();
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    Debug.Log("FeedShare Callback");
                }
            });
    }

    /// <summary>
    /// On Logout
    /// </summary>
    public static void LogOut()
    {
        // Skipped while logged out, so repeated calls have no further effect.
        if (FB.IsLoggedIn)
            FB.LogOut();
    }
}
