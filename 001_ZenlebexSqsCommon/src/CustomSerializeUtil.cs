/*
 * Registers with the client's Photon peer a serializer and deserializer pair for each custom type,
 * so values of these types can travel in operation parameters and events. The nine value types are
 * handed over with CustomTypeSerializer's methods. Each protocol struct goes through Register<T>,
 * which wraps the struct's own Serialize and Deserialize into the object-based delegates Photon
 * expects. The class holds no state beyond its one shared instance, and
 * RegisterSerializeDataClient has to run before any message carrying these types is sent or
 * received.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Registers every type that travels in Photon messages but is not a Photon built-in: the
    /// vector and System value types of CustomTypeSerializer and the protocol data structs, each
    /// under its CustomTypeCode.
    /// </summary>
    public class CustomSerializeUtil
    {
        /// <summary>
        /// The single shared instance, created when the class is first used; it carries no fields,
        /// so every caller gets the same stateless registrar.
        /// </summary>
        private static readonly CustomSerializeUtil _instance = new CustomSerializeUtil();

        public static CustomSerializeUtil Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Hands each type to register, the client's PhotonPeer.RegisterType. A type the register
        /// refuses (already registered) is skipped.
        /// </summary>
        public void RegisterSerializeDataClient(Func<Type, byte, SerializeMethod, DeserializeMethod, bool> register)
        {
            // Each CustomTypeCode, cast to a byte, is the code that marks a value of that type in
            // a message, so sender and receiver must pair the same code with the same type.
            register(typeof(Vector2), (byte)CustomTypeCode.Vector2, CustomTypeSerializer.SerializeVector2, CustomTypeSerializer.DeserializeVector2);
            register(typeof(Vector3), (byte)CustomTypeCode.Vector3, CustomTypeSerializer.SerializeVector3, CustomTypeSerializer.DeserializeVector3);
            register(typeof(Vector4), (byte)CustomTypeCode.Vector4, CustomTypeSerializer.SerializeVector4, CustomTypeSerializer.DeserializeVector4);
            register(typeof(Guid), (byte)CustomTypeCode.Guid, CustomTypeSerializer.SerializeGuid, CustomTypeSerializer.DeserializeGuid);
            register(typeof(DateTime), (byte)CustomTypeCode.DateTime, CustomTypeSerializer.SerializeDateTime, CustomTypeSerializer.DeserializeDateTime);
            register(typeof(TimeSpan), (byte)CustomTypeCode.TimeSpan, CustomTypeSerializer.SerializeTimeSpan, CustomTypeSerializer.DeserializeTimeSpan);
            register(typeof(ulong), (byte)CustomTypeCode.Ulong, CustomTypeSerializer.SerializeUlong, CustomTypeSerializer.DeserializeUlong);
            register(typeof(uint), (byte)CustomTypeCode.Uint, CustomTypeSerializer.SerializeUint, CustomTypeSerializer.DeserializeUint);
            register(typeof(ushort), (byte)CustomTypeCode.Ushort, CustomTypeSerializer.SerializeUshort, CustomTypeSerializer.DeserializeUshort);

            // The code a struct is listed under decides which Deserialize the receiver runs, so
            // moving a struct to another code has to happen on both sides.
            Register<CharBookInfoTable>(register, CustomTypeCode.CharBookInfoTable);
            Register<CharInfoData>(register, CustomTypeCode.CharInfoData);
            Register<LevelInfoData>(register, CustomTypeCode.LevelInfoData);
            Register<RecommendPlayerInfoData>(register, CustomTypeCode.RecommandPlayerInfoData);
            Register<FriendInfoData>(register, CustomTypeCode.FriendInfoData);
            Register<ItemInfoData>(register, CustomTypeCode.ItemInfoData);
            Register<LootInfoData>(register, CustomTypeCode.LootInfoData);
            Register<CustomDateTime>(register, CustomTypeCode.CustomDateTime);
            Register<PvPInfoData>(register, CustomTypeCode.PvPInfoData);
            Register<PvPRecordData>(register, CustomTypeCode.PvPRecord);
            Register<SeasonWinnerData>(register, CustomTypeCode.PvPSeasonData);
            Register<MailItemData>(register, CustomTypeCode.MailItemData);
            Register<InfChlLevelInfoData>(register, CustomTypeCode.InfChlLevelInfoData);
            Register<EquipInfoData>(register, CustomTypeCode.EquipInfoData);
            Register<WBInfoData>(register, CustomTypeCode.WBInfoData);
            Register<WBPlayerInfoData>(register, CustomTypeCode.WBPlayerInfoData);
            Register<MallDayLimitedData>(register, CustomTypeCode.MallDayLimitedData);
            Register<MissionConditionData>(register, CustomTypeCode.MissionConditionData);
            Register<MissionData>(register, CustomTypeCode.MissionData);
            Register<MemberInfoData>(register, CustomTypeCode.MemberInfoData);
            Register<BillingData>(register, CustomTypeCode.BillingData);
            Register<ConfirmMsgData>(register, CustomTypeCode.ConfirmMsgData);
        }

        /// <summary>
        /// Adapts any struct implementing ICustomSerialize&lt;T&gt; to Photon's delegates. The
        /// serializer unboxes the value and lets it write its fields into a new array. The
        /// deserializer starts from a default T, has it fill itself from the received bytes and
        /// returns it boxed. The register's bool result is not looked at here either.
        /// </summary>
        private static void Register<T>(Func<Type, byte, SerializeMethod, DeserializeMethod, bool> register, CustomTypeCode code)
            where T : struct, ICustomSerialize<T>
        {
            register(typeof(T), (byte)code,
                obj =>
                {
                    // The unboxing cast throws InvalidCastException if the object handed over is
                    // not a T.
                    T src = (T)obj;
                    byte[] dest = null;
                    src.Serialize(src, ref dest);
                    return dest;
                },
                bytes =>
                {
                    // Deserialize fills the struct through its ref parameter, so this default
                    // value is both the receiver and the target.
                    T dest = new T();
                    dest.Deserialize(bytes, ref dest);
                    return dest;
                });
        }
    }
}
