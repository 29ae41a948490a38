/*
 * A recycling NGUI scroll list. A fixed pool of PreCreateLine lines of cells is built once. When
 * the panel scrolls past either end of the pooled area, the panel is snapped back and the cells
 * are rebound to a shifted window of the data, so any data length needs only a pool's worth of
 * objects. Awake reads cell size and per-line count from Grid, works out how many lines fit in
 * view, sizes the Grid widget, builds the pool and binds index 0. SetDatas swaps in new data and
 * rebinds. Every LateUpdate, ShowSpringPos either moves the window or springs back and fires the
 * end callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Math = System.Math;

[RequireComponent(typeof(UIScrollView))]
public class UILoopScrollView : MonoBehaviour
{
    public delegate void OnDragToEndDelegate();
    public delegate void OnDragToTopDelegate();

    /// <summary>
    /// UIGrid
    /// cell按照8，increment直线排列（increment时就不能用wrapcontent）
    /// </summary>
    public UIGrid Grid;
    /// <summary>
    /// 百分比（超拖动到顶部最大基线值）
    /// </summary>
    public float Rule = 1f;
    /// <summary>
    /// 实例化出来的可以移动的物体
    /// </summary>
    public UILoopScrollItem SampleItem;
    /// <summary>
    /// 至少放5个格子
    /// </summary>
    public int PreCreateLine = 4;
    /// <summary>
    /// 回调函数
    /// </summary>
    public OnDragToTopDelegate   OnDragToTop;

    public OnDragToEndDelegate  OnDragToEnd;

    private UIScrollView _scrollView;
    private SpringPanel _springPanel;
    private UIPanel _targetPanel;
    private UIWidget _belongWidget;

    /// <summary>
    /// 每次SetDatas以后重新赋值
    /// </summary>
    private Vector3 _initPos;
    /// <summary>
    /// 在NGUI中的SpiringPanel移动后呈现的界面偏移
    /// </summary>
    private Vector2 _initOffset;

    /// <summary>
    /// Data index bound to the first pooled cell; written only by SetTable.
    /// </summary>
    private int _currentIndex;

    #region 初始化后不变的值

    /// <summary>
    /// Defaults only; Awake replaces both with the Grid's cell size.
    /// </summary>
    private float _cellHeight = 150f;
    private float _cellWidth = 200f;
    /// <summary>
    /// 初始垂直显示的行数
    /// </summary>
    private int _visibleRowNum = 4;
    /// <summary>
    /// 初始水平显示的列数
    /// </summary>
    private int _visibleColNum = 2;
    /// <summary>
    /// 默认一行有2个
    /// </summary>
    private int _maxPerLine = 2;
    /// <summary>
    /// 通过所给数值计算得出的
    /// </summary>
    private int _totalLineNum = 2;

    /// <summary>
    /// widget.height
    /// </summary>
    private float _asbWidgetHeight;
    /// <summary>
    /// Set in SetDatas. Widget extent minus panel extent is how far the panel may scroll inside the
    /// pool before a swap or spring-back.
    /// </summary>
    private float _asbPanelHeight;
    /// <summary>
    /// widget.width
    /// </summary>
    private float _asbWidgetWidth;
    private float _asbPanelWidth;

    /// <summary>
    /// 上下动的差值
    /// </summary>
    private float _scrollViewRelativeOffset;
    /// <summary>
    /// 默认较快滑动弹簧效果
    /// </summary>
    private int _defaultStrength = 7;

    #endregion

    #region 回调函数所需要的变量

    /// <summary>
    /// 确保所给的数据集合大于当前scrollView一行或者一列所能显示出的数量
    /// </summary>
    private ArrayList _originalDatas = new ArrayList();


    /// <summary>
    /// Each flag lets its callback fire once until something resets it.
    /// </summary>
    private bool _isTriggerTopCallBack = false;
    private bool _isTriggerEndCallBack = false;
    private bool _isStayInCurrentView = false;

    /// <summary>
    /// The pool, with SampleItem first; slot i shows data entry _currentIndex + i.
    /// </summary>
    private List<UILoopScrollItem> _scrollItemList = new List<UILoopScrollItem>();

    #endregion
    private int _totalObjectNum { get { return _originalDatas.Count; } }
    private UIScrollView.Movement _scrollMovement { get { return _scrollView.movement; } }
    /// <summary>
    /// One-shot request: SetDatas reads it and then clears it.
    /// </summary>
    public bool IsStayInCurrentView 
    {
        get
        {
            return _isStayInCurrentView;
        }
        set
        {
            _isStayInCurrentView = value;
        }
    }

    #region Unity Frame Method
    void Awake()
    {
        _targetPanel = gameObject.GetComponent<UIPanel>();
        _scrollView = gameObject.GetComponent<UIScrollView>();
       
        _initPos = gameObject.transform.localPosition;
        _initOffset = _targetPanel.clipOffset;
        // _scrollView sits on this same GameObject, so this is the panel already held in
        // _targetPanel.
        _scrollView.GetComponent<UIPanel>().cullWhileDragging = true;
        _springPanel = gameObject.GetComponent<SpringPanel>();
        _belongWidget = Grid.gameObject.GetComponent<UIWidget>();

        _cellHeight = Grid.cellHeight;
        _cellWidth = Grid.cellWidth;
        _maxPerLine = Grid.maxPerLine;
        

        if (_scrollMovement == UIScrollView.Movement.Vertical)
        {
            // Example: a 600-high panel with 150-high cells shows 4 rows. PreCreateLine is then
            // raised to at least 5, so one pooled line always lies beyond the view.
            _visibleRowNum = (int)Math.Ceiling (Mathf.Abs(_targetPanel.height) / _cellHeight);
            _visibleColNum = _maxPerLine;
            PreCreateLine = PreCreateLine >= _visibleRowNum + 1 ? PreCreateLine : _visibleRowNum + 1;

            // Sizes the Grid widget to the whole pool: with 2 per line and 5 lines of 200x150
            // cells, 400x750.
            _belongWidget.SetDimensions(_visibleColNum *  (int)Math.Ceiling(_cellWidth),  PreCreateLine *  (int)Math.Ceiling(_cellHeight)); 
        }
        else
        {
            _visibleRowNum = _maxPerLine;
            _visibleColNum =  (int)Math.Ceiling (Mathf.Abs(_targetPanel.width) / _cellWidth);
            PreCreateLine = PreCreateLine >= _visibleColNum + 1 ? PreCreateLine : _visibleColNum + 1;

            _belongWidget.SetDimensions(PreCreateLine *  (int)Math.Ceiling(_cellWidth),  _visibleRowNum *  (int)Math.Ceiling(_cellHeight)); 
        }

        // SampleItem becomes pool slot 0, so PreCreateItems only creates the remaining slots.
        _scrollItemList.Add(SampleItem);

        // The data list is still the empty one from its initializer here, so this yields 0;
        // SetDatas computes it again.
        _totalLineNum = (int)Math.Ceiling((double)(_totalObjectNum / _maxPerLine));

        // 先把item加载完
        PreCreateItems();

        // With no data yet, this deactivates every pooled cell, SampleItem included.
        SetTable(0);
    }

    void Start()
    {
        Bounds b = _scrollView.bounds;
        // If the first layout sits out of bounds by more than Rule, the Grid is shifted once by
        // the constrain offset.
        Vector3 offset = _targetPanel.CalculateConstrainOffset(b.min, b.max);
        if (offset.magnitude > Rule)
        {
            Grid.gameObject.transform.localPosition += offset;
        }

        // SpringPanel strength used by the spring-back branches of ShowSpringPos.
        _springPanel.strength = _defaultStrength;
    }

    void OnEnable()
    {
        // Lays the cells out again whenever the list is re-enabled.
        Grid.Reposition();
    }

    void LateUpdate()
    {
        ShowSpringPos();
    }
    #endregion


    /// <summary>
    /// 设置所有item数据
    /// </summary>
    /// <param name="datas"></param>
    public void SetDatas(ArrayList datas)
    {
        // 临时取消再去掉！！ 为了回到第一行
        if (_springPanel.enabled)
        {
            // The spring is turned off so it cannot drag the panel toward an old target while the
            // view is reset.
            _springPanel.enabled = false;
        }  

        _originalDatas = datas;
        // Only the end flag is re-armed here, since new data may extend past the old end.
        _isTriggerEndCallBack = false;

        #region 每次SetDatas之后需要更改的值
        // Example: 9 items at 2 per line gives ceil(4.5) = 5 lines.
        _totalLineNum = (int)Math.Ceiling((double)_totalObjectNum / (double)_maxPerLine);
        // 需要移动的尺寸
        if (_scrollMovement == UIScrollView.Movement.Vertical)
        {
            // The widget takes the full pool height when the data fills the pool, otherwise the
            // visible height. With a pool of 5 and 4 visible rows of 150: 5 lines give 750, and 3
            // lines give 600.
            _belongWidget.SetDimensions(_visibleColNum *  (int)Math.Ceiling(_cellWidth),  (_totalLineNum >= PreCreateLine ? PreCreateLine : _visibleRowNum) *  (int)Math.Ceiling(_cellHeight)); 
            // The magnitude of the widget's bottom drawing edge is taken as its height.
            _asbWidgetHeight = Mathf.Abs(_belongWidget.drawingDimensions.y);
            _asbPanelHeight = Mathf.Abs(_targetPanel.height);
        }
        else
        {
            _belongWidget.SetDimensions( (_totalLineNum >= PreCreateLine ? PreCreateLine : _visibleColNum) *  (int)Math.Ceiling(_cellWidth),  _visibleRowNum *  (int)Math.Ceiling(_cellHeight)); 
            // The magnitude of the widget's right drawing edge is taken as its width.
            _asbWidgetWidth = Mathf.Abs(_belongWidget.drawingDimensions.z);
            _asbPanelWidth = Mathf.Abs(_targetPanel.width);
        }

        // Unless the caller asked to stay, the view returns to the start and binds from index 0.
        // Otherwise the new data is bound at the current index.
        if (!IsStayInCurrentView)
        {
            // 视口的位置要复原
            _targetPanel.transform.localPosition = _initPos;
            _targetPanel.clipOffset = _initOffset;

            SetTable(0);
        }
        else
        {
            IsStayInCurrentView = false;
            SetTable(_currentIndex);
        }
        #endregion
        // Repositions after binding, so cells that were just shown or hidden are laid out again.
        Grid.Reposition();
    }

    public List<UILoopScrollItem> GetScrollItems()
    {
        // Returns the live pool list itself, not a copy.
        return _scrollItemList;
    }

    /** 跳转到指定位置 */
    public void JumpToTarget(int targetIndex)
    {
        if (_springPanel.enabled)
        {
            _springPanel.enabled = false;
        }

        // Any zero or negative target shows the start of the list.
        if (targetIndex <= 0)
        {
            _targetPanel.transform.localPosition = _initPos;
            _targetPanel.clipOffset = _initOffset;

            SetTable(0);
        }
        else
        {
            if (_scrollMovement == UIScrollView.Movement.Vertical)
            {
                // If the target's line plus the visible rows would pass the last line, the panel
                // goes to the far limit and the pool binds the last PreCreateLine lines. Example:
                // 20 items at 2 per line make 10 lines; with 4 visible and a pool of 5, target 15
                // gives 7 + 4 > 10, so binding starts at (10 - 5) * 2 = 10. Target 6 gives 3 + 4 ≤
                // 10, so it binds from 6 at the top.
                if (targetIndex / _maxPerLine + _visibleRowNum > _totalLineNum)
                {
                    _targetPanel.transform.localPosition = new Vector3(_initPos.x, _initPos.y + (_asbWidgetHeight - _asbPanelHeight));
                    _targetPanel.clipOffset = new Vector2(_initOffset.x, _initOffset.y - (_asbWidgetHeight - _asbPanelHeight));
                    SetTable(Math.Max(0, (_totalLineNum - PreCreateLine) * _maxPerLine));
                }
                else
                {
                    _targetPanel.transform.localPosition = _initPos;
                    _targetPanel.clipOffset = _initOffset;
                    // Rounds down to the start of a line: target 7 at 2 per line binds from 6.
                    SetTable(targetIndex - targetIndex % _maxPerLine);
                }
            }
            else
            {
                if (targetIndex / _maxPerLine + _visibleColNum > _totalLineNum)
                {
                    // Horizontal version of the far-limit jump: the panel moves left while the
                    // clip offset moves right by the same amount.
                    _targetPanel.transform.localPosition = new Vector3(_initPos.x - (_asbWidgetWidth - _asbPanelWidth), _initPos.y, 0f);
                    _targetPanel.clipOffset = new Vector2(_initOffset.x + (_asbWidgetWidth - _asbPanelWidth), _initOffset.y);
                    SetTable(Math.Max(0, (_totalLineNum - PreCreateLine) * _maxPerLine));
                }
                else
                {
                    _targetPanel.transform.localPosition = _initPos;
                    _targetPanel.clipOffset = _initOffset;
                    SetTable(targetIndex - targetIndex % _maxPerLine);
                }
            }
        }
    }

    /// <summary>
    /// Moves the window by the pool lines that lie outside the view. Example: a pool of 5 lines, 4
    /// visible and 2 per line moves 2 items per call.
    /// </summary>
    private void updateTable(bool goNext)
    {
        if (goNext)
        {
            if (_scrollMovement == UIScrollView.Movement.Vertical)
            {
                // Example: _currentIndex 6, 2 per line, pool 5, 4 visible gives 6 + 2 * 1 = 8.
                int i = _currentIndex + _visibleColNum * (PreCreateLine - _visibleRowNum);
                if (i >= _originalDatas.Count - _visibleRowNum * _visibleColNum)
                {
                    // 恰好能取完
                    if (i % _maxPerLine == 0)
                    {
                        i = _currentIndex + (PreCreateLine - _visibleRowNum) * _visibleColNum;
                    }
                    else
                    {
                        i = _currentIndex + (PreCreateLine - _visibleRowNum) * _visibleColNum;
                    }
                }

                SetTable(i);
            }
            else
            {
                int i = _currentIndex + _visibleRowNum * (PreCreateLine - _visibleColNum);
                if (i >= _originalDatas.Count - _visibleColNum * _visibleRowNum)
                {
                    // 恰好能取完
                    if (i % _maxPerLine == 0)
                    {
                        i = _currentIndex + (PreCreateLine - _visibleColNum) * _visibleRowNum;
                    }
                    else
                    {
                        i = _currentIndex + (PreCreateLine - _visibleColNum) * _visibleRowNum;
                    }
                }
                SetTable(i);
            }
        }
        else
        {
            if (_scrollMovement == UIScrollView.Movement.Vertical)
            {
                // Moves back by the same amount, clamped at 0 so the window never starts before
                // the data.
                int i = _currentIndex - _visibleColNum * (PreCreateLine - _visibleRowNum);
                if (i < 0)
                {
                    i = 0;
                }

                SetTable(i);
            }
            else
            {
                int i = _currentIndex - _visibleRowNum * (PreCreateLine - _visibleColNum);
                if (i < 0)
                {
                    i = 0;
                }

                SetTable(i);
            }
        }
    }

    private void SetTable(int index)
    {
        // Binds pool slot i to data entry index + i and hides slots past the end of the data.
        // Example: 9 entries, 10 slots and index 0 hide slot 9; the base Init makes a bound slot
        // active again.
        _currentIndex = index;

        for (int i = 0; i < _scrollItemList.Count; i++)
        {
            if (_originalDatas.Count> index + i)
            {
                _scrollItemList[i].Init(_originalDatas[index + i]);
            }
            else
            {
                _scrollItemList[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// 超出界限反弹
    /// </summary>
    private void ShowSpringPos()
    {
        // The spring is switched off every frame and turned back on only in a spring-back branch
        // below. It therefore acts only while the content stays over a limit by more than Rule.
        _springPanel.enabled = false;
        Bounds b = _scrollView.bounds;

        // The offset that would bring the content back inside the panel; only its size is used, as
        // the trigger.
        Vector3 offset = _targetPanel.CalculateConstrainOffset(b.min, b.max);

        if (_scrollMovement == UIScrollView.Movement.Vertical)
        {
            #region aaaaaa

            if (offset.magnitude > Rule)
            {
                // The panel has moved past the far limit (start plus widget minus panel height),
                // so the view is beyond the last pooled line.
                if (_targetPanel.transform.localPosition.y > _initPos.y + (_asbWidgetHeight - _asbPanelHeight))
                {
                    // Overshoot past the limit; it is carried into the jump so the swap keeps the
                    // distance already scrolled.
                    _scrollViewRelativeOffset = _targetPanel.transform.localPosition.y - (_initPos.y + (_asbWidgetHeight - _asbPanelHeight));

                    // There is more data after the pool, so the window moves forward instead of
                    // bouncing.
                    if (_currentIndex + _scrollItemList.Count < _totalObjectNum)
                    {
                        _targetPanel.transform.localPosition = _initPos;
                        _targetPanel.clipOffset = _initOffset;

                        // The panel restarts at the start and moves by visible rows times cell
                        // height minus panel height, plus the overshoot. The gap to the old limit
                        // equals the (PreCreateLine - visible) lines that updateTable skips, so
                        // the same rows stay on screen. Example: limit 150 and overshoot 10 put
                        // the panel at 10, with the pool starting one line later.
                        _scrollView.MoveRelative(
                            new Vector3(0f,
                                _cellHeight * _visibleRowNum - _asbPanelHeight + _scrollViewRelativeOffset,
                                0f)
                                );
                        updateTable(true);
                        // Leaving the top re-arms OnDragToTop.
                        _isTriggerTopCallBack = false;
                    }
                    else
                    {
                        // No more data, so the spring pulls the panel back to the far limit.
                        _springPanel.target = new Vector3(_initPos.x, _initPos.y + (_asbWidgetHeight - _asbPanelHeight));
                        _springPanel.enabled = true;
                        // Each end callback fires once per arrival; it can fire again after new
                        // data is set or the view moves away through a swap in the other direction.
                        if (OnDragToEnd != null && _isTriggerEndCallBack == false)
                        {
                            OnDragToEnd();
                            _isTriggerEndCallBack = true;
                        }
                    }
                }
                else if (_targetPanel.transform.localPosition.y < _initPos.y)
                {
                    // Earlier data exists, so the window moves back. The panel goes to the far
                    // limit and then back by visible rows times cell height minus panel height,
                    // which offsets the lines updateTable moves back; no overshoot is carried
                    // here.
                    if (_currentIndex > 0)
                    {
                        _targetPanel.transform.localPosition = new Vector3(_initPos.x, _initPos.y + (_asbWidgetHeight - _asbPanelHeight));
                        _targetPanel.clipOffset = new Vector2(_initOffset.x, _initOffset.y - (_asbWidgetHeight - _asbPanelHeight));

                        _scrollView.MoveRelative(
                            new Vector3(0f,
                                -(_cellHeight * _visibleRowNum - _asbPanelHeight),
                                0f)
                                );

                        updateTable(false);
                        // Leaving the end re-arms OnDragToEnd.
                        _isTriggerEndCallBack = false;
                    }
                    else
                    {
                        // At the start of the data, the spring pulls the panel back to its initial
                        // position and OnDragToTop fires once.
                        _springPanel.target = _initPos;
                        _springPanel.enabled = true;
                        if (OnDragToTop != null && _isTriggerTopCallBack == false)
                        {
                            OnDragToTop();
                            _isTriggerTopCallBack = true;
                        }
                    }
                }
            }

            #endregion
        }
            #region bbbbbb
        else
        {
            if (offset.magnitude > Rule)
            {
                // Horizontal: x decreases as the content scrolls, so being below start minus the
                // spare width means the panel is past the far limit.
                if (_targetPanel.transform.localPosition.x < _initPos.x - (_asbWidgetWidth - _asbPanelWidth))
                {
                    // Combines the constrain offset's x with how far the panel is past the left
                    // limit.
                    _scrollViewRelativeOffset = offset.x - (_targetPanel.transform.localPosition.x - (_initPos.x -  (_asbWidgetWidth - _asbPanelWidth)));
                    if (_currentIndex + _scrollItemList.Count < _totalObjectNum)// 还有下一组数据
                    {
                        _targetPanel.transform.localPosition = _initPos;
                        _targetPanel.clipOffset = _initOffset;

                        // Mirror of the vertical forward swap, with the movement negative along x.
                        _scrollView.MoveRelative(
                            new Vector3(
                                -(_cellWidth * _visibleColNum - _asbPanelWidth) - _scrollViewRelativeOffset,
                                0f,
                                0f)
                                );
                        updateTable(true);
                        _isTriggerTopCallBack = false;
                    }
                    else
                    {
                        _springPanel.target = new Vector3(_initPos.x - (_asbWidgetWidth - _asbPanelWidth), _initPos.y);
                        _springPanel.enabled = true;
                        if (OnDragToEnd != null && _isTriggerEndCallBack == false)
                        {
                            OnDragToEnd();
                            _isTriggerEndCallBack = true;
                        }
                    }
                }
                else if (_targetPanel.transform.localPosition.x > _initPos.x)
                {
                    if (_currentIndex > 0)
                    {
                        // Mirror of the vertical backward swap: the panel goes to the left limit,
                        // then moves right by visible columns times cell width minus panel width.
                        _targetPanel.transform.localPosition = new Vector3(_initPos.x - (_asbWidgetWidth - _asbPanelWidth), _initPos.y);
                        _targetPanel.clipOffset = new Vector2(_initOffset.x + (_asbWidgetWidth - _asbPanelWidth), _initOffset.y);
                        _scrollView.MoveRelative(
                            new Vector3(_cellWidth * _visibleColNum - _asbPanelWidth,
                                0f,
                                0f)
                                );

                        updateTable(false);
                        _isTriggerEndCallBack = false;
                    }
                    else
                    {
                        _springPanel.target = _initPos;
                        _springPanel.enabled = true;
                        if (OnDragToTop != null && _isTriggerTopCallBack == false)
                        {
                            OnDragToTop();
                            _isTriggerTopCallBack = true;
                        }
                    }
                }
            }
        }
        #endregion
    }

    private void PreCreateItems()
    {
        //计算最大显示数
        int cellNum = 0;
        if (_scrollMovement == UIScrollView.Movement.Vertical)
        {
            // Pool size is lines times cells per line, e.g. 5 * 2 = 10 slots.
            cellNum = PreCreateLine * _visibleColNum;//这里面预留了竖直方向上的值
        }
        else
        {
            cellNum = PreCreateLine * _visibleRowNum;
        }
        // Counting starts at the current pool size, so SampleItem already fills slot 0.
        for (int i = _scrollItemList.Count; i < cellNum; i++)
        {
            GameObject cellItem = UIManager.Instance.DuplicateGameObjectAndInit(SampleItem.gameObject);
            // The slot index is appended with three digits, so slot 1 of "Cell" becomes "Cell001".
            cellItem.name = SampleItem.name + GetName(i);
            _scrollItemList.Add(cellItem.GetComponent<UILoopScrollItem>());
        }
        // Lays out the newly created cells in the Grid.
        Grid.Reposition();
    }

    private string GetName(int index)
    {
        // Pads to at least three digits: 7 gives "007", 1234 stays "1234".
        return index.ToString("000");
    }
}
