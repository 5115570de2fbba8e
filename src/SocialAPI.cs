/*
 * Wraps Unity's Social API and Google Play Games for achievements, leaderboards, scores and cloud
 * saves, and exposes the live instance through inst. Awake picks the provider from the Android
 * installer package. For Google Play installs it also activates Play Games and starts a sign-in.
 * Show and load calls made while signed out set a pending flag and wait for sign-in.
 * ProcessAuthentication then carries out whatever is pending and clears every flag. Score and
 * achievement reports and saves are dropped while signed out.
 */
using System;
using System.Text;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class SocialAPI : MonoBehaviour
{
    [HideInInspector]
    public static SocialAPI inst;

    public enum Provider {UNKNOWN,IOS,GOOGLE,AMAZON};

    /// <summary>
    /// provider stays UNKNOWN unless Awake recognises the installer, and with UNKNOWN the show and
    /// report methods return at once.
    /// </summary>
    public static SocialAPI.Provider provider;
    public static String SAVE_FILENAME = "GameProgress"; 

    bool showAchievements = false;
    bool showLeaderboards = false;
    string showLeaderboardId = null;

    bool requestLoadData = false;
    int loadSlotNum;
    GameObject loadMsgGameObj;
    string loadMsgMethod;
	
	string saveDataStr;

    void Awake()
    {
        inst = this;

        // set build target
        String installer = AndroidConnector.AndroidInstallerPackage();
        // Amazon installs set the provider but start no sign-in here.
        if (installer != null && installer.StartsWith("com.amazon")) {
            provider = Provider.AMAZON;
        }
        else if (installer != null) {
            // A null installer, or any installer other than these, leaves provider at UNKNOWN.
            if (installer.Equals("com.android.vending") || installer.StartsWith("com.google.")) {

                // configure play services
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                    .Build();

                // initialize plugin
                PlayGamesPlatform.InitializeInstance(config);

				PlayGamesPlatform.DebugLogEnabled = false;

                // Activate the Google Play Games platform
                PlayGamesPlatform.Activate();
 
                // start up the sign in attempt
                PlayGamesPlatform.Instance.Authenticate(ProcessAuthentication, true);
                provider = Provider.GOOGLE;
            }
        }
    }	
	
    /// <summary>
    /// Runs after each sign-in attempt. Pending requests run only on success, and a failure shows a
    /// popup only for the general leaderboard request.
    /// </summary>
    public void ProcessAuthentication(bool success)
    {
        if (success && showAchievements)
        {
            Social.ShowAchievementsUI();
        }
        if (success && showLeaderboards)
        {
            Social.ShowLeaderboardUI();
        }        
        if (success && showLeaderboardId != null)
        {
            ShowLeaderboardNow(showLeaderboardId);
        }        
        if (success && requestLoadData)
        {
            // The forced value of the deferred call is not kept, so this load always passes false
            // and skips an empty save.
            LoadData(loadSlotNum,loadMsgGameObj,loadMsgMethod,false);
        }        
        if (!success && showLeaderboards)
        {
            PopupDialog dialog = GameController.inst.OpenMainPopup("Not Signed In");
            dialog.SetDescription("Cannot show Leaderboards as signin was rejected");
            dialog.SetButton(1,"OK",null,null);            
        }

        // Flags are cleared on success and failure alike, so a rejected sign-in drops the pending
        // requests instead of retrying them.
        showAchievements = false;
        showLeaderboards = false;
        showLeaderboardId = null;   

        requestLoadData = false;     
    }

	/// <summary>
	/// The target is stored before the sign-in check so that a deferred load can reuse it. The save
	/// file name is SAVE_FILENAME plus the slot number, e.g. slot 2 opens GameProgress2.
	/// </summary>
	public void LoadData(int slotNum, GameObject msgGameObj, string msgMethod, bool forced)
    {
        this.loadSlotNum = slotNum;
        this.loadMsgGameObj = msgGameObj;
        this.loadMsgMethod = msgMethod;
        
        if (!Social.localUser.authenticated)
        {
            requestLoadData = true; 
            return;       
        }
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(SAVE_FILENAME + slotNum, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            if (status != SavedGameRequestStatus.Success) return;
            PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (SavedGameRequestStatus readStatus, byte[] data) =>
            {
                // With forced false an empty save is not delivered; with forced true the target
                // receives an empty string.
                if (readStatus == SavedGameRequestStatus.Success && (forced || data.Length > 0))
                {
                    loadMsgGameObj.SendMessage(loadMsgMethod, Encoding.UTF8.GetString(data), SendMessageOptions.DontRequireReceiver);
                }
            });
        });
    }

    /// <summary>
    /// Signed-out calls return without saving or queuing anything.
    /// </summary>
    public void SaveData(int slotNum,string data)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        // The open callback reads this field when it runs, so it writes whatever the latest
        // SaveData call stored.
        saveDataStr = data;
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(SAVE_FILENAME + slotNum, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            if (status != SavedGameRequestStatus.Success) return;
            // The metadata update is empty and the commit result is ignored.
            PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, new SavedGameMetadataUpdate.Builder().Build(), Encoding.UTF8.GetBytes(saveDataStr), (SavedGameRequestStatus saveStatus, ISavedGameMetadata saved) => {});
        });
    }

    public void ShowAchievements()
    {
        if (provider == Provider.UNKNOWN) return;

        if (!Social.localUser.authenticated)
        {
            showAchievements = true;
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        else
        {
            Social.ShowAchievementsUI();
        }
    }

    static public void ReportAchievement(String id)
    {
        if (provider == Provider.UNKNOWN) return;

        if (!Social.localUser.authenticated)
        {
            return;
        }          
        // Other providers report 100 percent progress, so the achievement counts as complete; iOS
        // reports are skipped.
        if (provider != Provider.IOS)
        {
            Social.ReportProgress(id, 100.0, (bool success) => 
            {
            });
        }
    }

    public void ShowLeaderboards()
    {
        if (provider == Provider.UNKNOWN) return;

        if (!Social.localUser.authenticated)
        {
            showLeaderboards = true;
            Social.localUser.Authenticate(ProcessAuthentication);
            return;
        }
        
        // On iOS nothing is shown.
        switch (provider)
        {
            case Provider.IOS:
                break;

            default:
                Social.ShowLeaderboardUI();
                break;
        }
    }  

    public void ShowLeaderboard(string id)
    {
        if (provider == Provider.UNKNOWN) return;

        if (!Social.localUser.authenticated)
        {
            showLeaderboardId = id;
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        else 
        {
            ShowLeaderboardNow(id);
        }
    }

    /// <summary>
    /// Only GOOGLE opens a specific leaderboard; other providers do nothing.
    /// </summary>
    void ShowLeaderboardNow(String id)
    {
        switch (provider)
        {
            case Provider.GOOGLE:
                PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(id);
                PlayGamesPlatform.Instance.ShowLeaderboardUI();
                break;

            case Provider.IOS:
                break;
        }
    }  


    static public void ReportScore(String id, long val)
    {
        if (provider == Provider.UNKNOWN) return;

        if (!Social.localUser.authenticated)
        {
            return;
        }        
        // The result of the report is ignored.
        Social.ReportScore(val, id, (bool success) => {
        });
    }
}
