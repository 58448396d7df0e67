/*
 * Lists jukebox songs, downloads a song's audio bundle when its tracks are not yet available, and
 * plays it with singing babees, a pulsing jukebox and floating notes. Control runs through the
 * `fiber` field. ShowJukeboxListCr opens the list view, and a returned song id leads into
 * TryPlayTrack, which may wait on Director.JukeboxManager before handing over to PlayTrack, which
 * ends by reopening the list. Download state is shared between these coroutines and the UI
 * callbacks through downloadList, playSongAfterDownload, canCloseDownloadBar and
 * hasMinTimeForDownloadPassed. The FinishedDownloadingSong handler is attached in ViewDidAppear
 * and detached in ViewWillDisappear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JukeboxView : UIView
{
    public UITextureQuad background;
    public GameObject backgroundJukebox;
    public ParticleSystem floatingNotes;
    public ProgressBar downloadStatusBar;
    public GameObject downloadProgressBar;
    public UILabel downloadWaitMessage;
    public GameObject activeTrackBar;
    public Transform anchorActiveTrackIn;
    public Transform anchorActiveTrackOut;
    public UILabel activeTrackBand;
    public UILabel activeTrackSong;
    public SingingBabees babees;
    public bool orderSongsDescending;

    /// <summary>
    /// Filled in Initialize with each entry and its persisted state, then handed to the list view
    /// each time it is shown.
    /// </summary>
    private Dictionary<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData> songList = new Dictionary<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData>();
    /// <summary>
    /// Set from the first view parameter; when non-empty, ViewDidAppear skips the list and tries to
    /// play this song straight away.
    /// </summary>
    private string songToPlayAutomatically = string.Empty;
    /// <summary>
    /// The id last chosen in the list view, passed back to the list when it reopens.
    /// </summary>
    private string lastPlayedSongId = string.Empty;
    private UIViewManager.UIViewState jukeboxListCloseResult;

    private bool playingSong;
    private bool showingListView;
    private bool songDidPlay;
    private bool showingErrorMessage;
    private bool hasMinTimeForDownloadPassed;

    private Fibers.Fiber fiber = new Fibers.Fiber();
    private Fibers.Fiber animationFiber = new Fibers.Fiber();

    private string viewNameForAnalytics = string.Empty;

    /// <summary>
    /// Song ids waiting for download; index 0 is the one TryPlayTrack starts next. Ids leave the
    /// list when the manager reports a finished download, or when their bundle is not available.
    /// </summary>
    private List<string> downloadList = new List<string>();
    private List<string> downloadWaitMessages = new List<string>();

    /// <summary>
    /// Seconds the download bar stays up at least before playback, counted from when the bar has
    /// slid in.
    /// </summary>
    private float minWaitTimeForDownload = 2.0f;
    /// <summary>
    /// Cleared when the user dismisses the download bar, so a finished download does not start
    /// playback; reset to true on each attempt that needs its tracks fetched.
    /// </summary>
    private bool playSongAfterDownload = true;
    /// <summary>
    /// Set false once a finished download is committed to playing, after which HideDownloadBar does
    /// nothing.
    /// </summary>
    private bool canCloseDownloadBar = true;

    protected override void ViewLoad(object[] parameters)
    {
		// Fills songList and loads the background textures before the parameters are read.
		Initialize();

		// The pulse stays off until Animate turns it on for a playing song.
		backgroundJukebox.GetComponentInChildren<ScalePulsator>().enabled = false;

		if (parameters.Length > 0)
        {
			// The first parameter must be a string song id; the cast throws for any other type.
			songToPlayAutomatically = (string) parameters[0];
        }

        viewNameForAnalytics = "JukeboxView";
        Director.Analytics.LogViewShown(viewNameForAnalytics);

        // TryPlayTrack shows one of these at random while a song downloads.
        downloadWaitMessages.Add(L.Get("Even bees have slow internet"));
        downloadWaitMessages.Add(L.Get("Hugs and kisses are waiting"));
        downloadWaitMessages.Add(L.Get("Patience is a virtue"));
        downloadWaitMessages.Add(L.Get("Bee shaking tunes"));

        // Hidden until TryPlayTrack finds a song that must be fetched.
        downloadStatusBar.gameObject.SetActive(false);
    }

    protected override void ViewDidAppear()
    {
        // Was the user in the middle of downloading a song, and then quit the application?
        if (Director.JukeboxManager.IsDownloadingSong)
        {
            // Putting the active download at the front keeps downloadList[0] equal to the song
            // being fetched, which TryPlayTrack compares against.
            downloadList.Insert(0, Director.JukeboxManager.SongBeingDownloaded);
        }

		//Did user arrive here by clicking on New and wants to auto-play song?
		if (!string.IsNullOrEmpty(songToPlayAutomatically))
        { 
			// Uses the fiber created with the field, whereas ShowJukeboxList replaces it with a
			// new one.
			fiber.Start(TryPlayTrack(songToPlayAutomatically));
        }
		else
        { // Did user enter the Jukebox section?
			ShowJukeboxList();
        }

        // Keeps downloadList in step with downloads the manager finishes.
        Director.JukeboxManager.FinishedDownloadingSong += RemoveSongFromDownloadList;
    }

    protected override void ViewWillDisappear()
    {
        activeTrackBar.SetActive(false);

        // Reports whether any song played during this visit.
        Director.Analytics.LogViewClosed(viewNameForAnalytics, !songDidPlay ? "didNotPlay" : "didPlay", string.Empty);

        Director.JukeboxManager.FinishedDownloadingSong -= RemoveSongFromDownloadList;
    }

    private void OnDestroy()
    {
        // Stops whichever list, download or play sequence is still running when the object is
        // destroyed.
        fiber.Terminate();
        animationFiber.Terminate();
    }

    private void ShowJukeboxList()
    {
        // Each call assigns a new fiber, so later Terminate calls reach only the newest sequence.
        fiber = new Fibers.Fiber();
        fiber.Start(ShowJukeboxListCr());
    }

    private void Update()
    {
        // Back first stops a playing song, which lets Animate end and the list reopen; otherwise
        // it leaves the list for the map, and clearing showingListView stops a second press from
        // switching twice.
        if (UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            if (playingSong)
            {
                StopTrack();
            }
            else if (showingListView)
            {
                showingListView = false;
                Director.Views.FadeAndSwitchView<MapView>();
            }
        }

        // Update progress bar if loading song
        if (Director.JukeboxManager.IsDownloadingSong)
        {
            // Polled each frame, and it shows whichever song the manager is fetching.
            downloadStatusBar.Progress = Director.JukeboxManager.DownloadProgress;
        }
    }

    private IEnumerator ShowJukeboxListCr()
    {
        var vs = Director.Views.ShowView<JukeboxListView>(songList, lastPlayedSongId);
        showingListView = true;
        yield return vs.WaitForClose();
        var result = (string)vs.ClosingResult;

        // "0" is the list's result for leaving; any other string is taken as a song id.
        if (result == "0")
        {
            Director.Views.FadeAndSwitchView<MapView>();
        }
        else
        {
            lastPlayedSongId = result;
            showingListView = false;
            // An actual song Id has been returned, prepare to play this track.
            yield return TryPlayTrack(result);
        }
    }

    private void Initialize()
    {
        List<JukeboxEntry> songs = Director.JukeboxSongs.entries;

		if(orderSongsDescending)
        {
			// Sort works in place on Director.JukeboxSongs.entries, so the shared list keeps this
			// order afterwards.
			songs.Sort((x, y) => { return x.SortByLevelDescending(x, y); });
        }
		else
        {
			songs.Sort ((x, y) => { return x.SortByLevelAscending(x, y); });
        }

        foreach (JukeboxEntry entry in songs)
        {
            // The indexer throws KeyNotFoundException if the persisted state has no item for an
            // entry's songId, and Add throws on a repeated entry.
            songList.Add(entry, Director.UserSettingsManager.JukeboxDatabaseState.JukeboxItems[entry.songId]);
        }

        background.SetTexture(Resources.Load<Texture2D>("Intro/IntroBackground"));
        backgroundJukebox.GetComponentInChildren<UITextureQuad>().SetTexture(Resources.Load<Texture2D>("Jukebox/Jukebox_Jukebox"));
    }

    private IEnumerator TryPlayTrack(string songId)
    {
        // Safety check if app permits song select to be skipped
        if (string.IsNullOrEmpty(songId))
        {
            // An empty id plays nothing and reopens the list.
            ShowJukeboxList();

            yield break;
        }

        // Resets the per-attempt message, error flag and dismiss permission.
        downloadWaitMessage.text = string.Empty;
        showingErrorMessage = false;
        canCloseDownloadBar = true;

        // Check audio bundles within game bundles, included in a release download
        MultiTrack track = Director.JukeboxSongs.GetMultiTracks().Find(t => t.Id == songId);

        if (track == null)
        {
            playSongAfterDownload = true;
            hasMinTimeForDownloadPassed = false;

            downloadStatusBar.Progress = 0f;

            bool downloadSong = false;
            // Every entry is checked, so with repeated ids the last match decides; no match leaves
            // downloadSong false and takes the wait-for-sound-bundle branch.
            foreach (KeyValuePair<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData> song in songList)
            {
                if (song.Key.songId == songId)
                {
                    downloadSong = song.Key.downloadIndividually;
                }
            }

            downloadProgressBar.SetActive(false);

            if (downloadSong)
            {
                // Integer Random.Range excludes the upper bound, so with the four messages it
                // picks an index from 0 to 3.
                string messageToShow = downloadWaitMessages[Random.Range(0, downloadWaitMessages.Count)];
                downloadWaitMessage.text = messageToShow;

                // Check if user still has this Asset Bundle in queue or they aren't re-entering
                // while the game is downloading this Asset Bundle.
                if (!downloadList.Contains(songId))
                {
                    // The check prevents a second copy when ViewDidAppear already queued the song
                    // that was downloading.
                    downloadList.Add(songId);
                }

                Dictionary<string, AssetBundleManagerBase.AssetBundleInfo> availableAssetBundles = Director.AssetBundleManager.AvailableAssetBundles;
                // With no bundle info for the id, the song is dropped from the queue, a message
                // box is shown and the list reopens; showingErrorMessage marks that this attempt
                // already showed its error.
                if (!availableAssetBundles.ContainsKey(songId))
                { 
					showingErrorMessage = true;
					downloadList.Remove(songId);
		            UIViewManager.UIViewState vs = Director.Views.ShowView<MessageBoxView>(L.Get("Sorry"), L.Get("Could not download song. Please try again later."), L.Get("Ok"));
		            yield return vs.WaitForClose();
	
					ShowJukeboxList();
					
					yield break;
                }
				
				string url = availableAssetBundles[songId].URL;

                // Check if loaded audio bundle is cached
                if (!Caching.IsVersionCached(url, 0))
                {
                    downloadStatusBar.gameObject.SetActive(true);
                    yield return AnimateStatusBarIn(downloadStatusBar.gameObject);

                    // After minWaitTimeForDownload seconds (2 by default)
                    // hasMinTimeForDownloadPassed becomes true.
                    Invoke("SetWaitedMinTimeForDownload", minWaitTimeForDownload);
                }
                else
                {
                    hasMinTimeForDownloadPassed = true;
                }

                if (Director.JukeboxManager.IsDownloadingSong)
                {
                    //
                    // We are in progress of downloading another song..
                    //

                    if (songId == downloadList[0])
                    {
                        // The progress bar is shown only if the download already running is this
                        // song.
                        downloadProgressBar.SetActive(true);
                    }

                    while (Director.JukeboxManager.IsDownloadingSong)
                    {
                        yield return null;
                    }
                }

                //
                // We are not currently trying to download a song. Check the list and download if anything's there.
                //
                if (Director.JukeboxManager.IsDownloadingSong == false)
                {
                    downloadStatusBar.Progress = 0f;
                    // The bar starts from zero for the next download.
                    downloadProgressBar.SetActive(true);

                    if (downloadList.Count > 0)
                    {
                        // Starts the head of downloadList, which need not be songId; with an empty
                        // queue nothing starts, the wait below ends at once and DownloadError
                        // decides the outcome.
                        Director.JukeboxManager.DownloadSong(downloadList[0]);
                    }

                    while (Director.JukeboxManager.IsDownloadingSong)
                    {
                        yield return null;
                    }

                    // Download is done.

                    if (string.IsNullOrEmpty(Director.JukeboxManager.DownloadError))
                    {
                        if (playSongAfterDownload)
                        {
                            // Once playback is committed the bar can no longer be dismissed.
                            canCloseDownloadBar = false;

                            // If the download took 0.5 s, playback still waits until the 2 s timer
                            // has fired.
                            while (!hasMinTimeForDownloadPassed)
                            {
                                yield return null;
                            }

                            yield return AnimateStatusBarOut(downloadStatusBar.gameObject);
                            yield return PlayTrack(songId);
                        }
                    }
                    else
                    {
                        // After the user dismissed the bar, playSongAfterDownload is false and the
                        // bar is not animated out again.
                        if (playSongAfterDownload)
                        {
                            yield return AnimateStatusBarOut(downloadStatusBar.gameObject);
                        }

                        // Shows at most one error box for this attempt.
                        if (!showingErrorMessage)
                        {
                            showingErrorMessage = true;
                            UIViewManager.UIViewState vs = Director.Views.ShowView<MessageBoxView>(L.Get("Sorry"), L.Get("Could not download song. Please try again later."), L.Get("Ok"));
                            yield return vs.WaitForClose();
                        }

                        ShowJukeboxList();
                    }
                }
            }
            else
            {
                // Unable to select new song while our current jukeboxitem track is being loaded.
                downloadStatusBar.gameObject.SetActive(true);
                // For a song not fetched on its own, the coroutine shows the bar and waits until
                // the shared sound bundle reports it has loaded, keeping the same minimum wait.
                yield return AnimateStatusBarIn(downloadStatusBar.gameObject);

                Invoke("SetWaitedMinTimeForDownload", minWaitTimeForDownload);

                while (!Director.JukeboxSongs.HasSoundBundleLoaded)
                {
                    yield return null;
                }

                if (playSongAfterDownload)
                {
                    canCloseDownloadBar = false;

                    while (!hasMinTimeForDownloadPassed)
                    {
                        yield return null;
                    }

                    yield return AnimateStatusBarOut(downloadStatusBar.gameObject);
                    yield return PlayTrack(songId);
                }
            }
        }
        else
        {
            // The tracks are already present, so the song plays at once.
            yield return PlayTrack(songId);
        }
    }

    private IEnumerator PlayTrack(string songId)
    {
        // If the track is still missing, nothing plays and the list reopens.
        MultiTrack track = Director.JukeboxSongs.GetMultiTracks().Find(t => t.Id == songId);

        if (track != null)
        {
            foreach (KeyValuePair<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData> song in songList)
            {
                if (song.Key.songId == songId)
                {
                    // The song is marked as listened before playback starts.
                    Director.JukeboxManager.SetSongToListened(songId);

                    babees.SetMultiTrack(track);
                    // An empty band or song name leaves the label's previous text in place.
                    activeTrackBand.text = string.IsNullOrEmpty(song.Key.songBand) ? activeTrackBand.text : song.Key.songBand;
                    activeTrackSong.text = string.IsNullOrEmpty(song.Key.songName) ? activeTrackSong.text : song.Key.songName;

                    Director.Analytics.LogJukeBoxTrackPlayed(activeTrackSong.text);


                    // Upbeat up (fast speed) & down (slow speed) pulsing effect on background jukebox image.
                    var pulsator = backgroundJukebox.GetComponentInChildren<ScalePulsator>();
                    // The track's frequency and bounce values set the background pulse speed and
                    // the scale along each axis.
                    pulsator.speed = track.frequency;
                    pulsator.scaleInfluence.x = track.jukeboxBounceX;
                    pulsator.scaleInfluence.y = track.jukeboxBounceY;

                    // playingSong lets Back stop the track; songDidPlay feeds the analytics sent
                    // when the view closes.
                    playingSong = true;
                    songDidPlay = true;

                    // Show Babees dancing and singing until the song ends, then hide the track bar
                    yield return AnimateStatusBarIn(activeTrackBar);
                    // Returns only when no babee sings, either at the song's end or after
                    // StopTrack.
                    yield return Animate();
                    yield return AnimateStatusBarOut(activeTrackBar);
                }
            }
        }
        // Reached after playback, or when songId has no track.
        ShowJukeboxList();
    }

    private IEnumerator AnimateStatusBarIn(GameObject bar)
    {
        bar.SetActive(true);

        // Runs both animations in parallel: y moves from the out anchor to the in anchor as the
        // curve value f goes from 0 to 1, while the scale eases from a squashed (1.3, 0.7) back to
        // one.
        yield return FiberHelper.RunParallel(new[] {
            FiberAnimation.Animate(0f
                , Director.CurvesDatabase.viewSlideOut,
                f => { bar.transform.localPosition = new Vector3(bar.transform.localPosition.x, Mathf.Lerp(anchorActiveTrackOut.position.y, anchorActiveTrackIn.position.y, f), bar.transform.localPosition.z); }),
			FiberAnimation.ScaleTransform(bar.transform, new Vector3(1.3f, 0.7f, 1), Vector3.one, Director.CurvesDatabase.wobblyButtonPress, 0f)});
    }

    private IEnumerator AnimateStatusBarOut(GameObject bar)
    {
        // The same animations with the anchors swapped; the bar is deactivated only after both
        // finish.
        yield return FiberHelper.RunParallel(new[] {
            FiberAnimation.Animate(0f
                , Director.CurvesDatabase.viewSlideOut,
                f => { bar.transform.localPosition = new Vector3(bar.transform.localPosition.x, Mathf.Lerp(anchorActiveTrackIn.position.y, anchorActiveTrackOut.position.y, f), bar.transform.localPosition.z); }),
            FiberAnimation.ScaleTransform(bar.transform, new Vector3(1.3f, 0.7f, 1), Vector3.one, Director.CurvesDatabase.wobblyButtonPress, 0f)});

        bar.SetActive(false);
    }

    private IEnumerator Animate()
    {
        // Mutes the menu music, which is restored once the singing ends.
        Director.SetMusic(null); //< Mute menu music

        floatingNotes.Play();

        backgroundJukebox.GetComponentInChildren<ScalePulsator>().enabled = true;
        babees.StartSinging();

        // Polled each frame until every babee has stopped.
        while (babees.AnySinging())
        {
            yield return null;
        }

		backgroundJukebox.GetComponentInChildren<ScalePulsator> ().enabled = false;
		// Cleared here, so Back after the song ends takes the list branch.
		playingSong = false;

        Director.SetMusic(Director.Sounds.menuMusic);

        floatingNotes.Stop();
    }

    private void StopButtonClicked(UIEvent e)
    {
        StopTrack();
    }

    private void StopTrack()
    {
        // Only stops the singers; the loop in Animate then ends and its cleanup runs as usual.
        babees.StopSinging();
    }

    private void HideDownloadBar(UIEvent e)
    {
        // Ignored once a finished download is committed to playing.
        if (!canCloseDownloadBar)
        {
            return;
        }

        playSongAfterDownload = false;

        // Runs on animationFiber so it survives when fiber is terminated; the bar is the parent of
        // the clicked button.
        animationFiber.Start(HideDownloadBarCr(e.sender.transform.parent.gameObject));
    }

    private IEnumerator HideDownloadBarCr(GameObject bar)
    {
        yield return AnimateStatusBarOut(bar);

        // Ends the TryPlayTrack sequence before the list starts on a new fiber.
        fiber.Terminate();
        ShowJukeboxList();
    }

    private void RemoveSongFromDownloadList(string songId)
    {
        // Remove does nothing when the id is not in the list.
        downloadList.Remove(songId);
    }

    private void SetWaitedMinTimeForDownload()
    {
        // Called by name through Invoke, so renaming it breaks those string calls.
        hasMinTimeForDownloadPassed = true;
    }

    protected override void ScreenSizeChanged()
    {
        if (downloadStatusBar.gameObject.activeInHierarchy)
        {
            // Puts a visible bar back on the in anchor after a resize.
            downloadStatusBar.transform.position = anchorActiveTrackIn.position;
        }

        if (activeTrackBar.gameObject.activeInHierarchy)
        {
            activeTrackBar.transform.position = anchorActiveTrackIn.position;
        }
    }
}
