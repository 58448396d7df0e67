using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DeltaDNA;

/// <summary>
/// Shows Disco Ducks as call2Action view
/// </summary>
public class DiscoDucksAdManager : IMapViewPopup 
{
    private string DISCO_DUCKS_DECISION_POINT = "MapViewDiscoDucksAdAllowRequest";

    bool isInTargetSegment = false;
    float lastPopUpTime = 0.0f;

    bool isDiscoDucksInstalled = false;
    public bool showPlayDiscoDucks = true;

    public DiscoDucksAdManager()
    {
        // make sure game can show a popup on startup, but just once
        lastPopUpTime -= Director.ConfigurationManager.Config.DiscoDucks.PopupInterval;

        // The installed check is cached when the manager is built; installing the game later does
        // not change it until restart.
        isDiscoDucksInstalled = IsDiscoDucksInstalled("dk.tactile.discoducks");
        showPlayDiscoDucks = Director.ConfigurationManager.Config.DiscoDucks.Enabled;
    }

    public bool BlocksFlow { get { return true; } }
    public bool ShowedPopUp { get; set; }

    #region PopupPromo
    /// <summary>
    /// Determines whether this instance should show the popup.
    /// </summary>
    /// <returns><c>true</c> if this instance should show the popup view; otherwise, <c>false</c>.</returns>
    /// <param name="criteria">Map view.</param>
    public bool ShouldShowPopup(MapView criteria)
    {
        // All conditions must hold. isInTargetSegment stays false until the engagement reply
        // arrives with showDDAd.
        return Director.ConfigurationManager.Config.DiscoDucks.Enabled
          && Director.Levels.GetFarthestUnlockedLevelNr() >= Director.ConfigurationManager.Config.DiscoDucks.LevelNrRequiredForDDAd
          && (Time.realtimeSinceStartup > (lastPopUpTime + Director.ConfigurationManager.Config.DiscoDucks.PopupInterval))
          && !isDiscoDucksInstalled
          && isInTargetSegment;
    }

    /// <summary>
    /// Shows the popup and marks it as shown once it has been closed.
    /// </summary>
    public IEnumerator TryShowPopupMessage()
   {
        yield return ShowDiscoDucksAd();
        ShowedPopUp = true;
    }
    #endregion
    #region Call_2_Action Promo
    /// <summary>
    /// Determines whether the Disco Ducks button should be shown.
    /// </summary>
    public bool ShouldShowDiscoDucksButton
    {
        get
        {
            // The button appears only after the ad view has been shown at least once, because that
            // persisted flag must be set.
            return Director.ConfigurationManager.Config.DiscoDucks.Enabled
            && Director.Levels.GetFarthestUnlockedLevelNr() >= Director.ConfigurationManager.Config.DiscoDucks.LevelNrRequiredForDDAd
            && PersistedIsDiscoDucksAdAvailable
            && PersistedDiscoDucksAdViewShown
            && !isDiscoDucksInstalled
            && isInTargetSegment;
        }
    }

    /// <summary>
    /// Shows the Disco Ducks ad view and acts on the user's choice.
    /// </summary>
    public IEnumerator ShowDiscoDucksAd()
    {
        // The time is recorded before the view opens, so the interval counts from when the popup
        // was shown.
        PersistedDiscoDucksAdViewShown = true;
        lastPopUpTime = Time.realtimeSinceStartup;

        // Unlike the cached field, this checks again on each showing to choose between the install
        // and play labels.
        bool showAsPlay = IsDiscoDucksInstalled ("dk.tactile.discoducks");
            
        UIViewManager.UIViewState vs = Director.Views.ShowView<DiscoDucksAdView>(showAsPlay);
        
        yield return vs.WaitForClose();

        // Result 1 is the accept choice; any other result closes the popup without action.
        int choice = (int)vs.ClosingResult;

        if(choice == 1)
        {
            if (!IsDiscoDucksInstalled("dk.tactile.discoducks"))
            {
                SendToStore();
            }
            else
            {
                LaunchGame();
            }
        }
    }

    private void SendToStore()
    {
        string marketURL = "https://app.adjust.com/YOUR_TRACKER_TOKEN";

        if(!string.IsNullOrEmpty(marketURL))
        {
            Application.OpenURL(marketURL);
        }
    }

    private void LaunchGame()
    {
        string app = "dk.tactile.discoducks";

        // Send to id appstore or google play with android api
        ActivityAndroid.launchOtherApp(app);
    }

    #region Call2Action

    /// <summary>
    /// Requests whether the user is in the target segment for the ad.
    /// </summary>
    public void RequestIsInTargetSegment()
    {
        Singleton<DDNA>.Instance.RequestEngagement(DISCO_DUCKS_DECISION_POINT, null, (res, responseStr) =>
        {
            Dictionary<string, object> parametersDict = new Dictionary<string, object>();
            if(res != null && res.ContainsKey("parameters"))
            {
                parametersDict = (Dictionary<string, object>) res["parameters"];

                if(parametersDict.ContainsKey("showDDAd"))
                {
                    // Only the presence of the key counts, not its value. A reply without it never
                    // sets the flag back to false.
                    isInTargetSegment = true;
                }
            }
        });
    }
    #endregion
    #region Is Disco Ducks Ad Available
    private bool PersistedIsDiscoDucksAdAvailable
    {
        // Defaults to true when nothing is stored; no shown code ever writes it.
        get { return TactilePlayerPrefs.GetBool ("DiscoDucksAdManagerIsDiscoDucksAdAvailable", true); }
        set { TactilePlayerPrefs.SetBool ("DiscoDucksAdManagerIsDiscoDucksAdAvailable", value); }
    }
    #endregion

    #region Disco Ducks Ad View Shown
    private bool PersistedDiscoDucksAdViewShown
    {
        get { return TactilePlayerPrefs.GetBool ("DiscoDucksAdManagerDiscoDucksAdViewShown", false); }
        set { TactilePlayerPrefs.SetBool ("DiscoDucksAdManagerDiscoDucksAdViewShown", value); }
    }
    #endregion

    #region isDiscoDucksInstalled
    /// <summary>
    /// Determines whether this instance is discoducks installed the specified packageName.
    /// </summary>
    /// <returns><c>true</c> if this instance is discoducks installed the specified packageName; otherwise, <c>false</c>.</returns>
    /// <param name="packageName">Package name.</param>
    private bool IsDiscoDucksInstalled(string packageName)
    {
        return ActivityAndroid.isPackageInstalled (packageName);
    }
    #endregion
	#endregion
}
