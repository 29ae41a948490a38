using UnityEngine;

/// <summary>
/// Guide hint text that hides its object again after the given number of seconds, with an optional
/// effect shown while it is up.
/// </summary>
public class SystemHintHandle : MonoBehaviour
{
    public UILabel InfoLabel;

    private float _remainTime;
    private string _effect;

    /// <summary>
    /// True while the hint object is shown.
    /// </summary>
    public bool IsShowing
    {
        get { return gameObject.activeSelf; }
    }

    public void ShowInformation(string information, float time, string effect)
    {
        InfoLabel.text = information;
        _remainTime = time;
        _effect = effect;
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(_effect))
        {
            EffectManager.Instance.StartEffect(gameObject, _effect);
        }
    }

    void Update()
    {
        _remainTime -= Time.deltaTime;
        if (_remainTime <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
