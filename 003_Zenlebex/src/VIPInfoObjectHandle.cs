/*
 * Scroll list row: Init activates the row and, only when the data is a BaseVIPInfo, copies its
 * title, gift count and unit into the three labels.
 */
using UnityEngine;

public class VIPInfoObjectHandle : UILoopScrollItem {

    public UILabel InfoTitle;
    public UILabel GiftInfo;
    public UILabel GiftUnit;

    public override void Init(object data)
    {
        GameObject.SetActive(true);

        if (data is BaseVIPInfo)
        {
            SetData((BaseVIPInfo)data);
        }
    }

	void Start () {
	
	}
	
	void Update () {
	
	}

    void SetData(BaseVIPInfo data)
    {
        InfoTitle.text = data.InfoTitle;
        GiftInfo.text = data.GiftCount;
        GiftUnit.text = data.GiftUnit;
    }
}
