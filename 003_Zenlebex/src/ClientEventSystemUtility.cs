/*
 * Builds client-side timeline actions from XML and answers player queries using the one local
 * player. LoadActionFromXml picks an action type by the element's name, creates it bound to the
 * owning event, and lets that action read its own attributes through FromXml. Element names it
 * does not list go to the base utility. The player methods ignore the id they are given and act on
 * GameNetwork.LocalPlayer, so on the client every event reads and writes that same player's flags.
 */
using System.Xml;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;

public class ClientEventSystemUtility : EventSystemUtility
{
    /// <summary>
    /// Matching is on the exact, case-sensitive element name. Each branch returns whatever the new
    /// action's FromXml returns, so attribute parse errors come from there. To get a
    /// SetObjectVisibleAction, the XML must use the element name "SetGameObejctVisibleAction"
    /// exactly as written below.
    /// </summary>
    public override BaseAction LoadActionFromXml(XmlNode xml, BaseEvent ownEvent)
    {
        switch (xml.Name)
        {
            case "CreateEffectAction":
                CreateEffectAction createEffectAction = new CreateEffectAction(ownEvent);
                return createEffectAction.FromXml(xml);
            case "StopEffectAction":
                StopEffectAction stopEffectAction = new StopEffectAction(ownEvent);
                return stopEffectAction.FromXml(xml);
            case "CreateMobAction":
                CreateMobAction createMobAction = new CreateMobAction(ownEvent);
                return createMobAction.FromXml(xml);
            case "StartCameraControllAction":
                StartCameraControllAction startCameraControllAction = new StartCameraControllAction(ownEvent);
                return startCameraControllAction.FromXml(xml);
            case "EndCameraControllAction":
                EndCameraControllAction endCameraControllAction = new EndCameraControllAction(ownEvent);
                return endCameraControllAction.FromXml(xml);
            case "MoveCameraToAction":
                MoveCameraToAction moveCameraAction = new MoveCameraToAction(ownEvent);
                return moveCameraAction.FromXml(xml);
            case "CameraFollowAction":
                CameraFollowAction cameraFollowAction = new CameraFollowAction(ownEvent);
                return cameraFollowAction.FromXml(xml);
            case "MaskAction":
                MaskAction createMaskAction = new MaskAction(ownEvent);
                return createMaskAction.FromXml(xml);
            case "FocusUIAction":
                FocusUIAction focusUIAction = new FocusUIAction(ownEvent);
                return focusUIAction.FromXml(xml);
            case "FocusObjectAction":
                FocusObjectAction focusObjectAction = new FocusObjectAction(ownEvent);
                return focusObjectAction.FromXml(xml);
            case "MovePlayerAction":
                MovePlayerAction movePlayerAction = new MovePlayerAction(ownEvent);
                return movePlayerAction.FromXml(xml);
            case "ConversationAction":
                ConversationAction conversationAction = new ConversationAction(ownEvent);
                return conversationAction.FromXml(xml);
            case "EnterPVEAction":
                EnterPVEAction enterPVEAction = new EnterPVEAction(ownEvent);
                return enterPVEAction.FromXml(xml);
            case "BackToLobbyAction":
                BackToLobbyAction backToLobbyAction = new BackToLobbyAction(ownEvent);
                return backToLobbyAction.FromXml(xml);
            case "OpenUIAction":
                OpenUIAction openUIAction = new OpenUIAction(ownEvent);
                return openUIAction.FromXml(xml);
            case "ShowInformationAction":
                ShowInformationAction showInformationAction = new ShowInformationAction(ownEvent);
                return showInformationAction.FromXml(xml);
            case "SetGameObejctVisibleAction":
                SetObjectVisibleAction setObjectVisibleAction = new SetObjectVisibleAction(ownEvent);
                return setObjectVisibleAction.FromXml(xml);
            case "SetPlayerTargetAction":
                SetPlayerTargetAction setPlayerTargetAction = new SetPlayerTargetAction(ownEvent);
                return setPlayerTargetAction.FromXml(xml);
            case "WaitForOpenUIAction":
                WaitForOpenUIAction waitForOpenUIAction = new WaitForOpenUIAction(ownEvent);
                return waitForOpenUIAction.FromXml(xml);
            // Any element name not listed above is resolved by the base implementation with the
            // same node and owning event.
            default:
                return base.LoadActionFromXml(xml, ownEvent);
        }
    }

    /// <summary>
    /// The id is not used: whatever id is asked for, the local player comes back.
    /// </summary>
    public override Zenlebex.Sqs.Common.Class.Player GetPlayer(uint id)
    {
        return GameNetwork.LocalPlayer;
    }

    /// <summary>
    /// The flags are read from the local player whatever id is passed; indexs is handed straight to
    /// GetEventFlags.
    /// </summary>
    public override bool[] GetPlayerEventFlag(uint id, int[] indexs)
    {
        return GameNetwork.LocalPlayer.GetEventFlags(indexs);
    }

    /// <summary>
    /// There is no player id here; the flag is always written on the local player.
    /// </summary>
    public override void SetPlayerEventFlag(int index, bool value)
    {
        GameNetwork.LocalPlayer.SetEventFlag(index, value);
    }
}
