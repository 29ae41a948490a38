/*
 * Shows one character's star count, level text and name on a panel: Init turns the panel's
 * GameObject on and fills it, with UIUtil.SetStarNumber laying out Stars, and DeInit turns it off
 * again.
 */
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class LobbyCharacterInfoHandle : MonoBehaviour
{
    public UIWidget StarAreaWidget;
    public UILabel StarCountValue;
    public Vector3 StarCountIconPositionX = new Vector3(21.3f, 0.0f, 0.0f);
    public float CenterPositionXOfStar = 12.6f;
    public GameObject[] Stars;
    public UILabel LVLabel;
    public UILabel NameLabel;

    private GameObject _gameObject;

    private void Awake()
    {
        // Cached here, so Init and DeInit rely on Awake having run first.
        _gameObject = gameObject;
    }

    public void Init(byte star, string lv, string name)
    {
        _gameObject.SetActive(true);
        UIUtil.SetStarNumber(star, StarAreaWidget, StarCountIconPositionX, StarCountValue, CenterPositionXOfStar, ref Stars);
        LVLabel.text = lv;
        NameLabel.text = name;
    }

    public void DeInit()
    {
        _gameObject.SetActive(false);
    }
}
