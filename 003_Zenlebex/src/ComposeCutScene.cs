/*
 * Plays a character-compose cutscene on a lobby panel by stepping an NGUI tween player through
 * numbered tween groups. SetData must be called first: it loads model names, icon heights and a
 * result caption for two input characters and one new character, and registers OnPlayTweenFinished
 * on the tween player. PlayCutScene starts group 1 after a delay. After that, each finished group
 * calls OnPlayTweenFinished, which spawns models and effects at certain groups and advances to the
 * next group until the result group. Clicks can arm a skip, or after the result start the closing
 * group, whose finish runs the caller's callback. Disabling the panel resets all state so SetData
 * can run again.
 */
using UnityEngine;
using System.Collections;
using System;

using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

public class ComposeCutscene : MonoBehaviour
{
	#region Properties
	/// <summary>
	/// Lazily fetches the component from the UIManager lobby panel and then deactivates that panel,
	/// so the first access does not show it. Awake also sets _instance when the object wakes.
	/// </summary>
	public static ComposeCutscene Instance{	
		get{
			if (_instance == null) {
				GameObject obj = UIManager.Instance.GetPanel (UIManager.UIPanelType.Lobby_ComposeCutscene);
				_instance = obj.GetComponent<ComposeCutscene> ();
				obj.SetActive(false);
			}

			return _instance;
		}
	}

	/// <summary>透過鏡頭位置可skip</summary>
	public int IndexOfCanSkip;
	/// <summary>'是否指定新角色白光指數'</summary>
	public int IndexOfWhiteLight;
	/// <summary>播放到取得角色指數</summary>
	public int IndexOfCutsceneResult;
	/// <summary>關閉cutSceneer指數</summary>
	public int IndexOfCloseCutscene;
	/// <summary>隱藏合成角色延遲時間值</summary>
	public float DelayHideCharModel;
	/// <summary>顯示新角色延遲時間值</summary>
	public float ShowNewChar;
	/// <summary>齒輪特效延遲時間值</summary>
	public float DelayEffectCharMix = 1.4f;
	/// <summary>特效延遲時間值</summary>
	public float DelayEffectCutsceneTime;
	/// <summary>角色顯示延遲時間值</summary>
	public float CharShowUpTime;
	/// <summary>播放cutscene延遲時間值</summary>
	public float DelayPlayCutscene = 0.5f; 
	/// <summary>放置輸入角色1主控白光的物件</summary>
	public GameObject Input1WhiteLight;
	/// <summary>放置輸入角色2主控白光的物件</summary>
	public GameObject Input2WhiteLight;
	/// <summary>放置新角色白光的物件</summary>
	public GameObject NewCharWhiteLight;
	/// <summary>轉場動畫播放控制</summary>
	public UIPlayTween TweenPlayer;
	/// <summary>取得3D渲染區域取得targetMask的左上方座標</summary>
	public Transform TopLeft;
	/// <summary>取得3D渲染區域取得targetMask的右下方座標</summary>
	public Transform BottomRight;
	/// <summary>放置輸入角色1主控模型物件</summary>
	public GameObject Char1Model;
	/// <summary>放置輸入角色2主控模型物件</summary>
	public GameObject Char2Model;
	/// <summary>放置新角色模型物件</summary>
	public GameObject NewCharModel;
	/// <summary>取得新角色的資訊訊息</summary>
	public UILabel Comment;

	/// <summary>
	/// Combined finish callbacks. They run once when the closing tween group finishes and are then
	/// cleared.
	/// </summary>
	private Action _onCutsceneFinished;
	
	private string _input1ModelName = string.Empty;
	private string _input2ModelName = string.Empty;
	private string _newCharModelName = string.Empty;
	
	private AnimationController _input1Controller;
	private AnimationController _input2Controller;
	private AnimationController _newCharController;
	
	/// <summary>
	/// Every UITweener under this object, inactive ones included. They are gathered in Awake and
	/// rewound in OnDisable.
	/// </summary>
	private UITweener[] _tweener;
	
	/// <summary>
	/// _isPlaying is true from PlayCutScene until the result group finishes. _isSkip is armed by
	/// OnClick. _isSetData gates playing and clicking. _isClosing stops repeated close clicks.
	/// </summary>
	private bool _isPlaying;
	private bool _isSkip;
	private bool _isSetData;
	private bool _isClosing;
	
