/*
 * Loads character prefabs and their face sprites from asset bundles one at a time and hands them
 * to CharacterUIManager by character id. Start waits until the manager has all character data,
 * initializes AssetBundleManager with the manager's bundle URL, then runs the loader coroutine;
 * addAssetInfoToLoad queues more requests and starts the loader if it is idle. The queue holds
 * pending work, and the dictionary keeps one request per id so restartDownloadingAll can rebuild
 * the queue after a resume, a load running over 30 seconds, a missing manifest or a failed load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using NordaVel.Game;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LoadAssets : MonoBehaviour
{
    public const string AssetBundlesOutputPath = "/AssetBundles/";
    private bool isLoadingInProgress = false;
    private bool isStartCalled = false;
    /// <summary>
    /// Handle to the running loader so restartDownloadingAll can stop it before starting over.
    /// </summary>
    private Coroutine loaderRoutine;

    /// <summary>
    /// One load request: bundle and asset names plus the character id that the loaded assets are
    /// stored under.
    /// </summary>
    public struct CharacterDataBundle
    {
        public CharacterDataBundle (string bundleName, string assetName, int id_)
        {
            this.m_bundleName = bundleName;
            this.m_assetName = assetName;
            this.m_charId = id_;
        }
        public string m_bundleName;
        public string m_assetName;
        public int m_charId;
    }

    private Queue<CharacterDataBundle> loadAssetQueue;
    /// <summary>
    /// Keyed by character id and never emptied, so every restart re-enqueues each character ever
    /// requested.
    /// </summary>
    private Dictionary<int, CharacterDataBundle> allAssetDictionary;
    WaitForFixedUpdate waitForAllCharacter = new WaitForFixedUpdate( );
    /// <summary>
    /// Set true in Start and kept true only while each bundle checked so far is cached at its
    /// manifest hash; once one is not, it stays false and checking stops.
    /// </summary>
    public bool isCacheAvialable { get; private set; } = false;
    //these is use to track that bundle is loading and not completing for 30 sec
    float loadingTimer = 0;

    void OnApplicationPause ( bool pauseStatus )
    {
        // Before initialization finishes there is nothing to restart.
        if ( !isStartCalled )
        {
            return;
        }
        if ( !pauseStatus )
        {
            restartDownloadingAll ( );
        }
    }

    void restartDownloadingAll ( )
    {
        // Because && binds tighter than ||, this restarts when the UI manager exists and still
        // lacks prefabs, or when any bundle download is pending.
        if ( CharacterUIManager.Instance != null && !CharacterUIManager.Instance.IsAllPrefabLoaded ( ) || AssetBundleManager.isAnyDownloadInProgress ( ) )
        {
            AssetBundleManager.clearAll ( );
            // Lowering isStartCalled keeps addAssetInfoToLoad from starting a loader until Start
            // has reinitialized the manager.
            isStartCalled = false;

            if ( loaderRoutine != null )
            {
                StopCoroutine ( loaderRoutine );
                loaderRoutine = null;
            }
            isLoadingInProgress = false;
            loadAssetQueue.Clear ( );

            // Rebuilds the queue with one entry per character id, so duplicate requests queued
            // earlier collapse into one.
            foreach ( KeyValuePair<int, CharacterDataBundle> Items in allAssetDictionary )
            {
                loadAssetQueue.Enqueue ( Items.Value );
            }
            // Start runs again: it waits for data, reinitializes, sets isStartCalled and launches
            // a new loader.
            StartCoroutine ( Start ( ) );
        }
    }

    void Update ( )
    {
        if ( isStartCalled && isLoadingInProgress )
        {
            // The timer is reset to 0 before each asset load, so this fires when a single load
            // passes 30 seconds of frame time.
            if ( loadingTimer > 30 )
            {
                restartDownloadingAll ( );
                loadingTimer = 0;
            }
            else
            {
                loadingTimer += Time.deltaTime;
            }
        }
    }

    //this has to be use to space between other character which are fetch from server fetch
    //if not done bundle will return empty as dispose bundle is called
    IEnumerator Start ( )
    {
        isCacheAvialable = true;
        while ( CharacterUIManager.Instance == null || !CharacterUIManager.Instance.IsAllDataReceived ( ) )
        {
            yield return waitForAllCharacter;
        }

        if ( loadAssetQueue == null )
        {
            loadAssetQueue = new Queue<CharacterDataBundle> ( );
            allAssetDictionary = new Dictionary<int, CharacterDataBundle> ( );
        }

        // With an empty bundle URL nothing is initialized and isStartCalled stays false, so queued
        // requests are never loaded.
        if ( !string.IsNullOrEmpty ( CharacterUIManager.Instance.bundleUrl ) )
        {
            // Initialize AssetBundleManager
            yield return StartCoroutine ( Initialize ( ) );
            isStartCalled = true;
            loaderRoutine = StartCoroutine ( InstantiateGameObjectAsync ( ) );
        }
    }

    public void addAssetInfoToLoad ( string bundleName, string assetName, int charId_ )
    {
        CharacterDataBundle bundle_ = new CharacterDataBundle ( bundleName, assetName, charId_ );
        if ( loadAssetQueue == null )
        {
            loadAssetQueue = new Queue<CharacterDataBundle> ( );
            allAssetDictionary = new Dictionary<int, CharacterDataBundle> ( );
        }
        loadAssetQueue.Enqueue ( bundle_ );
        // A repeated id is still queued again, but the dictionary keeps the names from its first
        // request.
        if ( !allAssetDictionary.ContainsKey ( charId_ ) )
        {
            allAssetDictionary.Add ( charId_, bundle_ );
        }
        // Before initialization completes, Start launches the loader instead.
        if ( isStartCalled && !isLoadingInProgress )
        {
            loaderRoutine = StartCoroutine ( InstantiateGameObjectAsync ( ) );
        }
    }

    void OnDownloadComplete ( object sender, EventArgs e )
    {
    }

    void InitializeSourceURL ( )
    {
        AssetBundleManager.SetSourceAssetBundleURL ( CharacterUIManager.Instance.bundleUrl );
    }
    // Initialize the downloading url and AssetBundleManifest object.
    protected IEnumerator Initialize ( )
    {
        InitializeSourceURL ( );
        var request = AssetBundleManager.Initialize ( );
        // A null request means the manager has nothing to wait for.
        if ( request != null )
        {
            yield return StartCoroutine ( request );
        }
    }

    protected IEnumerator InstantiateGameObjectAsync ( )
    {
        isLoadingInProgress = true;
        while ( loadAssetQueue.Count > 0 )
        {
            //This check is added because we need to restart if we tab out during loading of bundle .
            if ( AssetBundleManager.AssetBundleManifestObject == null )
            {
                restartDownloadingAll ( );
                isLoadingInProgress = false;
                yield break;
            }
            // Peek leaves the entry at the head until it finishes, so an early exit can leave it
            // queued for the next run.
            CharacterDataBundle data_ = ( CharacterDataBundle ) loadAssetQueue.Peek ( );
            loadingTimer = 0;
            string loadError_ = String.Empty;
            string assetBundleName = data_.m_bundleName;
            string assetName = data_.m_assetName;
            if ( isCacheAvialable )
                isCacheAvialable = Caching.IsVersionCached ( assetBundleName, AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash ( assetBundleName ) );
            var request = AssetBundleManager.LoadAssetAsync ( assetBundleName, assetName, typeof ( GameObject ) );
            // A request that cannot be created drops this entry and restarts the whole load.
            if ( request == null )
            {
                loadAssetQueue.Dequeue ( );
                isLoadingInProgress = false;
                restartDownloadingAll ( );
                yield break;
            }
            yield return StartCoroutine ( request );

            GameObject prefab = request.GetAsset<GameObject> ( );
            if ( prefab != null )
            {
                CharacterUIManager.Instance.setPrefab ( data_.m_charId, prefab, typeof ( GameObject ) );

                // The face sprite lives in the same bundle under the asset name plus "face", for
                // example "Knight" becomes "Knightface".
                request = AssetBundleManager.LoadAssetAsync ( assetBundleName, assetName + "face", typeof ( Sprite ) );
                if ( request == null )
                {
                    loadAssetQueue.Dequeue ( );
                    isLoadingInProgress = false;

                    yield break;
                }
                yield return StartCoroutine ( request );

                Sprite characterFaceSprite = request.GetAsset<Sprite> ( );
                // A missing sprite is skipped; the prefab already set is kept and loading moves
                // on.
                if ( characterFaceSprite != null )
                {
                    CharacterUIManager.Instance.setPrefab ( data_.m_charId, characterFaceSprite, typeof ( Sprite ) );
                }
            }
            else
            {
                // A missing prefab restarts every character rather than skipping this one.
                restartDownloadingAll ( );
                isLoadingInProgress = false;
                yield break;
            }


            // A restart started from Update during the yields above can clear the queue, so it may
            // be empty here.
            if ( loadAssetQueue.Count > 0 )
            {
                loadAssetQueue.Dequeue ( );
            }

        }

        isLoadingInProgress = false;
    }
    /// <summary>
    /// Only valid once Start or addAssetInfoToLoad has created the queue.
    /// </summary>
    public int getQueueAssetCount ( )
    {
        return loadAssetQueue.Count;
    }

    public void OnDestroy ( )
    {
        StopCoroutine ( InstantiateGameObjectAsync ( ) );
        StopCoroutine ( Start ( ) );
    }
}
