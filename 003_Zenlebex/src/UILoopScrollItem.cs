/*
 * A single cell of a recycled scroll list: SetActive hides cells that have no data, and Init fills
 * a cell with one data entry. The base Init treats the entry as a string and writes it to the
 * first child UILabel; subclasses override it for other data.
 */
using UnityEngine;

public class UILoopScrollItem : MonoBehaviour
{
    private GameObject _gameObject;
    protected GameObject GameObject
    {
        get
        {
            // Caches lazily so access before Awake still finds the object.
            if (_gameObject == null)
            {
                _gameObject = gameObject;
            }
            return _gameObject;
        }
    }

    void Awake()
    {
        _gameObject = gameObject;
    }
    public void SetActive(bool active)
    {
        GameObject.SetActive(active);
    }

    /// <summary>
    /// 初始化
    /// 可重写该方法，根据参数来改变Item的状态
    /// </summary>
    /// <param name="data"></param>
    public virtual void Init(object data )
    {
        GameObject.SetActive(true);
        // The cast requires the entry to be a string (or null) unless a subclass overrides Init.
        gameObject.GetComponentInChildren<UILabel>().text = (string)data;
    }
}
