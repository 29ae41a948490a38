/*
 * Base class for per-scene controllers that SceneManager drives through Preload, Switch and Init,
 * and then Release when the scene is left. Each step sets _state first. Progress reads _state to
 * report either the preload progress or the async level load. Preload, Switch and Init each end by
 * invoking their optional callback field, and Release invokes its callback partway through.
 * Subclasses add preload groups by overriding InitPreloadGroupList, and they may override Switch.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenlebex.Framework
{
    public abstract class BaseSceneController : MonoBehaviour
    {
        public delegate void OnSwitchHandler();
        public delegate void OnLoadHandler();
        public delegate void OnReleaseHandler();
        public delegate void OnInitHandler();

        /// <summary>
        /// Only Switch assigns this, and Progress reads it only in the Switching state, which
        /// Switch sets just before assigning it.
        /// </summary>
        private AsyncOperation _loadAsync = null;
        private SceneControllerState _state = SceneControllerState.Idle;
        private string[] _downloadFiles = null;
        private List<string> _preloadGroups = new List<string>();

        public OnReleaseHandler OnFinishReleaseHandle = null;
        public OnLoadHandler OnFinishPreloadHandle = null;
        public OnSwitchHandler OnFinishSwitchHandle = null;
        public OnInitHandler OnFinishInitHandle = null;

        public SceneControllerState State
        {
            get
            {
                return _state;
            }
        }

        public float Progress
        {
            get
            {
                switch (_state)
                {
                    case SceneControllerState.Switching:
                        {
                            return _loadAsync.progress;
                        }
                    case SceneControllerState.Loading:
                        {
                            return PreloadManager.ProgressOfLoading();
                        }
                    default:
                        {
                            return 0f;
                        }
                }
            }
        }

        public IEnumerator Preload(string sceneName)
        {
            _state = SceneControllerState.Loading;

            // Rebuilds _preloadGroups on every preload, so scene names from earlier preloads do
            // not pile up. The base class gives an empty list and ExampleScene_Controller gives
            // ["GeneralEffect"]. The scene name is then appended, e.g. ["GeneralEffect",
            // "SceneA"].
            InitPreloadGroupList();

            _preloadGroups.Add(sceneName);
            yield return StartCoroutine(PreloadManager.LoadPreloadGroups(_preloadGroups.ToArray(), sceneName));
            yield return StartCoroutine(PreloadManager.PreloadToStore());

            // Waits until the reported loading progress reaches 1 before signalling that preload
            // is done.
            while (PreloadManager.ProgressOfLoading() < 1f)
            {
                yield return null;
            }

            if (OnFinishPreloadHandle != null)
            {
                OnFinishPreloadHandle();
            }
        }

        public virtual IEnumerator Switch(string sceneName)
        {
            _state = SceneControllerState.Switching;
            _loadAsync = UnityEngine.Application.LoadLevelAsync(sceneName);
            yield return _loadAsync;
            // Runs only after the level has loaded, and creates any PoolType pools that do not
            // exist yet.
            ResourceManager.InitPools();

            if (OnFinishSwitchHandle != null)
            {
                OnFinishSwitchHandle();
            }
        }

        public IEnumerator Init()
        {
            _state = SceneControllerState.Initializing;

            yield return StartCoroutine(PooledPrefabInPreloadData());

            if (OnFinishInitHandle != null)
            {
                OnFinishInitHandle();
            }

            // InGame is set only after the pooled prefabs are prepared and the init callback has
            // run.
            _state = SceneControllerState.InGame;
            yield return null;
        }

        public IEnumerator Release()
        {
            _state = SceneControllerState.Releasing;

            // Drops the scene store's references first, so that Resources.UnloadUnusedAssets at
            // the end can free those assets.
            ResourceManager.ClearResourceStore(ResourceStoreType.StoreForScene);


            if (OnFinishReleaseHandle != null)
            {
                OnFinishReleaseHandle();
            }

            EffectManager.Instance.ClearAllEffects();
            ResourceManager.DespawnPools();

            _state = SceneControllerState.Idle;
            Resources.UnloadUnusedAssets();
            yield return null;
        }

        private IEnumerator PooledPrefabInPreloadData()
        {
            yield return StartCoroutine(PreloadManager.PreloadToPool());
        }

        protected void SetPreloadGroupList(string[] preloadGroups)
        {
            // Always replaces the list with a fresh copy; a null argument gives an empty list
            // rather than keeping the old groups.
            _preloadGroups = new List<string>();

            if (preloadGroups != null)
            {
                for (int i = 0; i < preloadGroups.Length; ++i)
                {
                    _preloadGroups.Add(preloadGroups[i]);
                }
            }
        }

        protected virtual void InitPreloadGroupList()
        {
            SetPreloadGroupList(null);
        }
    }
}
