/*
 * A breakable object with its own ID and a gold amount fixed at construction. Any hit that reaches
 * it while alive destroys it through OnDeath, whatever the damage, and then runs the base hit
 * handling.
 */
namespace Zenlebex.Sqs.Common.Class
{
    public class DestructibleObject : Actor
    {
        private uint _id;

        public uint ID
        {
            get
            {
                return _id;
            }
        }

        private ulong _gold;
        public ulong Gold
        {
            get { return _gold; }
            private set { _gold = value; }
        }

        public DestructibleObject(uint attributeID, ulong gold)
        {
            _id = _guids.NewGuid();
            Scale = 1;
            CollisionType = 1;
            this.AttributeID = attributeID;
            _gold = gold;
        }
		
		public override void OnHit(BulletCommon bullet)
        {
            if (IsDead)
                return;

            OnDeath(this, bullet);
            base.OnHit(bullet);
        }

    }
}
