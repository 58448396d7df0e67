/*
 * Tracks which jukebox songs the player has unlocked, listened to and earned bonus stars toward,
 * celebrates new unlocks in a popup, and downloads song bundles. Per-song state lives in
 * Director.UserSettingsManager.JukeboxDatabaseState, keyed by song id; methods read that state,
 * change one entry and assign the state back. CheckForNewUnlocks fills songsToBeShown, which makes
 * ShouldShowPopup true, and TryShowPopupMessage then celebrates one song and empties the queue.
 * DownloadSong runs at most one download fiber at a time and raises FinishedDownloadingSong once
 * the bundle request ends, unless the song was not in the available bundles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fibers;

public class JukeboxManager : IMapViewPopup
{
    public delegate void FinishedDownloadingSongEvent(string songId);
    /// <summary>
    /// Raised at the end of DownloadSongCr with the id of the song that was requested, whether or
    /// not the download produced an error.
    /// </summary>
    public event FinishedDownloadingSongEvent FinishedDownloadingSong;

    #region IMapViewPopup Implementation
    public bool BlocksFlow { get {return true;} }
    public bool ShowedPopUp { get; set; }
    #endregion

    /// <summary>
    /// Song id to song name for songs unlocked by CheckForNewUnlocks whose celebration has not been
    /// shown yet; emptied by ShowJukeboxNotificationAndWait.
    /// </summary>
    private Dictionary<string, string> songsToBeShown = new Dictionary<string, string>();


    #region MonoBehaviour-esque functions
    public JukeboxManager()
    {
        // Runs AddDefaultTracksToActiveList on the fiber pool, so the constructor returns before
        // the default tracks are added.
        FiberCtrl.Pool.Run(AddDefaultTracksToActiveList(), false);
    }
    #endregion

    #region Public API

    /// <summary>
    /// The map view argument is ignored; a popup is wanted only while at least one unlocked song is
    /// waiting in songsToBeShown.
    /// </summary>
    public bool ShouldShowPopup(MapView criteria)
    {
        return HasANewSongBeenUnlocked;
    }
    
    public IEnumerator TryShowPopupMessage()
    {
        yield return ShowJukeboxNotificationAndWait();
        // Set only after the celebration coroutine has finished.
        ShowedPopUp = true;
    }
    
    private bool HasANewSongBeenUnlocked { get { return songsToBeShown.Count > 0; } }

    /// <summary>
    /// Songs with no persisted entry are not counted, since only entries in JukeboxItems are
    /// checked.
    /// </summary>
    public int SongsNotListenedTo
    {
        get {
            int count = 0;
            foreach (KeyValuePair<string, JukeboxDatabase.PersistedJukeboxData> item in Director.UserSettingsManager.JukeboxDatabaseState.JukeboxItems )
            {
                if (item.Value.unlocked && !item.Value.listened)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Returns the bonus stars of the first locked song with a positive bonus in the dictionary's
    /// enumeration order, or 0 when none exists. For example, a locked entry holding 3 bonus stars
    /// yields 3.
    /// </summary>
    public int ExtraStars {
        get {
            int count = 0;
            JukeboxDatabase.PersistedJukeboxData lockedSongWithBonusStars = null;
            
            foreach (KeyValuePair<string, JukeboxDatabase.PersistedJukeboxData> item in Director.UserSettingsManager.JukeboxDatabaseState.JukeboxItems )
            {
                if (item.Value.bonusStars > 0 && !item.Value.unlocked)
                {
                    lockedSongWithBonusStars = item.Value;
                    break;
                }
            }

            if (lockedSongWithBonusStars != null)
            {
                count = lockedSongWithBonusStars.bonusStars;
            }

            return count;
        }
    }
    
    #endregion
    
    #region Notification Popup behaviour
    private IEnumerator ShowJukeboxNotificationAndWait()
    {
        string songBand = string.Empty;
        string songName = string.Empty;
        string songId = string.Empty;
        
        // Only the first pair enumerated is used, because songName is set once; any other queued
        // songs are removed by the Clear below without a celebration of their own.
        foreach(KeyValuePair<string, string> songItem in songsToBeShown)
        {
            if(string.IsNullOrEmpty(songName))
            {
                songName = songItem.Value;
                songId = songItem.Key;
                // The band is looked up by song id in the song list, because songsToBeShown stores
                // only ids and names.
                songBand = Director.JukeboxSongs.entries.Find( (e) => e.songId == songId ).songBand;
            }
        }
        
        songsToBeShown.Clear();
        
        // One "Disk" reward is queued before the Song celebration is shown, and the coroutine
        // waits until that view finishes.
        Director.CelebrationManager.AddRewardForCelebration( "Disk", 1 );
        yield return Director.CelebrationManager.ShowCelebrationViewCr( RewardType.Song, false, songId, songBand, songName );

        // Opens the jukebox on the unlocked song only when no JukeboxView is already open.
        if( Director.Views.FindView<JukeboxView>() == null)
        {
            Director.Views.FadeAndSwitchView<JukeboxView>(songId);
        }
    }
    #endregion
  
    #region Unlock methods
    /// <summary>
    /// For each song in list order: make sure a state entry exists, then, if it is locked, add the
    /// stars earned in its level range to its bonus stars and unlock it when the total reaches
    /// requiredStars. Example: 12 level stars plus 3 bonus stars against requiredStars 15 unlocks
    /// it. Unlocking right after queueing means later calls skip the song, so it is never added to
    /// songsToBeShown twice.
    /// </summary>
    public void CheckForNewUnlocks()
    {
        for (int i = 0; i < Director.JukeboxSongs.entries.Count; i++)
        {
            CreateDefaultState(Director.JukeboxSongs.entries[i].songId);

            if (!IsJukeboxSongUnlocked(Director.JukeboxSongs.entries[i].songId))
            {
                int totalStars = Director.Levels.GetNumberOfStarsInLevels(Director.JukeboxSongs.entries[i].minLevelNumber, Director.JukeboxSongs.entries[i].maxLevelNumber);
                
                JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;
                if (totalStars + persistedData.JukeboxItems[Director.JukeboxSongs.entries[i].songId].bonusStars >= Director.JukeboxSongs.entries[i].requiredStars)
                {
                    songsToBeShown.Add(Director.JukeboxSongs.entries[i].songId, Director.JukeboxSongs.entries[i].songName);
                    UnlockJukeboxSong(Director.JukeboxSongs.entries[i].songId);
                }
            }
        }
    }
    
    public int GetNumberOfUnlockedSongs()
    {
        int numberOfSongs = 0;
        for (int i = 0; i < Director.JukeboxSongs.entries.Count; i++)
        {
            if (IsJukeboxSongUnlocked(Director.JukeboxSongs.entries[i].songId))
            {
                ++numberOfSongs;
            }
        }
        
        return numberOfSongs;
    }
    
    /// <summary>
    /// Gives the whole amount to the first locked song in list order and stops there; when every
    /// song is unlocked, nothing changes, though the state is still assigned back.
    /// </summary>
    public void AddBonusStars(int amount)
    {
        JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;

        for (int i = 0; i < Director.JukeboxSongs.entries.Count; i++)
        {
            CreateDefaultState(Director.JukeboxSongs.entries[i].songId);

            if (!IsJukeboxSongUnlocked(Director.JukeboxSongs.entries[i].songId))
            {
                persistedData.JukeboxItems[Director.JukeboxSongs.entries[i].songId].bonusStars += amount;
                break;
            }
        }
        
        Director.UserSettingsManager.JukeboxDatabaseState = persistedData;
    }
    
    /// <summary>
    /// Adds a zeroed, locked entry only when the id is missing; existing progress is left as it is.
    /// </summary>
    private void CreateDefaultState(string id)
    {
        JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;
        
        if (!persistedData.JukeboxItems.ContainsKey(id))
        {
            persistedData.JukeboxItems[id] = new JukeboxDatabase.PersistedJukeboxData();
            persistedData.JukeboxItems[id].unlocked = false;
            persistedData.JukeboxItems[id].listened = false;
            persistedData.JukeboxItems[id].bonusStars = 0;
            persistedData.JukeboxItems[id].animatedStars = 0;
        }
    }
    
    private void UnlockJukeboxSong(string id)
    {
        JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;
        persistedData.JukeboxItems[id].unlocked = true;
        // On unlock, animatedStars takes the song's current bonusStars.
        persistedData.JukeboxItems[id].animatedStars = persistedData.JukeboxItems[id].bonusStars;
        
        Director.UserSettingsManager.JukeboxDatabaseState = persistedData;
    }
    
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException if the id has no state entry yet; the
    /// same applies to SetAnimatedBonusStarsToSong.
    /// </summary>
    public void SetSongToListened(string id)
    {
        JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;
        persistedData.JukeboxItems[id].listened = true;
        Director.UserSettingsManager.JukeboxDatabaseState = persistedData;
    }

    public void SetAnimatedBonusStarsToSong(string id, int amount)
    {
        JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;
        persistedData.JukeboxItems[id].animatedStars = amount;
        Director.UserSettingsManager.JukeboxDatabaseState = persistedData;
    }

    /// <summary>
    /// A song with no state entry counts as locked.
    /// </summary>
    private bool IsJukeboxSongUnlocked(string id)
    {
        JukeboxDatabase.PersistableState persistedData = Director.UserSettingsManager.JukeboxDatabaseState;
        return persistedData.JukeboxItems.ContainsKey(id) && persistedData.JukeboxItems[id].unlocked;
    }

    #endregion

    private IEnumerator AddDefaultTracksToActiveList()
    {
        // Waits via FiberHelper.Wait(2) before reading Director.JukeboxSongs, then adds each
        // default track that is missing from the active list, so tracks already present are not
        // duplicated.
        yield return FiberHelper.Wait(2);
        
        foreach (MultiTrack track in Director.JukeboxSongs.defaultMultiTracks)
        {
            if (!Director.JukeboxSongs.GetMultiTracks().Contains(track))
            {
                Director.JukeboxSongs.AddMultiTrack(track);
            }
        }
    }

    #region Download Song Management
    private WWW downloader;
    public bool IsDownloadingSong { get; private set; }
    /// <summary>
    /// Reports progress only while a download is active, unfinished and error-free; in every other
    /// case it returns 0.
    /// </summary>
    public float DownloadProgress
    {
        get
        {
            if (downloader != null && !downloader.isDone && (string.IsNullOrEmpty(downloader.error)) && IsDownloadingSong)
            {
                return downloader.progress;
            }

            return 0f;
        }
    }
    public string SongBeingDownloaded { get; private set; }
    public string DownloadError { get; private set; }

    /// <summary>
    /// DownloadSong starts a download only when this fiber has terminated, so calls made while a
    /// download runs are ignored.
    /// </summary>
    private Fiber downloadFiber = new Fiber();

    public void DownloadSong(string songId)
    {
        if (downloadFiber.IsTerminated)
        {
            downloadFiber.Start(DownloadSongCr(songId));
        }
    }

	private IEnumerator DownloadSongCr(string songId)
    {
        // Clears the previous error so that a successful download leaves DownloadError empty.
        DownloadError = string.Empty;
        Dictionary<string, AssetBundleManagerBase.AssetBundleInfo> availableAssetBundles = Director.AssetBundleManager.AvailableAssetBundles;
        if(!availableAssetBundles.ContainsKey(songId))
        {
            DownloadError = "Song is not available for download at this time";
            yield break;
        }

        string url = availableAssetBundles[songId].URL;
        
        // LoadFromCacheOrDownload with version 0 reuses a bundle already cached under that version
        // instead of downloading it again, and the using block disposes the request when it ends.
        using (downloader =  WWW.LoadFromCacheOrDownload(url, 0))
        {
            IsDownloadingSong = true;
            SongBeingDownloaded = songId;

            yield return downloader;
            
            // The request's error is copied even when it is null or empty, so callers read the
            // outcome from DownloadError.
            DownloadError = downloader.error;
            
            if(string.IsNullOrEmpty(downloader.error))
            {
                if(downloader.assetBundle != null)
                {
                    // The bundle's main asset is cast to MultiTrack and added to the song list
                    // only if that track is not already there.
                    MultiTrack track = (MultiTrack) downloader.assetBundle.mainAsset;
                    if (!Director.JukeboxSongs.GetMultiTracks().Contains(track))
                    {
                        Director.JukeboxSongs.AddMultiTrack(track);
                    }

                    // Unload the assetBundle but keep its loaded assets, since the multiTrack is still needed. Unloading them would also unload the scriptable object
                    downloader.assetBundle.Unload(false);
                }
            }
        }
        
        // SongBeingDownloaded is still set at this point and is reset only afterwards, so handlers
        // receive the requested id.
        if (FinishedDownloadingSong != null)
        {
            FinishedDownloadingSong(SongBeingDownloaded);
        }
        
        IsDownloadingSong = false;
        SongBeingDownloaded = string.Empty;
    }
    #endregion
}
