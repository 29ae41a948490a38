/*
 * Client-side view that keeps a single LobbyAgent for the player, built from entity data the
 * server sends through GamePeer. It never creates entities on its own side. When the server sends
 * the player entity again with the same ID, the existing agent is patched in place, one property
 * at a time. A change handler fires for each value that differs, and no new entity is made. An
 * entity with a different ID replaces the agent, and callers drive the view through Update.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.SyncEntityFramework;
using LobbyAgentProperty = LobbyAgent.Prop;

public class LobbyView : SyncViewBase<GamePeer>
{
	#region Construction
	public LobbyView()
		: base(0)
	{
		CommonLogger.Debug("[LobbyView.(+)]");
	}
	#endregion

	#region Agent
	/// <summary>
	/// Set only by OnCreateEntityFromPeer, and null until the first ServerPlayer entity arrives.
	/// </summary>
	public LobbyAgent Agent
	{
		get;
		private set;
	}
	#endregion

	#region Methods
	/// <summary>
	/// Always returns null, because entities in this view come only from the peer.
	/// </summary>
	protected override SyncEntityBase<GamePeer> OnCreateEntityFromView(int entityID, byte entityType, object state)
	{
		return null; // Client session never create entity from view !
	}

	protected override SyncEntityBase<GamePeer> OnCreateEntityFromPeer(GamePeer peer,
		int entityID, byte entityType, Dictionary<byte, object> serializedProps)
	{
		switch (entityType)
		{
		case EntityType.ServerPlayer:
			{
				// A matching ID means a refresh of the known player, not a new entity. Every key
				// read below must be present and boxed as exactly the cast type. Otherwise the
				// indexer throws KeyNotFoundException or the unboxing throws InvalidCastException;
				// for example, a GamePoint boxed as int fails the uint cast.
				if (this.Agent != null && this.Agent.EntityID == entityID)
				{
					var tmpstr = (string)serializedProps[(byte)LobbyAgentProperty.Nickname];
					// Properties are compared and written one by one in this order. A handler
					// fired for Nickname therefore runs while later properties such as GamePoint
					// still hold their old values. If GamePoint goes from 100 to 120 and nothing
					// else changes, only the GamePoint handler fires.
					if(this.Agent.Nickname != tmpstr)
					{
						this.Agent.Nickname = tmpstr;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.Nickname);
					}
					var tmpu = (uint)serializedProps[(byte)LobbyAgentProperty.GamePoint];
					if(this.Agent.GamePoint != tmpu)
					{
						this.Agent.GamePoint = tmpu;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.GamePoint);
					}
					
					tmpu = (uint)serializedProps[(byte)LobbyAgentProperty.MallPoint];
					if(this.Agent.MallPoint != tmpu)
					{
						this.Agent.MallPoint = tmpu;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MallPoint);
					}
					
					tmpu = (uint)serializedProps[(byte)LobbyAgentProperty.FriendPoint];
					if(this.Agent.FriendPoint != tmpu)
					{
						this.Agent.FriendPoint = tmpu;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.FriendPoint);
					}
					
					tmpu = (uint)serializedProps[(byte)LobbyAgentProperty.Energy];
					if(this.Agent.Energy != tmpu)
					{
						this.Agent.Energy = tmpu;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.Energy);
					}
					
					// The DateTime and TimeSpan values below use their own equality, so any tick
					// difference counts as a change and fires the handler.
					var tmpd = (DateTime)serializedProps[(byte)LobbyAgentProperty.EnergyRecoveryTime];
					if(this.Agent.EnergyRecoveryTime != tmpd)
					{
						this.Agent.EnergyRecoveryTime = tmpd;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.EnergyRecoveryTime);
					}
					
					var tmpu8 = (byte)serializedProps[(byte)LobbyAgentProperty.CurrentTroopIndex];
					if(this.Agent.CurrentTroopIndex != tmpu8)
					{
						this.Agent.CurrentTroopIndex = tmpu8;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.CurrentTroopIndex);
					}
					
					tmpu8 = (byte)serializedProps[(byte)LobbyAgentProperty.MaxTroopAmount];
					if(this.Agent.MaxTroopAmount != tmpu8)
					{
						this.Agent.MaxTroopAmount = tmpu8;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MaxTroopAmount);
					}
					
					tmpu8 = (byte)serializedProps[(byte)LobbyAgentProperty.RankExp];
					if(this.Agent.RankExp != tmpu8)
					{
						this.Agent.RankExp = tmpu8;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.RankExp);
					}
					
					tmpu8 = (byte)serializedProps[(byte)LobbyAgentProperty.PvPRemainCount];
					if(this.Agent.PvPRemainCount != tmpu8)
					{
						this.Agent.PvPRemainCount = tmpu8;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.PvPRemainCount);
					}

					var tmptime = (TimeSpan)serializedProps[(byte)LobbyAgentProperty.PvPCDTime];
					if(this.Agent.PvPCDTime != tmptime)
					{
						this.Agent.PvPCDTime = tmptime;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.PvPCDTime);
					}
					
					var tmpuone2 = (uint)serializedProps[(byte)LobbyAgentProperty.MaxCharAmount];
					if(this.Agent.MaxCharAmount != tmpuone2)
					{
						this.Agent.MaxCharAmount = tmpuone2;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MaxCharAmount);
					}
					
					var tmpuone3 = (uint)serializedProps[(byte)LobbyAgentProperty.MaxEquipAmount];
					if(this.Agent.MaxEquipAmount != tmpuone3)
					{
						this.Agent.MaxEquipAmount = tmpuone3;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MaxEquipAmount);
					}
					
					var tmpuone4 = (uint)serializedProps[(byte)LobbyAgentProperty.MaxMaterialAmount];
					if(this.Agent.MaxMaterialAmount != tmpuone4)
					{
						this.Agent.MaxMaterialAmount = tmpuone4;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MaxMaterialAmount);
					}
					
					var tmpuone5 = (uint)serializedProps[(byte)LobbyAgentProperty.MaxInfChlPlayCount];
					if(this.Agent.MaxInfChlPlayCount != tmpuone5)
					{
						this.Agent.MaxInfChlPlayCount = tmpuone5;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MaxInfChlPlayCount);
					}
					
					var tmpuone6 = (uint)serializedProps[(byte)LobbyAgentProperty.InfChlRemainCount];
					if(this.Agent.InfChlRemainCount != tmpuone6)
					{
						this.Agent.InfChlRemainCount = tmpuone6;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.InfChlRemainCount);
					}

					var tmpuone7 = (uint)serializedProps[(byte)LobbyAgentProperty.MaxWBPlayCount];
					if(this.Agent.MaxWBPlayCount != tmpuone7)
					{
						this.Agent.MaxWBPlayCount = tmpuone7;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.MaxWBPlayCount);
					}

					var tmpuone8 = (uint)serializedProps[(byte)LobbyAgentProperty.WBRemainCount];
					if(this.Agent.WBRemainCount != tmpuone8)
					{
						this.Agent.WBRemainCount = tmpuone8;
						this.Agent.InvokePropertyChangeHandler((byte)LobbyAgentProperty.WBRemainCount);
					}
					// Returning null tells the base class no new entity was created, because the
					// existing agent was updated instead.
					return null;
				}

				// An agent with a different ID is destroyed before it is replaced, and the warning
				// reads its ID after Destroy has run.
				if (this.Agent != null)
				{
					this.Agent.Destroy();
					CommonLogger.Warn("[LobbyView.OnCreateEntityFromPeer] old Agent destroyed! " +
						"oldID=" + this.Agent.EntityID + " newID=" + entityID);
				}

				// The new agent is stored in Agent and also returned, so the base class receives
				// the same instance.
				this.Agent = new LobbyAgent(entityID, entityType, serializedProps);
				return this.Agent;
			}
		}

		// Entity types other than ServerPlayer produce no entity.
		return null;
	}

	protected override void OnPeerAttached(GamePeer peer)
	{
	}

	protected override void OnPeerDetached(GamePeer peer)
	{
	}

	/// <summary>
	/// Does no work of its own beyond forwarding to the base class's UpdateTree, so it must be
	/// called for the view's tree to be updated.
	/// </summary>
	public void Update()
	{
		UpdateTree();
	}
	#endregion
}
