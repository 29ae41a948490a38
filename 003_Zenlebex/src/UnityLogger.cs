/*
 * Implements ICommonLogger on top of Unity's console. Errors and warnings are always written.
 * Debug and Log messages are written only when GameSystem reports the application is quitting or
 * its singleton's IsDebug flag is set.
 */
using System.Diagnostics;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

/// <summary>
/// UnityLogger 實作 ICommonLogger 用以導出Unity的訊息模式
/// 使用ICommonLogger類型的宣告，指派Instance為UnityLogger
/// </summary>
public sealed class UnityLogger : ICommonLogger {

	public void Debug(object message) {
		// The quitting check comes first, so the GameSystem singleton is not read in that case.
		if (GameSystem.IsApplicationQuit) {
			UnityEngine.Debug.Log(message);
		} else if (Singleton<GameSystem>.Instance.IsDebug) {
			UnityEngine.Debug.Log(message);
		}
	}

	public void Error(object message) {
		UnityEngine.Debug.LogError(message);
	}

	public void Warn(object message) {
		UnityEngine.Debug.LogWarning(message);
	}

	public void Log(object message) {
		if (GameSystem.IsApplicationQuit) {
			UnityEngine.Debug.Log(message);
		} else if (Singleton<GameSystem>.Instance.IsDebug) {
			UnityEngine.Debug.Log(message);
		}
	}
}