	private float _input1Height = 0;
	private float _input2Height = 0;
	private float _newCharHeight = 0;
	
	private Vector3 _offset;
	private float _ratio;
	/// <summary>
	/// Loop particle started when the result is shown. PlayCloseCutscene stops it.
	/// </summary>
	private EffectController _loopEffController;
	#endregion
	
	private static ComposeCutscene _instance = null;

	/// <summary>
	/// 設定cutScene播放會用到的模型與資訊
	/// </summary>
	public void SetData(UInt32 input1ID, UInt32 input2ID, UInt32 newCharID)
	{
		// After a successful call only OnDisable resets _isSetData, so a second SetData without
		// disabling the panel just logs a warning.
		if(_isSetData == false)
		{
			_isSetData = true;

			CharactersAttributeData charData;	
			if(CharactersAttributeData.Data.TryGetValue(input1ID, out charData))
			{
				_input1ModelName = String.Copy(charData.Model);
				_input1Height = charData.IconHeight;
			}
			else
			{
				CommonLogger.Warn("[ComposeCutscene.SetData] can't find char attribute data on ID : " + input1ID);
				// An unknown ID resets every field through InitValue, including _isSetData, so a
				// failed call leaves nothing half set and can be retried.
				InitValue();
				return;
			}
			
			if(CharactersAttributeData.Data.TryGetValue(input2ID, out charData))
			{
				_input2ModelName = String.Copy(charData.Model);
				_input2Height = charData.IconHeight;
			}
			else
			{
				CommonLogger.Warn("[ComposeCutscene.SetData] can't find char attribute data on ID : " + input2ID);
				InitValue();
				return;
			}

			if(CharactersAttributeData.Data.TryGetValue(newCharID, out charData))
			{
				// Message 2710 is used as a format string, with the star count as {0} and the name
				// as {1}.
				_newCharModelName = String.Copy(charData.Model);
				_newCharHeight = charData.IconHeight;

				// set comment
				Comment.text = String.Format(UIUtil.GetUILocalizeMsg(2710), charData.Stars, charData.Name);
			}
			else
			{
				CommonLogger.Warn("[ComposeCutscene.SetData] can't find char attribute data on ID : " + newCharID);
				InitValue();
				return;
			}

			// The handler is added once per successful SetData. OnDisable clears onFinished, so a
			// disable followed by a new SetData does not register it twice.
			TweenPlayer.onFinished.Add(new EventDelegate(OnPlayTweenFinished));
		}
		else
		{
			CommonLogger.Warn("[ComposeCutscene.SetData] already set data.");
		}
	}

	/// <summary>
	/// 播放cutscene並設定播放結束時要執行的動作
	/// </summary>
	public void PlayCutScene(Action finishCallback)
	{
		if(_isSetData)
		{
			if(_isPlaying == false)
			{
				// Callbacks combine through +=, so one passed on a later call joins any not yet
				// fired. A null callback is skipped.
				if(finishCallback != null)
				{
					_onCutsceneFinished += finishCallback;
				}

				// Set before the delayed start, so a second call during DelayPlayCutscene is
				// ignored.
				_isPlaying = true;

				base.StartCoroutine(CoroutineMethod(DelayPlayCutscene,
				                                    delegate{
															// start white light effect
															Singleton<EffectManager>.Instance.StartUIEffect(Input1WhiteLight, "UI_LightGather2", LayerMask.NameToLayer("NGUI3"));
															Singleton<EffectManager>.Instance.StartUIEffect(Input2WhiteLight, "UI_LightGather2", LayerMask.NameToLayer("NGUI3"));

															// Group 1 plays DelayPlayCutscene seconds after the
															// call, alongside the two input light-gather
															// effects. Its finish enters OnPlayTweenFinished.
															TweenPlayer.tweenGroup = 1;
														    TweenPlayer.Play(true);	
				}));
			}
		}
		else
		{
			CommonLogger.Warn("[ComposeCutscene.PlayCutscene] must set data before play.");
		}
	}

