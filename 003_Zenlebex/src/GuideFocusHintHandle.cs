/*
 * Holds the guide's highlight widgets: a circle, a bouncing arrow, a tap button, and a system
 * hint, all hidden in Awake. Each widget is placed or styled by its own setter and shown by a
 * separate visibility call, so callers set state and visibility independently. ShowInformation
 * passes the text to SystemHintHandle and activates the hint object only when it is not already
 * showing.
 */
using Zenlebex.Sqs.Common;
using UnityEngine;

public class GuideFocusHintHandle : MonoBehaviour
{
    public GameObject CircleSpriteGameObject;
    public Transform CircleSpriteTransform;
    public UISprite CircleSprite;

    public GameObject ArrowSpriteGameObject;
    public Transform ArrowSpriteTransform;
    public UISprite ArrowSprite;

    public GameObject ButtonGameObject;
    public Transform ButtonTransform;
    public UISprite ButtonSprite;
    public Collider ButtonCollider;

    public GameObject SystemHintGameObject;
    public SystemHintHandle SystemHint;

    void Awake()
    {
        CircleSpriteGameObject.SetActive(false);
        ArrowSpriteGameObject.SetActive(false);
        ButtonGameObject.SetActive(false);
        SystemHintGameObject.SetActive(false);
    }

    public void FocusHintGameObject(GameObject gameObject)
    {
    }

    public void SetCircleStatus(string spriteName, Vector3 posistion, Vector2 size)
    {
        CircleSprite.spriteName = spriteName;
        CircleSpriteTransform.localPosition = posistion;
        // Size is turned into a scale ratio against the sprite's own dimensions; for example, a
        // size of 200×100 on a 100×50 sprite gives a scale of (2, 2).
        Vector3 scale = new Vector3(size.x / CircleSprite.width, size.y / CircleSprite.height, 1);
        CircleSpriteTransform.localScale = scale;
    }

    public void SetCircleVisible(bool visible)
    {
        CircleSpriteGameObject.SetActive(visible);
    }

    public void SetArrowStatus(string spriteName, Vector3 position, Vector3 rotate)
    {
        ArrowSprite.spriteName = spriteName;
        ArrowSpriteTransform.localPosition = position;
        ArrowSpriteTransform.localEulerAngles = rotate;

        TweenPosition tweenPosition;
        tweenPosition = ArrowSpriteGameObject.GetComponent<TweenPosition>();
        // An existing tween is reused, so repeated calls reconfigure one component.
        if (tweenPosition == null)
        {
            tweenPosition = ArrowSpriteGameObject.AddComponent<TweenPosition>();
        }

        // The z rotation gives the direction (sin, cos), and the tween starts 30 units away along
        // (sin, -cos). At z 0 it starts 30 below the target and ping-pongs back and forth every
        // 0.3 s.
        Vector2 direction = new Vector2((float)System.Math.Sin(rotate.z * System.Math.PI / 180), (float)System.Math.Cos(rotate.z * System.Math.PI / 180));
        tweenPosition.@from = ArrowSpriteGameObject.transform.localPosition + new Vector3(direction.x, -direction.y, 0).normalized * 30;
        tweenPosition.to = ArrowSpriteGameObject.transform.localPosition;
        tweenPosition.style = UITweener.Style.PingPong;
        tweenPosition.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(2f, 1f, 0f, 2f));
        tweenPosition.duration = 0.3f;
    }

    public void SetArrowVisible(bool visible)
    {
        ArrowSpriteGameObject.SetActive(visible);
    }

    public void SetButtonStatus(string spriteName, float alpha, Vector3 position, Vector2 size)
    {
        ButtonSprite.spriteName = spriteName;
        ButtonSprite.alpha = alpha;
        ButtonTransform.localPosition = position;
        // Width and height are truncated to whole units, and the collider is then refitted to the
        // new size.
        ButtonSprite.width = (int)size.x;
        ButtonSprite.height = (int)size.y;
        ButtonSprite.ResizeCollider();
    }

    public void SetButtonActive(bool active)
    {
        ButtonGameObject.SetActive(active);
        // The collider is refitted after activation as well.
        ButtonSprite.ResizeCollider();
    }

    public void ShowInformation(string infomation, float time, string effect)
    {
        // The text is passed on first, and the hint object is activated only when the hint reports
        // that it is not showing.
        SystemHint.ShowInformation(infomation, time, effect);
        if (!SystemHint.IsShowing)
        {
            SystemHintGameObject.SetActive(true);
        }
    }

    public void HideInformation()
    {
        SystemHintGameObject.SetActive(false);
    }
}
