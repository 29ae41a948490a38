/*
 * Keeps one controller component per registered BaseSceneController subclass, keyed by class name.
 * Each scene change runs as a coroutine on the singleton. It releases the current controller,
 * collects garbage and optionally loads a loading scene. It then makes the new controller current
 * and runs its Preload, Switch and Init in order. The static State, Progress, BundleCount and
 * ProgressOfLoading members report on whichever controller is current.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    public class SceneManager : Singleton<SceneManager>
    {
        private BaseSceneController _currentController;
        private Dictionary<string, BaseSceneController> _sceneControllers;

        public SceneManager()
        {
            _sceneControllers = new Dictionary<string, BaseSceneController>();
            _currentController = null;
            CommonLogger.Debug("SceneManager Created");
        }

        public static SceneControllerState State
        {
            get
            {
                // With no current controller, as before the first scene change, the state is NULL.
                if (Singleton<SceneManager>._instance._currentController != null)
                {
                    return Singleton<SceneManager>._instance._currentController.State;
                }

                return SceneControllerState.NULL;
            }
        }

        public static float Progress
        {
            get
            {
                if (Singleton<SceneManager>.Instance._currentController != null)
                {
                    return Singleton<SceneManager>.Instance._currentController.Progress;
                }
                return 0f;
            }
        }

        public static int BundleCount
        {
            get
            {
                // The bundle count and per-bundle progress come from PreloadManager only while the
                // current controller is in Loading; otherwise they are 0.
                if (Singleton<SceneManager>.Instance._currentController != null
                 && Singleton<SceneManager>.Instance._currentController.State == SceneControllerState.Loading)
                {
                    return Zenlebex.Framework.PreloadManager.BundleCount;
                }

                return 0;
            }
        }

        public static float ProgressOfLoading(int index)
        {
            if (Singleton<SceneManager>.Instance._currentController != null
                 && Singleton<SceneManager>.Instance._currentController.State == SceneControllerState.Loading)
            {
                return Zenlebex.Framework.PreloadManager.ProgressOfLoading(index);
            }
            else
            {
                return 0f;
            }
        }

        public static Dictionary<string, BaseSceneController> SceneControllers
        {
            get
            {
                // Recreates the dictionary when it is null, so this accessor never returns null.
                if (Singleton<SceneManager>.Instance._sceneControllers == null)
                {
                    Singleton<SceneManager>.Instance._sceneControllers = new Dictionary<string, BaseSceneController>();
                }

                return Singleton<SceneManager>.Instance._sceneControllers;
            }
        }

        public static void RegisterSceneController<T>() where T : BaseSceneController
        {
            Type type = typeof(T);
            // The key is the bare class name without its namespace, which is the string
            // ChangeScene expects, e.g. "ExampleScene_Controller".
            string controllerName = type.Name;
            // Registering the same class again does nothing, so each class gets one component on
            // the singleton's GameObject.
            if (!SceneControllers.ContainsKey(controllerName))
            {
                T controller = Instance.gameObject.AddComponent<T>();
                SceneControllers.Add(controllerName, controller);
            }
        }

        public static T GetSceneController<T>() where T : BaseSceneController
        {
            Type type = typeof(T);
            BaseSceneController controller = null;
            if (SceneControllers.TryGetValue(type.Name, out controller))
            {
                // Null when that class was never registered.
                return controller as T;
            }
            return null;
        }

        public static void ChangeScene(string controller, string sceneName, string loadindScene)
        {
            BaseSceneController sceneController = null;
            // An unknown controller name is only logged, and no scene change starts.
            if (SceneControllers.TryGetValue(controller, out sceneController))
            {
                Singleton<SceneManager>.Instance.StartCoroutine(Singleton<SceneManager>.Instance.ChangeSceneProcess(sceneController, sceneName, loadindScene));
            }
            else
            {
                CommonLogger.Debug("Controller of " + sceneName + " had not been register");
            }
        }

        private IEnumerator ChangeSceneProcess(BaseSceneController controller, string sceneName, string loadingScene)
        {
            if (_currentController != null)
            {
                // The old controller is released first, clearing the scene store and despawning
                // pools before anything new loads.
                yield return StartCoroutine(_currentController.Release());
            }

            GC.Collect();
            // A null loadingScene skips the intermediate scene and goes straight to preloading.
            if (loadingScene != null)
            {
                UnityEngine.Application.LoadLevel(loadingScene);
            }

            // Assigned before Preload, so State and Progress report the new controller while it
            // loads.
            _currentController = controller;
            // sceneName serves both as the last preload group and as the level that Switch loads.
            yield return StartCoroutine(controller.Preload(sceneName));
            yield return StartCoroutine(controller.Switch(sceneName));
            yield return StartCoroutine(controller.Init());
        }

        /// <summary>
        /// Unity calls this after a level finishes loading; here it only logs the loaded level's
        /// name.
        /// </summary>
        private void OnLevelWasLoaded()
        {
            CommonLogger.Debug(UnityEngine.Application.loadedLevelName + " was loaded");
        }
    }
}