	/// <summary>
	/// play完tween成功後
	/// </summary>
	public void OnPlayTweenFinished()
	{
		// Worked flow with, say, IndexOfWhiteLight 4 and IndexOfCutsceneResult 6: group 1 spawns
		// both input models, 2 just advances, 3 schedules the character hide and light burst, and
		// the end of 4 takes the SkipToResult branch, which jumps to 6. Finishing group 6 lands
		// here and ends the playing state, so the next click closes.
		if(TweenPlayer.tweenGroup == IndexOfCutsceneResult)
		{
			_isPlaying = false;
		}
		else if(TweenPlayer.tweenGroup < IndexOfCutsceneResult)
		{
			// An armed skip and the end of the IndexOfWhiteLight group both lead to SkipToResult,
			// so the new character is revealed the same way in either case.
			if(_isSkip == false && TweenPlayer.tweenGroup != IndexOfWhiteLight)
			{
				if(TweenPlayer.tweenGroup == 1)
				{
					if(string.IsNullOrEmpty(_input1ModelName) == false && string.IsNullOrEmpty(_input2ModelName) == false)
					{
						// Both models appear at once. After CharShowUpTime the group advances, and
						// the speed-line effect starts DelayEffectCharMix seconds after that.
						Instance.StartCoroutine(ShowChar(CharShowUpTime,
						                                 delegate{																
																	// set char model
																	SetCharModel(_input1ModelName, Char1Model, _input1Height, ref _input1Controller, MotionIDType.Idle);
																	SetCharModel(_input2ModelName, Char2Model, _input2Height, ref _input2Controller, MotionIDType.Idle);
																},
						                                 delegate{
																	// start speed line effect
																	base.StartCoroutine(CoroutineMethod(DelayEffectCharMix, 
																	                                    delegate {
																											Singleton<EffectManager>.Instance.StartUIEffect(NewCharModel, "UI_SpeedLine2", LayerMask.NameToLayer("UIEffectBG"));
										}));					 

																	TweenPlayer.tweenGroup++;
																    TweenPlayer.Play(true);	
																}));
						// Returns so the shared advance below does not run now, because the
						// delayed action above advances instead. If either input name is empty,
						// group 1 falls through and advances at once without models.
						return;
					}
				}
				else if(TweenPlayer.tweenGroup == IndexOfWhiteLight - 1 && string.IsNullOrEmpty(_newCharModelName) == false)
				{
					// 把角色抽光1
					Instance.StartCoroutine(DelayHideChar(DelayHideCharModel, ShowNewChar));

					// start white light effect
					Singleton<EffectManager>.Instance.StartUIEffect(NewCharModel, "UI_LightBurst", LayerMask.NameToLayer("NGUI3"));
				}
				
				// Every other group below the result simply advances by one.
				TweenPlayer.tweenGroup++;
			    TweenPlayer.Play(true);
			}
			else
			{
				SkipToResult();
			}
		}
		else if(TweenPlayer.tweenGroup == IndexOfCloseCutscene)
		{
			// call finishCallback
			if(_onCutsceneFinished != null)
			{
				// Cleared after the call, so another finish of the closing group does not run the
				// callbacks again.
				_onCutsceneFinished();
				_onCutsceneFinished = null;
			}
		}
	}

	#region Override Methods
	void Awake()
	{
		_instance = this;
		// Passing true includes inactive children, so tweeners on hidden objects are also rewound
		// in OnDisable.
		_tweener = Instance.gameObject.GetComponentsInChildren<UITweener>(true);		       
	}

	void OnEnable()
	{
		// Hides the lobby's upper function list while the cutscene shows. OnDisable turns it back
		// on.
		LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(false);
	}

	void Start()
	{	
		// _ratio is (720/height)/(1280/width). It is 1.0 for any 16:9 screen such as 1920x1080 and
		// 0.9 for 1280x800.
		float screenReferenceX = 1280.0f / Screen.width;
		float screenReferenceY = 720.0f  / Screen.height;		
		_ratio = screenReferenceY / screenReferenceX;
		
		// _offset is the world position of the screen's bottom-left corner under NGUICamera1.
		_offset = UIManager.Instance.NGUICamera1.ScreenToWorldPoint(Vector3.zero);

		// Puts the three light holders on the NGUI3 layer, the same layer the light-gather and
		// light-burst effects are started on.
		NGUITools.SetLayer(Input1WhiteLight, LayerMask.NameToLayer("NGUI3"));
		NGUITools.SetLayer(Input2WhiteLight, LayerMask.NameToLayer("NGUI3"));
		NGUITools.SetLayer(NewCharWhiteLight, LayerMask.NameToLayer("NGUI3"));		
	}

