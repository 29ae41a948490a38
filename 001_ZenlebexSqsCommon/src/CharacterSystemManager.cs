/*
 * Process-wide registry of characters. Init installs the single instance once and ignores later
 * calls, and static lookups read its two dictionaries. One maps an ID to any Character; the other
 * maps a member ID to that member's characters, keyed by character ID.
 */
using System.Collections.Generic;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common {
    public class CharacterSystemManager {
        private static CharacterSystemManager _instance;
		public static CharacterSystemManager Instance {
			get {
				return _instance;
			} 
		}

        protected bool _isInit;
        /// <summary>
        /// Reads through Instance, so Init must have run before this is used.
        /// </summary>
        public static bool IsInit {
			get {
				return Instance._isInit;
			}
        }

        public static void Init(CharacterSystemManager instance) {
			if (_instance == null) {
				_instance = instance;
				CommonLogger.Debug("Init" + instance.GetType().ToString());
			}
        }

		protected Dictionary<ulong, Character> _characterList = new Dictionary<ulong, Character>();
		protected Dictionary<ulong, Dictionary<ulong, PlayerCharacter>> _playerCharacterList = new Dictionary<ulong, Dictionary<ulong, PlayerCharacter>>();

		/// <summary>
		/// Returns null when the ID is absent or the stored character is not a Player; GetMob does
		/// the same for Mob. Neither checks _isInit.
		/// </summary>
		public static Player GetPlayer(ulong playerID) {
			Character tmp = null;
			if (Instance._characterList.TryGetValue(playerID, out tmp)) {
				if (tmp is Player) {
					return (Player)tmp;
				}
			}
			return null;
		}

		public static Mob GetMob(ulong mobID) {
			Character tmp = null;
			if (Instance._characterList.TryGetValue(mobID, out tmp)) {
				if (tmp is Mob) {
					return (Mob)tmp;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null before _isInit is true, when the member is unknown, or when the member has
		/// no such character, since tmp stays null on a failed TryGetValue.
		/// </summary>
		public static PlayerCharacter GetPlayerCharacter(ulong memberID, ulong charID) {
			if(Instance._isInit) {
				PlayerCharacter tmp = null;
				Dictionary<ulong, PlayerCharacter> tmpDictionary = null;
				if(Instance._playerCharacterList.TryGetValue(memberID, out tmpDictionary)) {
					if (tmpDictionary.TryGetValue(charID, out tmp)) {
						return tmp;
					}
					else {
						return tmp;
					}
				}
			}
			return null;
		}

		public static Dictionary<ulong, PlayerCharacter> GetPlayerCharacters(ulong memberID) {
			if(Instance._isInit) {
				Dictionary<ulong, PlayerCharacter> tmp = null;
				if (Instance._playerCharacterList.TryGetValue(memberID, out tmp)) {
					return tmp;
				}
			}
			return null;
		}
    }
}
