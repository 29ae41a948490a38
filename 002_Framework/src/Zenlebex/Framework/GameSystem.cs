/*
 * Bootstraps the application. Awake keeps the first instance alive across scene loads and loads
 * configuration from a text asset. The Start coroutine waits for version checking and resources,
 * loads permanent bundles, then builds pools and attributes and enters the first scene. Subclasses
 * customize this sequence through the virtual registration, bundle-check and init hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using Zenlebex.Framework;
using System.Text;

namespace Zenlebex.Framework
{
	public class GameSystem : Singleton<GameSystem> 
	{
		public static bool IsApplicationQuit = false;
		
		public static string DeviceUniqueID	= string.Empty;

		public TextAsset textAsset = null;
		public bool IsDebug = false;

		[SerializeField] protected GameObject _canvas = null;
		[SerializeField] protected GameObject _eventSystem = null;
		public Transform CommonCanvasTransform
		{
			get 
			{
				return _canvas != null ? _canvas.transform : null;
			}
		}
		#region MonoBehaviour functions
		protected virtual void Awake ()
		{		
			// Only the first instance records the device ID and is kept, with the canvas and event
			// system, across scene loads. The frame rate, debug flag and config load below run for
			// every instance.
			if(_instance == null)
			{
				DeviceUniqueID = SystemInfo.deviceUniqueIdentifier;

				_instance = this;

				DontDestroyOnLoad(gameObject);
				DontDestroyOnLoad(_canvas);
				DontDestroyOnLoad(_eventSystem);
			}
			
			Application.targetFrameRate = 60;
			IsDebug = Debug.isDebugBuild;
			
			// Encoding.ASCII turns any non-ASCII character in the config text into "?".
			byte[] bytes = Encoding.ASCII.GetBytes(textAsset.text);
			MemoryStream ms = new MemoryStream (bytes);

			ConfigManager.Init(ms);
		}
		
		IEnumerator Start ()
		{
			//Version check
			while (!global::VersionManager.CanVersionCheckGo)
			{
				yield return null;
			}
			
			// RegisterServices adds the ResourceManager and EffectManager components to this
			// object before the wait on ResourceManager.IsReady.
			Singleton<GameSystem>.Instance.RegisterSceneControllers();
			Singleton<GameSystem>.Instance.RegisterServices();
			
			while(!ResourceManager.IsReady)
			{
				yield return null;
			}
			// In Emulator mode the three bundles and the custom bundle check are skipped.
			// Otherwise they load one after another and stay stored permanently.
			if(ConfigManager.ResourceMode != ResourceModeType.Emulator)
			{
				yield return Singleton<ResourceManager>.Instance.StartCoroutine( ResourceManager.LoadAllAssetsInBundle ("PreloadGroup", ResourceStoreType.StoreForPermanent) );
				yield return Singleton<ResourceManager>.Instance.StartCoroutine( ResourceManager.LoadAllAssetsInBundle ("Events", ResourceStoreType.StoreForPermanent) );
				yield return Singleton<ResourceManager>.Instance.StartCoroutine( ResourceManager.LoadAllAssetsInBundle ("Attribute", ResourceStoreType.StoreForPermanent) );
				yield return StartCoroutine( Singleton<GameSystem>.Instance.CustomBundleCheck () );
			}
			
			Singleton<GameSystem>.Instance.CustomInitOnStart();
			
			ResourceManager.InitPools ();

			DataUtility.LoadAllAttributes ();

			SceneManager.ChangeScene("ExampleScene_Controller", "LogoPlayer", null);
		}

		public void OnApplicationQuit ()
		{
			IsApplicationQuit = true;
		}

		protected virtual void Update ()
		{
		}
		#endregion
		
		#region Virtual Functions
		protected virtual void RegisterSceneControllers ()
		{
			SceneManager.RegisterSceneController<ExampleScene_Controller>();
		}
		
		protected virtual void RegisterServices ()
		{
			this.gameObject.AddComponent
				<ResourceManager>();
			this.gameObject.AddComponent < global::EffectManager > ();
		}
		
		protected virtual void CustomInitOnStart()
		{
			
		}
		
		protected virtual IEnumerator CustomBundleCheck ()
		{
			// The default check just waits one frame.
			yield return 1;
		}
		#endregion
	}
}
