/*
 * Static helpers shared by UI screens: thousands separators for money, text splitting, star-row
 * layout, localized message lookup, character card filling, and a confirm window that queues
 * messages. ShowConfirmBox and OnComposeFailedCallback share _messageQueue. While a window is
 * visible, new messages wait in the queue, and dismissing one window shows the next queued
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;

/// <summary>
/// 處理UI小元件通用功能
/// </summary>
public class UIUtil
{  

	/// <summary>
	/// A queued message and the callback to run when its window is dismissed.
	/// </summary>
	public struct ErrorMessageDetail
	{
		public string errorMsg;
		public Action callback;
	}
	static Queue<ErrorMessageDetail> _messageQueue = new Queue<ErrorMessageDetail>();

	/// <summary>
	/// Worked: 1234567 has 7 digits. The loop takes 567 and then 234, zero-padding each group to
	/// three digits, and stops once the left part, 1, has at most three digits, giving 1,234,567.
	/// 1005 gives 1,005. Numbers of three digits or fewer are returned unchanged.
	/// </summary>
	public static string GetMoneyStr(int money)
	{
		int one = 1000;
		int lf = money;
		int rt = 0;
		int iLen = lf.ToString().Length;
		string ret = iLen > 3 ? string.Empty : lf.ToString();
		string retRt = string.Empty;
		while (iLen > 3)
		{
			lf = money / one;
			rt = money % one;
			iLen = lf.ToString().Length;

			retRt = rt.ToString();
			int i = retRt.Length;
			while (i++ < 3)
			{
				retRt = "0" + retRt;
			}
			ret = "," + retRt + ret;
			if (iLen <= 3)
			{
				ret = lf.ToString() + ret;
				break;
			}
			money = lf;
		}
		return ret;
	}

	public static void SetCharacteterData(PlayerCharacter playerCharacter, CharacterCardHandle charHnd)
	{
		// Troop membership decides the joined flag shown on the card. Constant data is set before
		// level and enhance state, and the card is activated last.
		bool isJoined = GameNetwork.LocalPlayer.CheckCharacterInTroop(playerCharacter.CharacterID);

		// set constant data.
		charHnd.SetCharacterCardConstantData(playerCharacter.CharactersAttribute);

		// set card state.
		charHnd.SetIsJoinedAndLevelAndEnhance(isJoined, playerCharacter.LV, playerCharacter.EnhanceLevel);

		charHnd.gameObject.SetActive(true);
	}

	public static void ShowConfirmBox(string errorMsg,Action callback=null)
	{
		try
		{
			// While a confirm window is already visible, the message is queued instead of
			// replacing the open one.
			if (UIManager.Instance.GetPanelVisible(UIManager.UIPanelType.Common_ConfirmWindows))
			{
				//開啟中加入AutoWindows Queue
				ErrorMessageDetail error = new ErrorMessageDetail();
				error.errorMsg = errorMsg;
				error.callback = callback;
				_messageQueue.Enqueue(error);
			}
			else
			{
				var content = new ConfirmWindowsHandle.ContentFormat(null, errorMsg, null, null, null, null, null);
				ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, 
					content, OnComposeFailedCallback(new ErrorMessageDetail()
					{
					errorMsg = errorMsg,
					callback = callback
					}));
			}
		}
		catch (Exception e)
		{
			// Failures are logged at debug level, together with the message that could not be
			// shown.
			CommonLogger.Debug(e.Message + ", stack = " + e.StackTrace);
			CommonLogger.Debug(errorMsg);
		}
	}

	private static Action<bool> OnComposeFailedCallback(ErrorMessageDetail param)
	{
		// Runs the caller's callback before hiding the window, then shows the next queued message
		// if there is one, and finally moves the confirm window to the NGUI3 layer.
		return (bool isConfrim) =>
		{
			if (param.callback != null)
			{
				param.callback();
			}

			ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();

			if (_messageQueue.Count>0)
			{
				var info = _messageQueue.Dequeue();
				ShowConfirmBox(info.errorMsg, info.callback);	
			}

			ConfirmWindowsHandle.ChangeLayer(ConfirmWindowsHandle.Layer.NGUI3);
		};
	}

	/// <summary>
	/// Splits at the first delimiter found after each segment start; segments after the first skip
	/// the single delimiter character that ended the previous segment.
	/// </summary>
	public static string[] CutString(string inputValue, char[] target)
	{
		List<string> outputValue = new List<string>();

		int totalLen = inputValue.Length;
		int begIndex = 0;
		int currentLen = 0;
		while (totalLen > 0)
		{
			currentLen = totalLen;

			// Worked: "a,b,c" split on ',' gives a, b and c. After each segment begIndex points at
			// its delimiter, and the +1 steps past it. A delimiter at index 0 of the remaining
			// text is not treated as a cut, so the rest is kept as one segment.
			begIndex = (begIndex == 0) ? 0 : begIndex + 1;

			int cutTarget = inputValue.Substring(begIndex).IndexOfAny(target);

			if (cutTarget > 0)
			{
				currentLen = cutTarget;
				outputValue.Add(inputValue.Substring(begIndex, currentLen));
			}
			else
			{
				outputValue.Add(inputValue.Substring(begIndex));
			}
			totalLen -= currentLen;
			begIndex += currentLen;
		}

		return outputValue.ToArray();
	}

	/// <summary>
	/// 切割字串 at rex
	/// </summary>
	public static string[] CutString(string input, int maxPerLine, char[] rex)
	{
		List<string> rtnArray = new List<string>();
		int totalLen = input.Length;
		int currentLen = 0;
		int start = 0;

		while (totalLen > 0)
		{
			// Worked: "abc def ghi" with maxPerLine 5 and a space splits into "abc ", "def " and
			// "ghi". Each chunk is cut after the last separator within its first five characters,
			// so the separator stays at the line end. A chunk with no separator past index 0 is
			// cut at exactly maxPerLine, and the final piece is taken whole.
			currentLen = totalLen > maxPerLine ? maxPerLine : totalLen;

			if ((totalLen - currentLen) > 0)
			{
				string target = input.Substring(start, currentLen);
				int cutTarget = target.LastIndexOfAny(rex);

				currentLen = cutTarget > 0 ? cutTarget + 1 : currentLen;
				rtnArray.Add(input.Substring(start, currentLen));
			}
			else
			{
				rtnArray.Add(input.Substring(start));
			}

			totalLen -= currentLen;
			start += currentLen;
		}
		return rtnArray.ToArray();
	}

	public static void SetStarNumber(int number, UIWidget starAreaWidget,
	                                 Vector3 starCountIconPosition, UILabel starCountValue, 
	                                 float centerPositionXOfStars, ref GameObject[] starGameObject)
	{
		// Centres the stars in the widget: with width 200, step 40 and 3 stars, the first x is
		// (200 - 160) / 2 = 20, so the stars sit at 20, 60 and 100.
		float starStartPosX = (starAreaWidget.width - (centerPositionXOfStars * (number + 1))) / 2;
		
		// Asking for more stars than there are slots collapses the row to one star at
		// starCountIconPosition with an " x N" count label.
		if(number >= starGameObject.Length + 1)
		{
			starGameObject[0].transform.localPosition = starCountIconPosition;
			starGameObject[0].SetActive(true);
			if(starCountValue != null)
			{
				starCountValue.text = string.Format(" x {0}", number);
			}
			
			for(int i = 1; i < starGameObject.Length; i++)
			{
				starGameObject[i].SetActive(false);
			}
		}
		else
		{
			if(starCountValue != null)
			{
				starCountValue.text = string.Empty;
			}
			for(int i = 0; i < starGameObject.Length; i++)
			{
				if(i < number)
				{
					starGameObject[i].SetActive(true);
					// Only x changes. Each star keeps its own y, and z becomes 0.
					starGameObject[i].transform.localPosition = new Vector3(starStartPosX + (i * centerPositionXOfStars), 
					                                                         starGameObject[i].transform.localPosition.y, 0);
					
				}
				else
				{
					starGameObject[i].SetActive(false);
				}
			}
		}
	}

	public static string GetUILocalizeMsg(uint uid)
	{
		SystemMessageAttributeData attrData;
		
		// A missing ID is logged as an error and yields an empty string.
		if(SystemMessageAttributeData.TryGetValue(uid, out attrData))
		{
			return attrData.Description;
		}
		
		CommonLogger.Error("[UIUtil.GetUILocalizeMsg] can't find attribute data on ID : " + uid);
		return string.Empty;
	}

	public static void SetStarNumber(int number, Vector3 starStartPos, float starsXPerStep, ref GameObject[] StarGameObject)
	{
		// Does nothing unless at least one star is already active.
		bool initialized = false;

		for (int i = 0; i < StarGameObject.Length; i++)
		{
			if (StarGameObject[i].activeSelf)
			{
				initialized = true;
				break;
			}
		}

		if (initialized == false)
		{
			return;
		}

		// Grows the array by cloning the first star under the same parent, and each clone moves
		// the start one step left. Worked: 3 stars with number 5, start x 0 and step 10 give a
		// start of -20 and stars at -20, -10, 0, 10 and 20.
		if (number > StarGameObject.Length)
		{
			GameObject anchor = StarGameObject[0];
			GameObject[] newStarGameObjects = new GameObject[number];
			for (int i = 0; i < newStarGameObjects.Length; i++)
			{
				if (i < StarGameObject.Length)
				{
					newStarGameObjects[i] = StarGameObject[i];
				}
				else
				{
					newStarGameObjects[i] = GameObject.Instantiate(anchor) as GameObject;
					newStarGameObjects[i].transform.parent = anchor.transform.parent;
					newStarGameObjects[i].transform.localScale = anchor.transform.localScale;
					newStarGameObjects[i].transform.localRotation = anchor.transform.localRotation;
					starStartPos = new Vector3(starStartPos.x - starsXPerStep, starStartPos.y, starStartPos.z);
				}
			}
			// The caller's array is replaced through ref, so the clones stay in it for later
			// calls.
			StarGameObject = newStarGameObjects;
		}

		for(int i = 0; i < StarGameObject.Length; i++)
		{
			if(i < number)
			{
				float offsetX = i * starsXPerStep;
				StarGameObject[i].SetActive(true);
				StarGameObject[i].transform.localPosition =
					new Vector3(starStartPos.x + offsetX, starStartPos.y, starStartPos.z);
			}
			else
			{
				StarGameObject[i].SetActive(false);
			}
		}
	}
}
