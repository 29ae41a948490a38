/*
 * Bullet that hits every target actor entering its trigger while its lifetime lasts, then disables
 * its collider and removes itself once LifeTime drops below zero.
 */
using Zenlebex.Sqs.Common.Class;
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;

public class AreaEffector : BaseBullet
{
  public AreaEffector()
    : base()
  {

  }

  protected override void OnUpdate()
  {
    LifeTime -= TimeService.GameDeltaTime;
    if (LifeTime < 0)
    {
      // Disabling the collider first stops further trigger hits before the bullet is handed to
      // BulletManager.
      this.collider.enabled = false;
      BulletManager.RemoveBullet(this);
    }
  }
  private void OnTriggerEnter(Collider collider)
  {
    if (!this.IsTarget(collider) || this.IsSpawnerDead)
    {
      return;
    }

    BaseActorComponent com = collider.gameObject.GetComponent<BaseActorComponent>();
    if (com != null)
    {
      Actor actor = com.Actor;
      actor.OnHit(this._bulletCommon);
      BulletShakeCamera();
    }

  } 
}