	void OnClick()
	{
		if(_isSetData == false)
		{
			return;
		}

		if(_isPlaying)
		{
			// A click during play only arms the skip, and only once the current group is at or
			// past IndexOfCanSkip. The skip takes effect when that group finishes.
			if(TweenPlayer.tweenGroup >= IndexOfCanSkip)
			{
				_isSkip = true;				
			}
		}
		else
		{
			// Not playing means either the result group has finished or SetData ran without
			// PlayCutScene. In both cases the first click starts closing and later clicks are
			// ignored.
			if(_isClosing == false)
			{
				PlayCloseCutscene();
			}
		}
	}

	void Update() 
	{
		// 永遠面向特寫相機
		if(UIManager.Instance.CharCamera != null)
		{
			// Keeps all three model holders turned toward the character camera every frame.
			Char1Model.transform.LookAt(UIManager.Instance.CharCamera.transform);						
			Char2Model.transform.LookAt(UIManager.Instance.CharCamera.transform);
			NewCharModel.transform.LookAt(UIManager.Instance.CharCamera.transform);
		}

		// set light position
		if(_input1Controller != null && _input1Controller.gameObject.activeSelf)
		{
			// Places the first input's controller along the reversed direction from the origin to
			// Char1Model, scaled by 1.3333334f. It then sets the yaw to minus the angle whose
			// tangent is x over the z distance to the camera. The second input below uses the same
			// steps with the unreversed direction.
			_input1Controller.transform.position =  -Char1Model.transform.position.normalized * 1.3333334f;
			
			double atan = Math.Atan(_input1Controller.transform.position.x / (UIManager.Instance.CharCamera.transform.position - _input1Controller.transform.position).z);
			_input1Controller.transform.rotation = Quaternion.Euler(_input1Controller.transform.rotation.eulerAngles.x, -(float)atan * Mathf.Rad2Deg, _input1Controller.transform.rotation.eulerAngles.z);
		}
		
		if(_input2Controller != null && _input2Controller.gameObject.activeSelf)
		{
			_input2Controller.transform.position =  Char2Model.transform.position.normalized * 1.3333334f;
			
			double atan = Math.Atan(_input2Controller.transform.position.x / (UIManager.Instance.CharCamera.transform.position - _input2Controller.transform.position).z);
			_input2Controller.transform.rotation = Quaternion.Euler(_input2Controller.transform.rotation.eulerAngles.x, -(float)atan * Mathf.Rad2Deg, _input2Controller.transform.rotation.eulerAngles.z);
		}
	}

	void OnDisable()
	{
		// Removes the finish handler that SetData added, so the next SetData can add it again
		// without duplicates.
		TweenPlayer.onFinished.Clear();
		InitValue();
		
		// Rewinds every tweener so the next play starts from the first frame.
		for(int i = 0; i < _tweener.Length; i++)
		{
			_tweener[i].ResetToBeginning();
		}
		LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(true);
	}
	#endregion

	#region Private Methods
	void SkipToResult()
	{
		// The new character plays its Special motion. CharShowUpTime later, the loop particle
		// starts and the tween jumps to IndexOfCutsceneResult, whose finish clears _isPlaying.
		if(string.IsNullOrEmpty(_newCharModelName) == false)
		{		
			// 直接拿出新角色
			Instance.StartCoroutine(ShowChar(CharShowUpTime,
			                                 delegate{	 							 	 
														    UIManager.Instance.HideCharacterTexture();
															SetCharModel(_newCharModelName, NewCharModel, _newCharHeight, ref _newCharController, MotionIDType.Special);
														},
			                                 delegate {
																												
																												// start loop effect
																												_loopEffController = Singleton<EffectManager>.Instance.StartUIEffect(NewCharModel, "UI_Particle", LayerMask.NameToLayer("NGUI3"));
					       
													  						    // Jumping straight to the result group passes over
													  						    // any groups in between.
													  						    TweenPlayer.tweenGroup = IndexOfCutsceneResult;
					   								 							TweenPlayer.Play(true);					   
			}));
		}
		else
		{
			CommonLogger.Error("[ComposeCutscene.SkipToResult] newChar ModelName can't be null or empyt.");
		}
	}

