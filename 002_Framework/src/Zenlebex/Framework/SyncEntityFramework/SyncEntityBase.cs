using System;
using System.Collections.Generic;
using System.Reflection;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// An entity shared by the views at both ends of a peer. Its fields marked EntityProp are its
    /// props, keyed by byte ID; its methods marked EntityRPC take the RPCs sent to it by int ID.
    /// </summary>
    public abstract class SyncEntityBase<TPeer> where TPeer : class, ISyncPeer<TPeer>
    {
        private sealed class Members
        {
            public readonly Dictionary<byte, FieldInfo> Props = new Dictionary<byte, FieldInfo>();
            public readonly Dictionary<int, MethodInfo> RPCs = new Dictionary<int, MethodInfo>();
        }

        private static readonly Dictionary<Type, Members> _membersByType = new Dictionary<Type, Members>();

        private readonly Members _members;
        private readonly Dictionary<byte, Action<byte, object>> _propHandlers = new Dictionary<byte, Action<byte, object>>();
        private bool _destroyed;

        /// <summary>
        /// Sets each prop field found in serializedProps; keys without a field are skipped. A
        /// narrower number (a uint for a UInt64 field) is widened to the field's type.
        /// </summary>
        protected SyncEntityBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            EntityID = entityID;
            EntityTypeID = entityType;
            _members = GetMembers(GetType());
            if (serializedProps == null)
                return;
            foreach (var pair in serializedProps)
            {
                FieldInfo field;
                if (!_members.Props.TryGetValue(pair.Key, out field))
                    continue;
                field.SetValue(this, pair.Value);
            }
        }

        public int EntityID { get; private set; }

        internal byte EntityTypeID { get; private set; }

        /// <summary>
        /// The view holding the entity; null before it is added and after Destroy.
        /// </summary>
        internal SyncViewBase<TPeer> View { get; set; }

        public void AddPropertyChangeHandler(byte propID, Action<byte, object> handler)
        {
            Action<byte, object> handlers;
            _propHandlers.TryGetValue(propID, out handlers);
            _propHandlers[propID] = handlers + handler;
        }

        public void RemovePropertyChangeHandler(byte propID, Action<byte, object> handler)
        {
            Action<byte, object> handlers;
            if (_propHandlers.TryGetValue(propID, out handlers))
                _propHandlers[propID] = handlers - handler;
        }

        /// <summary>
        /// Calls the handlers of propID with the prop's current value (null if no field has that ID).
        /// </summary>
        public void InvokePropertyChangeHandler(byte propID)
        {
            Action<byte, object> handlers;
            if (!_propHandlers.TryGetValue(propID, out handlers) || handlers == null)
                return;
            FieldInfo field;
            handlers(propID, _members.Props.TryGetValue(propID, out field) ? field.GetValue(this) : null);
        }

        /// <summary>
        /// Removes the entity from its view, then calls OnDestroyed. Later calls do nothing.
        /// </summary>
        public void Destroy()
        {
            if (_destroyed)
                return;
            _destroyed = true;
            if (View != null)
                View.RemoveEntity(this);
            View = null;
            OnDestroyed();
        }

        protected virtual void OnDestroyed()
        {
        }

        /// <summary>
        /// Sends the RPC to this entity on the far side of every peer of the view. args must match
        /// the far handler's parameters in count, order and type.
        /// </summary>
        protected void SendRPC(int rpcID, params object[] args)
        {
            if (View == null)
            {
                CommonLogger.Warn("[SyncEntityBase.SendRPC] entity " + EntityID + " has no view, RPC " + rpcID + " dropped");
                return;
            }
            View.SendRPC(EntityID, rpcID, args ?? new object[0]);
        }

        internal Dictionary<byte, object> SerializeProps()
        {
            var props = new Dictionary<byte, object>();
            foreach (var pair in _members.Props)
                props[pair.Key] = pair.Value.GetValue(this);
            return props;
        }

        /// <summary>
        /// Calls the EntityRPC method of rpcID with args bound to its parameters; an unknown ID or
        /// args that do not bind are logged and dropped.
        /// </summary>
        internal void InvokeRPC(int rpcID, object[] args)
        {
            MethodInfo method;
            if (!_members.RPCs.TryGetValue(rpcID, out method))
            {
                CommonLogger.Warn("[SyncEntityBase.InvokeRPC] " + GetType().Name + " has no RPC " + rpcID);
                return;
            }
            object[] bound = Bind(method.GetParameters(), args);
            if (bound == null)
            {
                CommonLogger.Error("[SyncEntityBase.InvokeRPC] arguments do not match " + method.Name);
                return;
            }
            method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, bound, null);
        }

        /// <summary>
        /// Binds args by count, order and type. A params array takes the remaining args, or the
        /// one remaining arg when it already is such an array. Null when they do not match.
        /// </summary>
        private static object[] Bind(ParameterInfo[] parameters, object[] args)
        {
            int fixedCount = parameters.Length;
            Type restType = null;
            if (fixedCount > 0 && parameters[fixedCount - 1].IsDefined(typeof(ParamArrayAttribute), false))
                restType = parameters[--fixedCount].ParameterType;
            if (args.Length < fixedCount || (restType == null && args.Length > fixedCount))
                return null;
            var bound = new object[parameters.Length];
            for (int i = 0; i < fixedCount; i++)
            {
                if (!Fits(parameters[i].ParameterType, args[i]))
                    return null;
                bound[i] = args[i];
            }
            if (restType == null)
                return bound;
            if (args.Length == fixedCount + 1 && Fits(restType, args[fixedCount]))
            {
                bound[fixedCount] = args[fixedCount];
                return bound;
            }
            Type elementType = restType.GetElementType();
            Array rest = Array.CreateInstance(elementType, args.Length - fixedCount);
            for (int i = fixedCount; i < args.Length; i++)
            {
                if (!Fits(elementType, args[i]))
                    return null;
                rest.SetValue(args[i], i - fixedCount);
            }
            bound[fixedCount] = rest;
            return bound;
        }

        private static bool Fits(Type type, object value)
        {
            return value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);
        }

        /// <summary>
        /// Collects the prop fields and RPC methods of type and its bases once per type. RPC
        /// methods are taken where they are declared; calling them reaches their overrides.
        /// </summary>
        private static Members GetMembers(Type type)
        {
            Members members;
            if (_membersByType.TryGetValue(type, out members))
                return members;
            members = new Members();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    var prop = field.GetCustomAttribute<EntityPropAttribute>(false);
                    if (prop != null && !members.Props.ContainsKey(prop.ID))
                        members.Props.Add(prop.ID, field);
                }
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    var rpc = method.GetCustomAttribute<EntityRPCAttribute>(false);
                    if (rpc != null && !members.RPCs.ContainsKey(rpc.ID))
                        members.RPCs.Add(rpc.ID, method);
                }
            }
            _membersByType[type] = members;
            return members;
        }
    }
}
