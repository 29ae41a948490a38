/*
 * Tracks which of three top tabs is selected and routes button clicks by that selection. Start
 * subscribes four click handlers through UIEventListener and OnDestroy removes the same four, so
 * the two lists must change together. Enabling the component resets the selection to Character.
 * Tab clicks all go through SetTopTagSelected, which branches on the outgoing tab, then on the
 * incoming one, and only then stores it. The expand-picture click branches on the stored tab.
 */
using Zenlebex.Framework;
using Zenlebex.Sqs;
using Zenlebex.Sqs.Protocol;
using UnityEngine;

public class BackpackHandle : MonoBehaviour
{
    /// <summary>
    /// None is only the field's starting value; no button selects it.
    /// </summary>
    public enum TopTagType
    {
        None = 0,
        Character = 1,
        Equipment = 2,
        Enhance = 3,
    }

    public UIButtonHandle CharacterButtonHandle;
    public UIButtonHandle EquipmentButtonHandle;
    public UIButtonHandle EnhanceButtonHandlet;

    public UIPanel ContentPanel;
    public UIScrollView ContentScrollView;

    public UILabel TypeHintLabel;
    public UILabel NumberLabel;

    public GameObject ExpandPictureButtonGameObject;

    /// <summary>
    /// Holds None until the first OnEnable, so that first SetTopTagSelected call matches no
    /// outgoing case.
    /// </summary>
    private TopTagType _selectedTopTagType = TopTagType.None;

    void Start()
    {
        UIEventListener.Get(CharacterButtonHandle.gameObject).onClick += CharacterButtonOnClick;
        UIEventListener.Get(EquipmentButtonHandle.gameObject).onClick += EquipmentButtonOnClick;
        UIEventListener.Get(EnhanceButtonHandlet.gameObject).onClick += EnhanceButtonOnClick;
        // The field is already a GameObject, so .gameObject returns the same object.
        UIEventListener.Get(ExpandPictureButtonGameObject.gameObject).onClick += ExpandPictureButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(CharacterButtonHandle.gameObject).onClick -= CharacterButtonOnClick;
        UIEventListener.Get(EquipmentButtonHandle.gameObject).onClick -= EquipmentButtonOnClick;
        UIEventListener.Get(EnhanceButtonHandlet.gameObject).onClick -= EnhanceButtonOnClick;
        UIEventListener.Get(ExpandPictureButtonGameObject.gameObject).onClick -= ExpandPictureButtonOnClick;
    }

    void OnEnable()
    {
        // Unity runs OnEnable before Start on first activation, so this first selection happens
        // before the click handlers are subscribed.
        SetTopTagSelected(TopTagType.Character);
    }

    private void CharacterButtonOnClick(GameObject gameObject)
    {
        SetTopTagSelected(TopTagType.Character);
    }

    private void EquipmentButtonOnClick(GameObject gameObject)
    {
        SetTopTagSelected(TopTagType.Equipment);
    }

    private void EnhanceButtonOnClick(GameObject gameObject)
    {
        SetTopTagSelected(TopTagType.Enhance);
    }

    private void ExpandPictureButtonOnClick(GameObject gameObject)
    {
        switch (_selectedTopTagType)
        {
            case TopTagType.Character:
                break;

            case TopTagType.Equipment:
                break;

            case TopTagType.Enhance:
                break;
        }
    }

    /// <summary>
    /// Clicking the tab that is already selected still runs both switches, with the same value in
    /// each.
    /// </summary>
    private void SetTopTagSelected(TopTagType type)
    {
        switch (_selectedTopTagType)
        {
            case TopTagType.Character:

                break;

            case TopTagType.Equipment:
                break;

            case TopTagType.Enhance:
                break;
        }

        switch (type)
        {
            case TopTagType.Character:

                break;

            case TopTagType.Equipment:
                break;

            case TopTagType.Enhance:
                break;
        }

        // Stored last so the first switch still sees the previous tab.
        _selectedTopTagType = type;
    }

    private void SetCharacterContent()
    {
    }

    private void SetEquipmentContent()
    {
    }

    private void SetEnhanceContent()
    {
    }
}