	void SetCharModel(string modelName, GameObject charModel, float iconHeight, ref AnimationController animController, MotionIDType motionType, Action callback = null)
	{
		if(string.IsNullOrEmpty(modelName) == false)
		{
			// Set3DTexture fits the model between TopLeft and BottomRight using iconHeight. The
			// controller stays hidden until the change effect has played for
			// DelayEffectCutsceneTime seconds.
			AnimationController controller = UIManager.Instance.Set3DTexture(modelName, TopLeft, BottomRight, iconHeight);
			controller.gameObject.SetActive(false);			

			// start change special effect			
			Singleton<EffectManager>.Instance.StartUIEffect(charModel, "System_Change", LayerMask.NameToLayer("UICharacterTexture"));
			
			// delay for effect play			
			Instance.StartCoroutine(CoroutineMethod(DelayEffectCutsceneTime,
			                        delegate{		
												controller.gameObject.SetActive(true);											
												
												// Idle plays as is. Any other motion plays once and
												// falls back to Idle after its length.
												if(motionType == MotionIDType.Idle)
												{
													controller.PlayMotion(motionType);
												}
												else
												{										
													OnAnimationFinished(controller, motionType, 
													                    delegate{
																						OnSpecialMotionStop(controller);
																				});
												}
		}));

			// Assigned at once, before the delayed activation, so Update sees the controller while
			// it is still inactive and skips it.
			animController = controller;
		}
		else
		{
			CommonLogger.Error("[ComposeCutscene.SetCharModel] modelName can't be null or empty.");
		}
	}
	
	/// <summary>
	/// Runs action immediately, then afterAction after time seconds.
	/// </summary>
	IEnumerator ShowChar(float time, Action action, Action afterAction)
	{
		// set new char model
		action();

		yield return new WaitForSeconds(time);

		afterAction();
	}

	/// <summary>
	/// Runs action once, after time seconds.
	/// </summary>
	IEnumerator CoroutineMethod(float time, Action action)
	{
		yield return new WaitForSeconds(time);
		
		action();
	}

	/// <summary>
	/// The two waits add up: the change effect starts hideCharTime + showCharTime seconds after the
	/// call.
	/// </summary>
	IEnumerator DelayHideChar(float hideCharTime, float showCharTime)
	{		
		yield return new WaitForSeconds(hideCharTime);
		
		// 隱藏角色模型
		UIManager.Instance.HideCharacterTexture();

		yield return new WaitForSeconds(showCharTime);

		// play special effect
		Singleton<EffectManager>.Instance.StartUIEffect(NewCharModel, "System_Change", LayerMask.NameToLayer("UICharacterTexture"));
	}

	void PlayCloseCutscene()
	{
		// Set first so further clicks do nothing while closing.
		_isClosing = true;
		TweenPlayer.tweenGroup = IndexOfCloseCutscene;
		TweenPlayer.Play(true);

		// Stop loop effect
		if(_loopEffController != null)
		{
			Singleton<EffectManager>.Instance.StopEffect(_loopEffController);
		}

		// hide 3d model
		UIManager.Instance.HideCharacterTexture();
	}

	/// <summary>
	/// Returns the fields to their defaults. _onCutsceneFinished and _loopEffController are not
	/// touched here.
	/// </summary>
	void InitValue()
	{		
		_input1Controller = null;
		_input2Controller = null;
		_newCharController = null;
				
		_input1ModelName = string.Empty;
		_input2ModelName = string.Empty;
		_newCharModelName = string.Empty;		
		Comment.text = string.Empty;
		
		_input1Height = 0;
		_input2Height = 0;
		_newCharHeight = 0;

		_isPlaying = false;
		_isSkip = false;
		_isSetData = false;
		_isClosing = false;
	}

	/// <summary>
	/// 等待Animation播放完
	/// </summary>
	void OnAnimationFinished(AnimationController controller, MotionIDType type, Action callback)
	{
		// The length is read before the motion starts, and the callback fires that many seconds
		// later.
		float animLength = controller.GetMotionLength(type);
		controller.PlayMotion(type);

		base.StartCoroutine(CoroutineMethod(animLength, callback));
	}

	void OnSpecialMotionStop(AnimationController controller)
	{		
		if(controller != null)
		{
			controller.PlayMotion(MotionIDType.Idle);
		}
	}
	#endregion
}
