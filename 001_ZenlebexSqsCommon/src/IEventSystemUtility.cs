/*
 * Contract through which event-system code builds child events and actions from XML nodes for an
 * owning event, and reads players and per-player event flags.
 */
using System.Xml;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Sqs.Common
{
    public interface IEventSystemUtility
    {
        BaseEvent LoadChildFromXml(XmlNode xml, BaseEvent ownEvent);
        BaseAction LoadActionFromXml(XmlNode xml, BaseEvent ownEvent);

        //-----因EventSystem會在Scenario中運作，最後回到Application中時呼叫專屬資料，會產生命名空間的串聯，
        //-----故使用衍生類別方式回Application

        //----目前支援class
        Player GetPlayer(uint id);

        //----目前支援type
        bool[] GetPlayerEventFlag(uint id, int[] indexs);
        /// <summary>
        /// Unlike GetPlayerEventFlag, this takes no player id.
        /// </summary>
        void SetPlayerEventFlag(int index, bool value);
    }
}
