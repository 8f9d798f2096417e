/*
 * Drives the play screen's overlay: the coin count, the booster and extra-move buttons, the word
 * and gain effects, and the pause menu. OnEnterUIOveray subscribes the handlers to JMFRelay,
 * GameManager and Wallet events, and OnLeaveUIOveray removes the same set and clears the equipped
 * item, so the two calls must come in pairs. A booster toggle only equips an item. The next panel
 * click spends one item from the wallet, hits the board, and then unequips through the Equipment
 * setter. Buying and the store pause the game, and their popup callbacks refresh the item display
 * and resume it.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using Data;
using Holoville.HOTween;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 실제 PlayUI의 모든것을 다루는 핸들러
/// </summary>
public class PlayOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay {
    #region 공개된 변수들.
    /// <summary>
    /// Camera of this overlay. AnimateGainMissionItem maps a scene object's screen point through it
    /// to place that object in overlay space.
    /// </summary>
    public Camera cam;
    /// <summary>
    /// Parent transform for the pooled WordEffect objects shown for combos, shuffles and bonus.
    /// </summary>
    public Transform effects;

    /// <summary>
    /// UI mask whose size UpdateMaskSize derives from the board layout. Its top edge also places
    /// itemText and warningMessage.
    /// </summary>
    public tk2dUIMask mask;
    /// <summary>
    /// Shown while an item is equipped or a frog jump is enabled. Its starting local position is
    /// kept in orgMaskPos.
    /// </summary>
    public GameObject boardMask;

    /// <summary>
    /// The four booster toggles. The Equipment setter moves them along z and switches them off, and
    /// the hammer's collider is disabled while its fork animation runs.
    /// </summary>
    public tk2dUIToggleButton hammerItem;
    public tk2dUIToggleButton boomItem;
    public tk2dUIToggleButton h_boomItem;
    public tk2dUIToggleButton v_boomItem;

    public tk2dTextMesh coinText;
    public tk2dTextMesh winningConditionLabel;
    public tk2dTextMesh itemText;
    /// <summary>
    /// Reset when a game is ready and refreshed by every UpdateItems call.
    /// </summary>
    public ItemButton[] itemButtons;

    public TextMesh levelNumber;

    public GameObject sale;
    public TextMesh saleTimer;

    public GameObject warningMessage;

    public GameObject settingCurtain;
    public GameObject settingButtonsRoot;

    public MultiMission multiMission;

    public tk2dUIToggleButton sfx;
    public tk2dUIToggleButton bgm;

    public EllyAnimationManager ellyAniManager;
    #endregion

    /// <summary>
    /// Captured in Awake so that UpdateMaskPosition offsets from a fixed base and repeated calls do
    /// not add up.
    /// </summary>
    private Vector3 orgMaskPos;
    private Vector3 orgWarningMessagePosition;

    //현재 유저가 장착중인 아이템
    public GAME_ITEM equipment;

    /// <summary>
    /// Equipping a booster pulls its button to z = -10, in front of the board mask, so the
    /// equipped button stays visible. Going back to NONE restores every button to z = 0 and turns
    /// every toggle off.
    /// </summary>
    private GAME_ITEM Equipment {
        get {
            return equipment;
        }

        set {
            // Assigning the current value does nothing at all. Setting NONE while already NONE
            // neither moves nor switches off any button.
            if( equipment == value ) {
                return;
            }

            equipment = value;

            // Any value other than NONE shows the mask, SWAP included.
            ShowBoardMask( equipment != GAME_ITEM.NONE );

            switch( equipment ) {
                case GAME_ITEM.NONE:
                    Vector3 pos = hammerItem.transform.localPosition;
                    pos.z = 0f;
                    hammerItem.transform.localPosition = pos;
                    hammerItem.IsOn = false;

                    pos = boomItem.transform.localPosition;
                    pos.z = 0f;
                    boomItem.transform.localPosition = pos;
                    boomItem.IsOn = false;

                    pos = h_boomItem.transform.localPosition;
                    pos.z = 0f;
                    h_boomItem.transform.localPosition = pos;
                    h_boomItem.IsOn = false;

                    pos = v_boomItem.transform.localPosition;
                    pos.z = 0f;
                    v_boomItem.transform.localPosition = pos;
                    v_boomItem.IsOn = false;
                    break;

                // Only the chosen button is brought forward. The toggle's own IsOn state is left
                // to the button that was clicked.
                case GAME_ITEM.HAMMER:
                    pos = hammerItem.transform.localPosition;
                    pos.z = -10f;
                    hammerItem.transform.localPosition = pos;
                    break;

                case GAME_ITEM.CROSS_BOOM:
                    pos = boomItem.transform.localPosition;
                    pos.z = -10f;
                    boomItem.transform.localPosition = pos;
                    break;

                case GAME_ITEM.H_MISSILE:
                    pos = h_boomItem.transform.localPosition;
                    pos.z = -10f;
                    h_boomItem.transform.localPosition = pos;
                    break;

                case GAME_ITEM.V_MISSILE:
                    pos = v_boomItem.transform.localPosition;
                    pos.z = -10f;
                    v_boomItem.transform.localPosition = pos;
                    break;

                // SWAP and any other value land here: the mask is shown but no button moves.
                default:
                    break;
            }
        }
    }

    #region Unity 시스템 함수들.
    void Awake() {
        Director.InspectPublicField( this );

        // Taken once, before any height offset is applied.
        orgMaskPos = boardMask.transform.localPosition;
    }

    // Update is called once per frame
    void Update() {
    }
    #endregion

    #region Overlay가 가진 Interface 구현.
    public void DoDataExchange() {
    }

    //오버레이가 사용될 시점에 실행됩니다.
    public void OnEnterUIOveray( object param ) {
        // Each += here has a matching -= in OnLeaveUIOveray. Adding a handler twice to a C# event
        // makes it run twice per raise.
        JMFRelay.OnGameReady += OnGameReady;
        JMFRelay.OnClickPanel += OnClickPanel;
        JMFRelay.OnClickPiece += OnClickPiece;
        JMFRelay.OnFinishCombo += OnFinishCombo;
        JMFRelay.OnShuffle += OnShuffle;
        JMFRelay.OnGameOver += OnGameOver;
        JMFRelay.OnStartBonus += OnStartBonus;
        JMFRelay.OnPlayerMove += OnPlayerMove;

        GameManager.OnEnableFrogJump += OnEnableFrogJump;
        Wallet.itemChangedCallback += OnChangedItem;

        // A zero scale is the state AnimateSettingButtons reads as "menu closed", so the first
        // pause opens the menu.
        settingButtonsRoot.transform.localScale = Vector3.zero;
        settingCurtain.SetActive( false );

        ellyAniManager.StartAnimation();
    }

    //오버레이가 사라질 시점에 실행됩니다.
    public void OnLeaveUIOveray() {
        JMFRelay.OnGameReady -= OnGameReady;
        JMFRelay.OnClickPanel -= OnClickPanel;
        JMFRelay.OnClickPiece -= OnClickPiece;
        JMFRelay.OnFinishCombo -= OnFinishCombo;
        JMFRelay.OnShuffle -= OnShuffle;
        JMFRelay.OnGameOver -= OnGameOver;
        JMFRelay.OnStartBonus -= OnStartBonus;
        JMFRelay.OnPlayerMove -= OnPlayerMove;
        GameManager.OnEnableFrogJump -= OnEnableFrogJump;
        Wallet.itemChangedCallback -= OnChangedItem;

        // Clears the equipped booster so the next session starts with every button at rest.
        ResetToggleItem();

        multiMission.DeleteEvent();

        ellyAniManager.StopAnimation();
    }

    private void ResetToggleItem() {
        // Through the setter, so an equipped button goes back to z = 0.
        Equipment = GAME_ITEM.NONE;

        // The setter exits early when equipment is already NONE, so these lines switch off any
        // toggle that is still on in that case.
        hammerItem.IsOn = false;
        boomItem.IsOn = false;
        h_boomItem.IsOn = false;
        v_boomItem.IsOn = false;

        // Also hides a mask that was shown by a frog jump.
        ShowBoardMask( false );
    }
    #endregion

    /// <summary>
    /// The changed item and its count are ignored. The whole coin and button display is redrawn.
    /// </summary>
    private void OnChangedItem( InventoryItem item, int count ) {
        UpdateItems();
    }

    private PromotionPlanner.Plan plan = null;
    private void UpdatePromotion() {
        // The sale badge is visible only while PromotionPlanner reports a current plan.
        plan = PromotionPlanner.CurrentPlan;

        sale.SetActive( plan != null );
    }

    //게임이 준비되었을 때
    private void OnGameReady() {
        levelNumber.text = string.Format( "LEVEL {0}", JMFUtils.GM.CurrentLevel.GlobalIndex );

        if( multiMission.gameObject.activeSelf == false ) {
            multiMission.gameObject.SetActive( true );
        }

        multiMission.UpdateMission();

        // Buttons are reset first, and UpdateItems then fills in the current wallet counts.
        for( int i = 0; i < itemButtons.Length; i++ ) {
            itemButtons[ i ].Reset();
        }

        UpdateItems();
    }

    //게임 보드의 Panel을 클릭했을 때
    private void OnClickPanel( Point pt ) {
        // A SWAP click returns before the unequip below, so SWAP stays equipped. Swaps are spent
        // through UseSwapJewel.
        if( Equipment == GAME_ITEM.SWAP ) {
            return;
        }

        // With nothing equipped no case matches, but the display refresh and the unequip below
        // still run.
        switch( Equipment ) {
            case GAME_ITEM.HAMMER:
                UseHammer( pt );
                break;

            case GAME_ITEM.CROSS_BOOM:
                // All three bomb types use a 0.1 s step for the spreading hits in
                // DestroyDirection.
                UseBomb( pt, Equipment, 0.1f );
                break;

            case GAME_ITEM.H_MISSILE:
                UseBomb( pt, Equipment, 0.1f );
                break;

            case GAME_ITEM.V_MISSILE:
                UseBomb( pt, Equipment, 0.1f );
                break;
        }

        // For the hammer this runs before its wallet spend, which only happens when the fork
        // animation finishes.
        UpdateItems();

        // Each booster works for one click. The setter then pulls its button back to z = 0 and
        // switches every toggle off.
        Equipment = GAME_ITEM.NONE;
    }

    /// <summary>
    /// Spends one swap, plays the sound, reports the use to PlaySceneHandler and unequips. It does
    /// not touch the board itself.
    /// </summary>
    public void UseSwapJewel() {
        Wallet.Use( "swap", 1 );

        BMSoundHelper.Play( "combo1" );
		
		Scene.SendMessage<PlaySceneHandler> ( "MarkOnUseItem", "Swap" );

        UpdateItems();

        Equipment = GAME_ITEM.NONE;
    }

    private void UseHammer( Point pt ) {
        // Blocks clicks on the hammer button until the fork lands. The completion callback turns
        // the collider back on.
        hammerItem.transform.collider.enabled = false;

        var forkEffect = BMPool.GetItem<ForkPrefab>( "ForkPrefab" );

        // The fork starts at the button's world position, one unit nearer the camera on z.
        var start = this.hammerItem.transform.position;
        start.z -= 1f;

        // Offset from the scene space to this overlay: scene position plus scene camera local
        // position, minus the overlay's position. Subtracting it from a board cell's position
        // gives the fork's end point in overlay space.
        var scenePos = Scene.CurrentScene().gameObject.transform.position + Scene.SceneCamera.transform.localPosition - transform.position;
        var end = JMFUtils.GM[ pt ].Position - scenePos;
        end.z -= 1f;

        // The wallet spend, the hit, the return to the pool and the sound all wait for the fork
        // animation to finish. The MarkOnUseItem message below is sent right away.
        forkEffect.Fork( start, end, () => {
            this.hammerItem.transform.collider.enabled = true;
            Wallet.Use( "hammer", 1 );
            JMFUtils.GM[ pt ].Hit();
            BMPool.Abandon( forkEffect.gameObject );

            BMSoundHelper.Play( "combo1" );
        } );

		Scene.SendMessage<PlaySceneHandler> ( "MarkOnUseItem", "Hammer" );
    }

    /// <summary>
    /// Hits the clicked cell at once, then sends delayed hits outward along the lines that the item
    /// type selects.
    /// </summary>
    private void UseBomb( Point pt, GAME_ITEM type, float delayTime = 0.1f ) {

        BMSoundHelper.Play( "item_missile" );

        var board = JMFUtils.GM[ pt ];
        // The centre cell is hit with no delay, before any line hits.
        board.Hit();

        var effect = BMPool.GetItem<SpecialEffect>( "SpecialEffect" );

        // V_MISSILE clears up and down, H_MISSILE clears left and right, and every other type
        // takes the four-way cross branch.
        if( type == GAME_ITEM.V_MISSILE ) {
            Wallet.Use( "vmissile", 1 );

            effect.ShowEffectMissileVertical( board.Position );
            DestroyDirection( board, JMF_DIRECTION.UP, delayTime );
            DestroyDirection( board, JMF_DIRECTION.DOWN, delayTime );

			Scene.SendMessage<PlaySceneHandler> ( "MarkOnUseItem", "VMissile" );
        } else if( type == GAME_ITEM.H_MISSILE ) {
            Wallet.Use( "hmissile", 1 );

            effect.ShowEffectMissileHorizontal( board.Position );
            DestroyDirection( board, JMF_DIRECTION.LEFT, delayTime );
            DestroyDirection( board, JMF_DIRECTION.RIGHT, delayTime );

			Scene.SendMessage<PlaySceneHandler> ( "MarkOnUseItem", "HMissile" );
        } else {
            Wallet.Use( "cross", 1 );

            // The cross effect is drawn in two halves and tinted with the clicked cell's
            // ColorIndex.
            effect.ShowEffectVertical( board.Position, board.ColorIndex );
            effect.ShowEffectHorizontal( board.Position, board.ColorIndex );
            DestroyDirection( board, JMF_DIRECTION.LEFT, delayTime );
            DestroyDirection( board, JMF_DIRECTION.UP, delayTime );
            DestroyDirection( board, JMF_DIRECTION.RIGHT, delayTime );
            DestroyDirection( board, JMF_DIRECTION.DOWN, delayTime );

			Scene.SendMessage<PlaySceneHandler> ( "MarkOnUseItem", "CrossBomb" );
        }

		BMSoundHelper.Play( "line" );
    }

    //보드 안의 조각들을 클릭했을 때
    private void OnClickPiece( Point pt ) {
    }

    //콤보 카운트가 지정된 숫자 이상이면 큰 애니메이션으로 콤보 보여주기.
    private void OnFinishCombo( int comboCount ) {
        // Combos below 3 are ignored entirely. A combo of 2 shows no word and is not recorded as a
        // best combo.
        if( comboCount < 3 ) return;

		// The stored best is replaced only by a strictly larger count.
		if( comboCount > DataContainer<Root>.Data.gameData.record.BestCombo ) {
			DataContainer<Root>.Data.gameData.record.BestCombo = comboCount;
		}

        var effect = BMPool.GetItem<WordEffect>( "WordEffect", effects );
        // The integer Random.Range excludes its maximum, so this returns 0, 1 or 2 and each of the
        // three words is equally likely.
        int random = Random.Range( 0, 3 );

        if( random == 0 ) {
            effect.ShowWord( WORD_TYPE.GOOD );
        } else if( random == 1 ) {
            effect.ShowWord( WORD_TYPE.GREAT );
        } else {
            effect.ShowWord( WORD_TYPE.FANTASTIC );
        }
    }

    private void OnShuffle() {
        var effect = BMPool.GetItem<WordEffect>( "WordEffect", effects );
        effect.ShowWord( WORD_TYPE.SHUFFLE );
    }

    //게임이 종료되었을 때
    private int OnGameOver( bool isWin, int grade, int score ) {
        // Ending the game drops any equipped booster. The handler always returns 0.
        Equipment = GAME_ITEM.NONE;

        return 0;
    }

    private void OnStartBonus() {
        // A bonus phase drops any equipped booster before showing the BONUS word.
        Equipment = GAME_ITEM.NONE;
        var effect = BMPool.GetItem<WordEffect>( "WordEffect", effects );
        effect.ShowWord( WORD_TYPE.BONUS );
    }

    private void OnPlayerMove() {
        // Any move by the player cancels an equipped booster.
        Equipment = GAME_ITEM.NONE;
    }

    private void OnEnableFrogJump( bool enabled ) {
        // Frog jump and equipment share the same board mask, so either can show or hide it.
        this.ShowBoardMask( enabled );
    }

    #region UI 버튼에 대한 이벤트들
    void OnClickTimeOrMove( tk2dUIItem item ) {
        // Taps outside the PLAY state are ignored.
        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            return;
        }
        if( Wallet.GetItemCount( "timer_or_move" ) > 0 ) {
            // Moves-limited levels gain 5 moves. Every other level gains 15 seconds. The floating
            // label shows "+5" or "+15" to match.
            if( JMFUtils.GM.CurrentLevel.isMaxMovesGame ) {
                JMFUtils.GM.AddExtraMoves( 5 );
                AnimateGain( 5 );
            } else {
                JMFUtils.GM.AddExtraTimes( 15f );
                AnimateGain( 15 );
            }

            Wallet.Use( "timer_or_move", 1 );
            UpdateItems();

            BMSoundHelper.Play( "item_plus5move" );

			Scene.SendMessage<PlaySceneHandler> ( "MarkOnUseItem", "TimeOrMove" );
        } else {
            // With no item left the game is paused and the buy popup opens. BuyCallback resumes
            // the game when the popup closes.
            JMFUtils.GM.Pause();

            // The popup offers time only on timer levels and moves on all other levels.
            if( JMFUtils.GM.CurrentLevel.isTimerGame == true ) {
                Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.TIME, BuyCallback );
            } else {
                Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.MOVE, BuyCallback );
            }
        }
    }

    void OnClickHammer( tk2dUIToggleButton toggle ) {
        Debugger.Assert( toggle != null, "PlayOverlayHandler.OnClickHammer : Toggle is null." );

        // Outside the PLAY state the toggle is forced back off and nothing is equipped.
        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            toggle.IsOn = false;
            return;
        }

        // Switching off only unequips: setting IsOn by code (the unequip after the last item is spent,
        // the forced off below) sends this message again, and no buy popup may open for it.
        if( Wallet.GetItemCount( "hammer" ) > 0 || toggle.IsOn == false ) {
            if( toggle.IsOn == true ) {
                Equipment = GAME_ITEM.HAMMER;
            } else {
                Equipment = GAME_ITEM.NONE;
            }
        } else {
            // Switched off before the popup so the button does not look equipped while the player
            // is buying.
            toggle.IsOn = false;

            JMFUtils.GM.Pause();

            Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.HAMMER, BuyCallback );
        }
    }

    void OnClickBoom( tk2dUIToggleButton toggle ) {
        Debugger.Assert( toggle != null, "PlayOverlayHandler.OnClickBoom : Toggle is null." );

        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            toggle.IsOn = false;
            return;
        }

        // Same rule as the hammer: either the wallet has an item or the toggle is being switched
        // off.
        if( Wallet.GetItemCount( "cross" ) > 0 || toggle.IsOn == false ) {
            if( toggle.IsOn == true ) {
                Equipment = GAME_ITEM.CROSS_BOOM;
            } else {
                Equipment = GAME_ITEM.NONE;
            }
        } else {
            toggle.IsOn = false;

            JMFUtils.GM.Pause();

            Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.CROSS, BuyCallback );
        }
    }

    void OnClickHorizontalMissile( tk2dUIToggleButton toggle ) {
        Debugger.Assert( toggle != null, "PlayOverlayHandler.OnClickHorizontalMissile : Toggle is null." );

        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            toggle.IsOn = false;
            return;
        }

        // Same rule as the hammer, using the "hmissile" wallet count.
        if( Wallet.GetItemCount( "hmissile" ) > 0 || toggle.IsOn == false ) {
            if( toggle.IsOn == true ) {
                Equipment = GAME_ITEM.H_MISSILE;
            } else {
                Equipment = GAME_ITEM.NONE;
            }
        } else {
            toggle.IsOn = false;

            JMFUtils.GM.Pause();

            Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.HMISSILE, BuyCallback );
        }
    }

    void OnClickVerticalMissile( tk2dUIToggleButton toggle ) {
        Debugger.Assert( toggle != null, "PlayOverlayHandler.OnClickVerticalMissile : Toggle is null." );

        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            toggle.IsOn = false;
            return;
        }

        // Same rule as the hammer, using the "vmissile" wallet count.
        if( Wallet.GetItemCount( "vmissile" ) > 0 || toggle.IsOn == false ) {
            if( toggle.IsOn == true ) {
                Equipment = GAME_ITEM.V_MISSILE;
            } else {
                Equipment = GAME_ITEM.NONE;
            }
        } else {
            toggle.IsOn = false;

            JMFUtils.GM.Pause();

            Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.VMISSILE, BuyCallback );
        }
    }

    void OnClickSwapJewel( tk2dUIToggleButton toggle ) {
        Debugger.Assert( toggle != null, "PlayOverlayHandler.OnClickSwapJewel : Toggle is null." );

        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            toggle.IsOn = false;
            return;
        }

        // With swaps in the wallet, the toggle state picks SWAP or NONE. With none left, the
        // toggle is forced off and the buy popup opens.
        if( Wallet.GetItemCount( "swap" ) > 0 ) {
            if( toggle.IsOn == true ) {
                Equipment = GAME_ITEM.SWAP;
            } else {
                Equipment = GAME_ITEM.NONE;
            }
        } else {
            toggle.IsOn = false;

            JMFUtils.GM.Pause();

            Scene.ShowPopup( "BuyPopup", BUY_ITEM_TYPE.SWAP, BuyCallback );
        }
    }

    /// <summary>
    /// Ignored outside the PLAY state. Otherwise the scene pauses first, and then the settings menu
    /// opens.
    /// </summary>
    void OnClickPause( tk2dUIItem item ) {
        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY ) {
            return;
        }

        BMSoundHelper.Play( "button_click" );
        Scene.SendMessage<PlaySceneHandler>( "PauseGame" );

        ShowSettingItems();
    }

    /// <summary>
    /// The curtain is the backdrop shown with the settings menu. Tapping it closes the menu and
    /// resumes the game.
    /// </summary>
    void OnClickSettingCurtain( tk2dUIItem item ) {
        BMSoundHelper.Play( "button_click" );

        HideSettingItems();
        Scene.SendMessage<PlaySceneHandler>( "ResumeGame" );
    }

    void OnClickSettingExit( tk2dUIItem item ) {
        BMSoundHelper.Play( "button_click" );
        Scene.SendMessage<PlaySceneHandler>( "QuitGame" );
    }

    void OnClickTutorial() {
        BMSoundHelper.Play( "button_click" );
        Scene.ShowPopup( "HowToPlayPopup" );
    }

    void OnToggleSFX( tk2dUIToggleButton toggleButton ) {
        BMSoundHelper.EnableSFX = toggleButton.IsOn;
        BMSoundHelper.Play( "button_click" );
    }

    void OnToggleBGM( tk2dUIToggleButton toggleButton ) {
        BMSoundHelper.Play( "button_click" );
        BMSoundHelper.EnableBGM = toggleButton.IsOn;

        // Turning music back on restarts it. ICE levels use "play_bgm2", and all other levels use
        // "play_bgm".
        if( BMSoundHelper.EnableBGM ) {
            if( JMFUtils.GM.CurrentLevel.Type == LEVEL_TYPE.ICE ) {
                BMSoundHelper.PlayBGM( "play_bgm2" );
            } else {
                BMSoundHelper.PlayBGM( "play_bgm" );
            }
        }
    }
    #endregion

    /// <summary>
    /// 상점에서 나오면서 하는 착한 처리.
    /// </summary>
    private void BuyCallback( object param ) {
        // Shared close callback for every buy popup. It follows a Pause call, so it refreshes the
        // counts and resumes the game.
        UpdateItems();

        JMFUtils.GM.Resume();
    }

    /// <summary>
    /// 방향에 따른 블록 깨기
    /// </summary>
    private void DestroyDirection( Board bd, JMF_DIRECTION direction, float delayTime ) {
        // Walks neighbour by neighbour in one direction until the indexer returns null. Each step
        // hits one delayTime later than the one before: with 0.1, the cells get 0.1 s, 0.2 s, 0.3
        // s and so on.
        Debugger.Assert( bd != null, "PlayOverlayHandler.DestroyDirection : Board is null." );

        var nextBoard = bd[ direction ];
        var time = delayTime;

        while( nextBoard != null ) {
            nextBoard.Hit( time );

            // A spiral snow piece is hit but stops the walk, so cells beyond it in this direction
            // are untouched.
            if( (nextBoard.PD is SpiralSnowPiece) == true ) {
                break;
            }

            nextBoard = nextBoard[ direction ];
            time += delayTime;
        }
    }


    #region 틀에 관련된 함수들.
    private void ShowBoardMask( bool enable ) {
        boardMask.SetActive( enable );
    }

    /// <summary>
    /// The size update runs before UpdateItemTextPosition because the text is placed from
    /// mask.size.
    /// </summary>
    private void UpdateMaskPositionAndSize( float height ) {
        UpdateMaskPosition( height );
        UpdateMaskSize();
        UpdateItemTextPosition();
        UpdateWarningMessagePosition( height );
    }

    private void UpdateMaskPosition( float height ) {
        // Starts from the saved position, so the same height always gives the same result.
        Vector3 maskPos = orgMaskPos;
        maskPos.y += height;
        boardMask.transform.localPosition = maskPos;
    }

    private void UpdateWarningMessagePosition( float height ) {
        Vector3 warningPos = Vector3.zero;
        // The warning sits at the mask's top edge, raised by height, at z = -1 in front of the
        // mask.
        warningPos.y = mask.transform.localPosition.y;
        warningPos.y += mask.size.y * 0.5f + height;
        warningPos.z = -1;

        warningMessage.transform.localPosition = warningPos;
    }

    /// <summary>
    /// Scans the fixed 9x9 grid. For each line it takes the span from the first to the last panel
    /// that is not an EmptyPanel, gaps included. For example, non-empty cells at 2 and 6 give 6 - 2
    /// + 1 = 5. An all-empty line gets -1 from both searches and so counts as 1.
    /// </summary>
    private void UpdateMaskSize() {
        int maxWidth = 0;
        for( int y = 0; y < 9; y++ ) {
            List<bool> list = new List<bool>();

            for( int x = 0; x < 9; x++ ) {
                list.Add( (JMFUtils.GM[ y, x ].PND is EmptyPanel) );
            }

            int start = list.FindIndex( ( empty ) => {
                return !empty;
            } );

            int end = list.FindLastIndex( ( empty ) => {
                return !empty;
            } );

            int width = end - start + 1;

            maxWidth = Mathf.Max( maxWidth, width );
        }

        // Same scan with the indices swapped.
        int maxHeight = 0;
        for( int y = 0; y < 9; y++ ) {
            List<bool> list = new List<bool>();

            for( int x = 0; x < 9; x++ ) {
                list.Add( (JMFUtils.GM[ x, y ].PND is EmptyPanel) );
            }

            int start = list.FindIndex( ( empty ) => {
                return !empty;
            } );

            int end = list.FindLastIndex( ( empty ) => {
                return !empty;
            } );

            int height = end - start + 1;

            maxHeight = Mathf.Max( maxHeight, height );
        }

        // The widest span found with the first index fixed sets the mask's y size, and the one
        // with the second index fixed sets its x size, each times the cell size GM.Size.
        float maskWidth = maxHeight * JMFUtils.GM.Size;
        float maskHeight = maxWidth * JMFUtils.GM.Size;

        mask.size = new Vector2( maskWidth, maskHeight );
        // Applies the new size to the mask.
        mask.Build();
    }

    private void UpdateItemTextPosition() {
        Vector3 pos = Vector3.zero;
        pos.y = mask.transform.localPosition.y;
        // The item text sits at the mask's top edge, one unit in front on z.
        pos.y += mask.size.y * 0.5f;

        pos.z = -1;

        itemText.transform.localPosition = pos;
    }
    #endregion

    /// <summary>
    /// Created on first use as a copy of winningConditionLabel and parented to it. Later calls
    /// reuse it.
    /// </summary>
    private tk2dTextMesh winningConditionGainLabel;

    private Sequence AnimateGain( int amount ) {
        if( winningConditionGainLabel == null ) {
            winningConditionGainLabel = Instantiate( winningConditionLabel ) as tk2dTextMesh;
            winningConditionGainLabel.transform.parent = winningConditionLabel.transform;
            winningConditionGainLabel.transform.localPosition = winningConditionLabel.transform.localPosition;
        }

        // Finishes any running gain tween with this id, then resets colour, text and scale, so a
        // rapid second gain starts from a clean label.
        HOTween.Complete( winningConditionGainLabel.GetInstanceID() );
        winningConditionGainLabel.color = Color.white;
        winningConditionGainLabel.text = string.Format( "+{0}", amount );
        winningConditionGainLabel.scale = Vector3.one;
        winningConditionGainLabel.Commit();

        // The label starts 2 units below its parent and rises to y = 0.5 over 2 s while fading to
        // alpha 0.
        winningConditionGainLabel.transform.localPosition = Vector3.down * 2f;
        Vector3 upper = Vector3.zero;
        upper.y += 0.5f;

        float duration = 2f;

        Sequence seq = new Sequence( new SequenceParms()
            .IntId( winningConditionGainLabel.GetInstanceID() )
            );

        TweenParms moveParms = new TweenParms()
            .Prop( "localPosition", upper )
            .Ease( EaseType.EaseOutQuad );
        seq.Insert( 0, HOTween.To( winningConditionGainLabel.transform, duration, moveParms ) );

        TweenParms alphaParms = new TweenParms()
            .Prop( "color", new Color( 1, 1, 1, 0 ) )
            .Ease( EaseType.EaseInCirc );
        seq.Insert( 0, HOTween.To( winningConditionGainLabel, duration, alphaParms ) );

        seq.Play();

        return seq;
    }

    #region UI관련
    /// <summary>
    /// Ignored outside the PLAY state. The store popup runs while the game is paused and resumes it
    /// on close.
    /// </summary>
    private void OnClickCoin( tk2dUIItem item ) {
        if( JMFUtils.GM.State != JMF_GAMESTATE.PLAY  ) {
            return;
        }

        BMSoundHelper.Play( "button_click" );

        JMFUtils.GM.Pause();

        Scene.ShowPopup( "StorePopup", null, ( param ) => {
            UpdateItems();

            JMFUtils.GM.Resume();
        } );
    }

    private void UpdateItems() {
        // "N0" formats with group separators and no decimals, following the current culture.
        coinText.text = Wallet.GetItemCount( "coin" ).ToString( "N0" );
        coinText.Commit();

        for( int i = 0; i < itemButtons.Length; i++ ) {
            itemButtons[ i ].UpdateItem();
        }
    }

    void OnClickEdit() {
    }
    #endregion

    /// <summary>
    /// obj must be an object[] holding a GameObject, a target kind string and, optionally, an int
    /// index. The GameObject is a pooled object: it flies from its board spot to the mission
    /// target, and onComplete fires after a fixed interval.
    /// </summary>
    public void AnimateGainMissionItem( object obj, System.Action onComplete ) {
        Debugger.Assert( obj != null, "PlayOverlayHandler.AnimateGainMissionItem : Items are null." );
        object[] items = ( object[] )obj;

        GameObject go = ( GameObject )items[ 0 ];
        // Converts the object's position from the scene camera to this overlay's camera through
        // their shared screen space.
        Vector3 screenPos = Scene.SceneCamera.WorldToScreenPoint( go.transform.position );
        Vector3 worldPos = cam.ScreenToWorldPoint( screenPos );

        int targetIndex = -1;
        // Without a third entry the index stays -1.
        if( items.Length >= 3 ) {
            targetIndex = ( int )items[ 2 ];
        }

        // An item the missions do not track goes straight back to the pool with no animation.
        // onComplete is not called on this path.
        if( multiMission.IsContainTarget( ( string )items[ 1 ], targetIndex ) == false ) {
            BMPool.Abandon( go );
            return;
        }

        Vector3 targetPos = Vector3.zero;

        // "Jewel" and "SpecialJewel" read items[2] directly and so need the third entry. The other
        // kinds use -1. An unknown kind leaves targetPos at zero.
        switch( ( string )items[ 1 ] ) {
            case "Jewel":
                targetPos = multiMission.GetTargetPosition( "Jewel", ( int )items[ 2 ] );
                break;

            case "SpecialJewel":
                targetPos = multiMission.GetTargetPosition( "SpecialJewel", ( int )items[ 2 ] );
                break;

            case "Penguin":
                targetPos = multiMission.GetTargetPosition( "Penguin", -1 );
                break;

            case "IcePop":
                targetPos = multiMission.GetTargetPosition( "IcePop", -1 );
                break;

            case "IcecreamCone":
                targetPos = multiMission.GetTargetPosition( "IcecreamCone", -1 );
                break;

            case "Shaded":
                targetPos = multiMission.GetTargetPosition( "Shaded", -1 );
                break;

            case "SpiralSnow":
                targetPos = multiMission.GetTargetPosition( "SpiralSnow", -1 );
                break;

            case "Snowman":
                targetPos = multiMission.GetTargetPosition( "Snowman", -1 );
                break;

            case "Cage":
                targetPos = multiMission.GetTargetPosition( "Cage", -1 );
                break;

            case "Snow":
                targetPos = multiMission.GetTargetPosition( "Snow", -1 );
                break;
        }
        // Takes the target's z so the whole flight stays on one plane.
        worldPos.z = targetPos.z;
        go.transform.position = worldPos;


        Vector3 orgScale = go.transform.localScale;
        Sequence seq = new Sequence();
        Vector3[] waypoints = new Vector3[ 3 ];

        Vector3 start = go.transform.position;
        Vector3 end = targetPos;
        waypoints[ 0 ] = start;
        // The middle waypoint has a random x within 2 units of the start and sits 2 units below
        // it, so the item dips before flying off. From (1, 3) it lands at x between -1 and 3, y =
        // 1.
        waypoints[ 1 ] = new Vector3( UnityEngine.Random.Range( start.x - 2, start.x + 2 ), start.y - 2, start.z );
        waypoints[ 2 ] = end;

        // A random start of up to 0.2 s, shared by all three tweens, keeps several items from
        // moving in lockstep.
        float delay = Random.Range( 0, 0.2f );

        TweenParms upParam = new TweenParms()
            .Prop( "localScale", orgScale * 1.2f )
            .Ease( EaseType.EaseOutQuad );
        seq.Insert( delay, (HOTween.To( go.transform, 0.3f, upParam )) );

        TweenParms moveParam = new TweenParms()
            .Prop( "position", new PlugVector3Path( waypoints, PathType.Linear ) )
            .Ease( EaseType.EaseInOutSine )
            .OnComplete( () => {
                // The object goes back to the pool when the path ends.
                BMPool.Abandon( go );
            } );
        float duration = Random.Range( 0.9f, 1.1f );

        seq.Insert( delay, (HOTween.To( go.transform, duration, moveParam )) );

        TweenParms sizeParam = new TweenParms()
            .Prop( "localScale", orgScale )
            .Ease( EaseType.EaseInQuad );
        seq.Insert( delay, HOTween.To( go.transform, duration, sizeParam ) );

        seq.Play();

        // onComplete runs after a fixed 1.3 s, independent of the flight. The latest flight ends
        // at 0.2 + 1.1 = 1.3 s, so the callback never comes before the longest flight would have
        // ended.
        Sequence totalSeq = new Sequence( new SequenceParms()
            .OnComplete( () => {
                if( onComplete != null ) {
                    onComplete();
                }
            } )
            );

        totalSeq.AppendInterval( 1.3f );
        totalSeq.Play();
    }

    private void ShowSettingItems() {
        // The menu toggles are synced to the current sound settings each time it opens.
        sfx.IsOn = BMSoundHelper.EnableSFX;
        bgm.IsOn = BMSoundHelper.EnableBGM;

        settingCurtain.SetActive( true );

        AnimateSettingButtons();
    }

    private void HideSettingItems() {
        settingCurtain.SetActive( false );

        AnimateSettingButtons();
    }

    private void AnimateSettingButtons() {
        // Completing any running tween first lets the scale reach its end value. A menu caught
        // mid-animation is then judged by where it was heading, not by a partial scale.
        HOTween.Complete( settingButtonsRoot.transform );

        // A zero scale means closed, so the menu grows to full size over 0.3 s. Any other scale
        // shrinks it to zero.
        if( settingButtonsRoot.transform.localScale == Vector3.zero ) {
            HOTween.To( settingButtonsRoot.transform, 0.3f, new TweenParms().Prop( "localScale", Vector3.one * 1f ) );
        } else {
            HOTween.To( settingButtonsRoot.transform, 0.3f, new TweenParms().Prop( "localScale", Vector3.zero ) );
        }
    }

    #region 치트관련
    void OnClickUnlockItemCheat() {
    }
    #endregion
}
