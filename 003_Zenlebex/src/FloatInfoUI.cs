/*
 * A pooled floating label. After OnInit, it follows a world point projected to the screen, drifts
 * by an offset, grows, fades in, holds, fades out, and then despawns itself. Update is idle until
 * OnInit runs, and OnSpawned and OnDespawned clear the flag so a reused instance waits for a fresh
 * OnInit. All timing advances by TimeService.GameDeltaTime.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class FloatInfoUI : MonoBehaviour {

    private float CurrentTime = 0f;
    public float DisplayTime = 0.5f;
    public float FadeOutTime = 0.2f;
    public float FadeInTime = 0.2f;

    private float FadeInDelta;
    private float FadeOutDelta;

    public Vector3 StartScenePos;
    public Vector3 StartPos;
    public Vector3 RandomPosRange;
    public Vector3 PosOffset = Vector3.zero;
    public float PosOffsetTime = 0.5f;
    public Vector3 FixPos = Vector3.zero;
    private Vector3 PosDelta;
    public float StartSize = 1f;
    public float TargetSize = 1.2f;
    public float SizeOffsetTime = 0.5f;
    private float SizeDelta;
    private Vector3 InitialScale;
    private Vector3 CurrentScale;

    public UILabel Label;
    private bool _beInit = false;

    private Camera _mainCamera;
    public Color InfoColor
    {
        set
        {
            if (null != Label)
            {
                Label.color = value;
            }
        }
    }

    private string m_InfoText;
    public string InfoText
    {
        get { return m_InfoText; }
        set 
        {
            m_InfoText = value;
            if (null != Label)
            {
                Label.text = m_InfoText;
            }
        }
    }

    void Start()
    {
    }

    void OnSpawned()
    {
        _beInit = false;
    }

    void OnDespawned()
    {
        _beInit = false;
    }
    
    public void OnInit()
    {
        CurrentTime = 0f;
        _mainCamera = Camera.main;

        StartPos = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;

        // A zero duration falls back to rate 1 instead of dividing by zero. For example,
        // FadeInTime 0.1 gives 10 alpha per second, so alpha reaches about 1 after 0.1 s.
        if (0f == FadeInTime)
        {
            FadeInDelta = 1f;
        }
        else
        {
            FadeInDelta = 1f / FadeInTime;
        }

        if (0f == FadeOutTime)
        {
            FadeOutDelta = 1f;
        }
        else
        {
            FadeOutDelta = 1f / FadeOutTime;
        }
        // Per-second growth; for example, StartSize 0.01 to TargetSize 1.5 over 0.3 s gives about
        // 4.97 per second.
        if (0f == SizeOffsetTime)
        {
            SizeDelta = TargetSize - StartSize;
        }
        else
        {
            SizeDelta = (TargetSize - StartSize) / SizeOffsetTime;
        }
        InitialScale = transform.localScale;
        transform.localScale = InitialScale * StartSize;

        // X gets a random value centred on zero (range 100 gives -50 to 50) plus FixPos.x, while Y
        // only adds upward (0 to range) plus FixPos.y. PosOffset is added to rather than reset, so
        // callers assign it before every OnInit. Example: 40 + 0 + 150 = 190 over 0.5 s gives
        // PosDelta.y 380 per second.
        PosOffset.x += Random.Range(0f, RandomPosRange.x) - (RandomPosRange.x / 2f) + FixPos.x;
        PosOffset.y += Random.Range(0f, RandomPosRange.y) + FixPos.y;
        PosDelta = PosOffset / PosOffsetTime;

        if (null != Label)
        {
            Label.alpha = 0f;
            Label.depth = 2;
        }

        transform.localPosition = StartPos;
        _beInit = true;
    }
    void Update()
    {
        if (!_beInit)
            return;

        if (_mainCamera == null)
        {
            _mainCamera = Camera.main;
        }

        CurrentTime += TimeService.GameDeltaTime;

        if (CurrentTime <= PosOffsetTime)
        {
            // The drift stops once PosOffsetTime has passed, and the label stays at its offset
            // from then on.
            StartPos = StartPos + (PosDelta * TimeService.GameDeltaTime);
        }
        // The screen point is shifted so the origin is the screen centre, then scaled by the NGUI
        // camera's orthographic size, and re-projected every frame so the label follows the world
        // point as the camera moves.
        Vector3 pos = _mainCamera.WorldToScreenPoint(StartScenePos);
        pos.x -= _mainCamera.pixelRect.width / 2f;
        pos.x *= UIManager.Instance.NGUICamera1.orthographicSize;
        pos.y -= _mainCamera.pixelRect.height / 2f;
        pos.y *= UIManager.Instance.NGUICamera1.orthographicSize;
        transform.localPosition = pos + StartPos;

        if (CurrentTime <= SizeOffsetTime)
        {
            StartSize += SizeDelta * TimeService.GameDeltaTime;
        }
        transform.localScale = InitialScale * StartSize;

        // Phases, for example with FadeIn 0.1, Display 0.3 and FadeOut 0.2: fade in to 0.1 s, hold
        // to 0.4 s, fade out to 0.6 s, then despawn.
        if (CurrentTime <= FadeInTime )
        {
            Label.alpha += FadeInDelta * TimeService.GameDeltaTime;
            return;
        }
        else if (CurrentTime <= DisplayTime + FadeInTime)
        {
            return;
        }
        else if (CurrentTime <= DisplayTime + FadeInTime + FadeOutTime)
        {
            Label.alpha -= FadeOutDelta * TimeService.GameDeltaTime;
            return;
        }
        else
        {
            // Back to the pool UIManager.SpawnUI took it from.
            Zenlebex.Framework.ResourceManager.Despawn(Zenlebex.Framework.PoolType.Asset, gameObject);
        }
    }
}
