/*
 * Mission screen with a fixed pool of three mission blocks, created once under the layout in
 * OnInitialization. Each open also opens the background view and sets every block to the same
 * fixed text and values. The back button closes the view.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MissionView : View
{
    [SerializeField]
    private Button _claimButton;
    [SerializeField]
    private MeterView _bonusMission;
    [SerializeField]
    private Transform _missionsLayout;
    [SerializeField]
    private MissionBlockView _missionBlockPrefab;

    private MissionBlockView[] _missionBlocks;

    public override void OnBackButton()
    {
        Close();
    }

    public override void OnInitialization()
    {
        // The pool size is fixed, so the same three blocks are reused on every open.
        _missionBlocks = new MissionBlockView[3];

        for (int i = 0; i < _missionBlocks.Length; ++i)
        {
            _missionBlocks[i] = Instantiate(_missionBlockPrefab, _missionsLayout);
        }

        _claimButton.onClick.AddListener(OnClaimButton);
    }

    protected override void OnOpen()
    {
        viewManager.Open<BackgroundView>();

        // Spawn stuff
        foreach (var missionBlock in _missionBlocks)
        {
            missionBlock.Set("Play 3 Times", 3, 3, false);
        }
    }

    protected override void OnClose() { }

    private void OnClaimButton()
    {
    }
}
