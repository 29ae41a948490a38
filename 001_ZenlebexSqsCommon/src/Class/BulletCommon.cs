/*
 * Describes a bullet actor. SetAttribute looks up its behavior data by ID in BulletsAttributeData
 * and copies its collision type. The bullet also carries the skill and spawning actor that fired
 * it. Character.OnHit reads these fields to compute damage and writes the signed result back into
 * RealEffectValue.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

namespace Zenlebex.Sqs.Common.Class
{
    public class BulletCommon : Actor
    {   
        /// <summary>
        /// Creation parameters for a bullet. The nullable position and rotation let a caller leave
        /// either one unset.
        /// </summary>
        public struct SpawnParams
        {
            public uint BulletID;
            public int DataSourceID;
            public string Slot;
            public int SkillID;
            public Vector3? InitPostion;
            public Quaternion? InitRotation;
            public bool AttachSpawner;
            public Dictionary<string, object> OptionalParams; //For Behavior Tree Node's Params
        }


        private BulletsAttributeData _bulletAttributes;
        public BulletsAttributeData BulletAttributes
        {
            get { return _bulletAttributes; }
        }

        /// <summary>
        /// Signed HP change from the last hit. Character.OnHit sets it to the negated final damage,
        /// for example -90 for 90 damage.
        /// </summary>
        public int RealEffectValue;

        public int _skillID;
        public int SkillID
        {
            get { return _skillID; }
            set { _skillID = value; }
        }

        private Actor _spawner;
        public Actor Spawner
        {
            get { return _spawner; }
            set { _spawner = value; }
        }

        public SpawnParams SpawnData;

        public override void SetAttribute(uint id)
        {
            if (!BulletsAttributeData.Data.TryGetValue(id, out _bulletAttributes))
            {
                CommonLogger.Error("BulletAttributeData have no key. ID: " + id);
                return;
            }
            CollisionType = _bulletAttributes.CollisionType;
        }
    }
}
