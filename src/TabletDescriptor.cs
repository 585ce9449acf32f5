/*
 * Lays out a stage tablet whenever a SetMapStage message arrives, and only while the component is
 * enabled. onSetMapStage first resets the tablet through InitMapObjects. It then turns on status
 * markers up to the furthest stage reached, sets the tiled line's texture width and lights the
 * current stage's highlight. Lines, gems and highlights take colors from MapList.Current, and the
 * back and forward buttons take them from MapList.Prev and MapList.Next. The Clicked methods send
 * stage numbers 1 to 12 out as UpdateFromStage.
 */
using UnityEngine;

public class TabletDescriptor : MonoBehaviour {

    /// <summary>
    /// One marker per stage; after a reset only element 0 is active, and onSetMapStage then
    /// activates the first iShift of them.
    /// </summary>
    public GameObject[] MapStatusObjects;

    public GameObject TilingObject;
    /// <summary>
    /// Horizontal texture scale for TilingObject per stage, indexed by stage minus one; element 0
    /// is read on every reset.
    /// </summary>
    public float[] XTilingOffset;
    public GameObject[] CurrentMapHighlight;
    public GameObject[] ExtraMapHighlight;

    public Renderer[] EnemyGems;
    public Renderer[] MinibossGems;
    public Renderer[] BossGems;
    public Renderer[] DisabledEnemyGems;
    public Renderer[] DisabledMinibossGems;
    public Renderer[] DisabledBossGems;

    public Renderer BackButtonArrow;
    public Renderer BackButtonGem;
    public Renderer ForwardButtonArrow;
    public Renderer ForwardButtonGem;

    public void OnEnable() {
        Messenger<int>.AddListener(gameObject, "SetMapStage", onSetMapStage);
        
    }

    public void OnDisable() {
        Messenger<int>.RemoveListener(gameObject, "SetMapStage", onSetMapStage);
    }

    // Use this for initialization
    void Start () {
        
    }

    public void InitMapObjects() {
        // Returns the tablet to its first-stage look: only marker 0 shown, tiling at the first
        // width and no highlight. MapStatusObjects and CurrentMapHighlight must be assigned, and
        // XTilingOffset needs an element 0 when TilingObject is set.
        for( int count = 0; count < MapStatusObjects.Length; ++count ) {
            if( 0 == count ) {
                MapStatusObjects[count].SetActive(true);
            } else {
                MapStatusObjects[count].SetActive(false);
            }
        }
        if(null != TilingObject) {
            TilingObject.renderer.material.mainTextureScale = new Vector2(XTilingOffset[0],1);
        }
        for ( int count = 0; count < CurrentMapHighlight.Length; ++count ) {
            CurrentMapHighlight[count].SetActive(false);
        }
    }

    public void onSetMapStage(ref int UnlockToStage) {

        // Resetting first clears markers and highlights left on by an earlier stage before this
        // call's ones are set.
        InitMapObjects();

        int iShift = UnlockToStage;

        //if PlayerState is past this map... need to show it complete, and shift current level...
        int NormalizedFrontier = PlayerStateManager.Current.CurrentLevel - (UnlockToStage-1);
        // The condition reduces to MaxLevel > CurrentLevel, and iShift then becomes MaxLevel -
        // CurrentLevel + UnlockToStage. With CurrentLevel 14, UnlockToStage 2 and MaxLevel 17,
        // NormalizedFrontier is 13 and iShift is 17 - 12 = 5. Otherwise iShift stays
        // UnlockToStage.
        if( PlayerStateManager.Current.SessionStats.MaxLevel > (NormalizedFrontier + (UnlockToStage-1))) {
            iShift = (PlayerStateManager.Current.SessionStats.MaxLevel - (NormalizedFrontier-1));
            // Caps the raised count at the number of stages on one map.
            if(iShift > MapList.LevelsPerMap) {
                iShift = MapList.LevelsPerMap;
            }
        }
        
        // Skips every marker and tiling change when either array is missing or shorter than
        // iShift, which leaves the reset state.
        if( null != XTilingOffset 
            && XTilingOffset.Length >= iShift 
            && null != MapStatusObjects
            && MapStatusObjects.Length >= iShift ) {
            //gray out beginning...
            
            for( int count = 0; count < iShift; ++count ) {
                MapStatusObjects[count].SetActive(true);
            }
            if(null != TilingObject 
              && UnlockToStage > 0) {
                // The tiling width follows UnlockToStage rather than iShift; a stage of 0 or less
                // keeps the width from the reset.
                TilingObject.renderer.material.mainTextureScale = new Vector2(XTilingOffset[UnlockToStage-1],1);
            }
        }
        // Maps the level to a 1-based stage on its map: with LevelsPerMap of 12, level 24 gives 0,
        // which is turned into 12, and level 25 gives 1.
        int iCurrentStage = PlayerStateManager.Current.CurrentLevel%MapList.LevelsPerMap;

        if( 0 == iCurrentStage ) {
            iCurrentStage = MapList.LevelsPerMap;
        }

        if( null != CurrentMapHighlight 
          && CurrentMapHighlight.Length >= iCurrentStage ) {
            // The length guard keeps iCurrentStage - 1 in range when the stage number is above the
            // highlight count.
            CurrentMapHighlight[iCurrentStage-1].SetActive(true);
        }

        if( null != MapList.Current ) {
            if( null != TilingObject ) {
                TilingObject.renderer.material.color = MapList.Current.TabletLineColor;
                // Renderer.materials returns a copy of the array, so slot 1 of that copy gets the
                // stone material and the whole array is assigned back. A single-material renderer
                // only gets the recolor.
                if( TilingObject.renderer.materials.Length > 1 && null != MapList.Current.TabletStoneMaterial ) {
                    Material[] mats = TilingObject.renderer.materials;
                    mats[1] = MapList.Current.TabletStoneMaterial;
                    TilingObject.renderer.materials = mats;
                }
            }

            // These gem arrays and both highlight arrays are walked with no null check, so each
            // must be assigned.
            for( int count = 0; count < EnemyGems.Length; ++count ) {
                EnemyGems[count].material.color = MapList.Current.TabletEnemyGemColor;
            }
            for( int count = 0; count < MinibossGems.Length; ++count ) {
                MinibossGems[count].material.color = MapList.Current.TabletMinibossGemColor;
            }
            for( int count = 0; count < BossGems.Length; ++count ) {
                BossGems[count].material.color = MapList.Current.TabletBossGemColor;
            }
            for( int count = 0; count < DisabledEnemyGems.Length; ++count ) {
                DisabledEnemyGems[count].material.color = MapList.Current.TabletDisabledEnemyGemColor;
            }
            for( int count = 0; count < DisabledMinibossGems.Length; ++count ) {
                DisabledMinibossGems[count].material.color = MapList.Current.TabletDisabledMinibossGemColor;
            }
            for( int count = 0; count < DisabledBossGems.Length; ++count ) {
                DisabledBossGems[count].material.color = MapList.Current.TabletDisabledBossGemColor;
            }
            for( int count = 0; count < CurrentMapHighlight.Length; ++count ) {
                CurrentMapHighlight[count].renderer.material.color = MapList.Current.TabletCurrentIndicatorColor;
            }
            for( int count = 0; count < ExtraMapHighlight.Length; ++count ) {
                ExtraMapHighlight[count].renderer.material.color = MapList.Current.TabletCurrentIndicatorColor;
            }
            // The back and forward buttons preview the neighboring maps' line color, stone
            // material and enemy gem color; with no neighbor, a button keeps its previous colors.
            if( null != MapList.Prev ) {
                if( null != BackButtonArrow ) {
                    BackButtonArrow.material.color = MapList.Prev.TabletLineColor;
                    if( BackButtonArrow.materials.Length > 1 && null != MapList.Prev.TabletStoneMaterial ) {
                        Material[] mats = BackButtonArrow.materials;
                        mats[1] = MapList.Prev.TabletStoneMaterial;
                        BackButtonArrow.materials = mats;
                    }
                }
                if( null != BackButtonGem ) {
                    BackButtonGem.material.color = MapList.Prev.TabletEnemyGemColor;
                }
            }
            if( null != MapList.Next ) {
                if( null != ForwardButtonArrow ) {
                    ForwardButtonArrow.material.color = MapList.Next.TabletLineColor;
                    if( ForwardButtonArrow.materials.Length > 1 && null != MapList.Next.TabletStoneMaterial ) {
                        Material[] mats = ForwardButtonArrow.materials;
                        mats[1] = MapList.Next.TabletStoneMaterial;
                        ForwardButtonArrow.materials = mats;
                    }
                }
                if( null != ForwardButtonGem ) {
                    ForwardButtonGem.material.color = MapList.Next.TabletEnemyGemColor;
                }
            }
        }

    }

    public void Clicked1() {
        // The stage is held in a local because the broadcast takes it by ref; Clicked1 to
        // Clicked12 differ only in the number sent.
        int stage = 1;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked2() {
        int stage = 2;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked3() {
        int stage = 3;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked4() {
        int stage = 4;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked5() {
        int stage = 5;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked6() {
        int stage = 6;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked7() {
        int stage = 7;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked8() {
        int stage = 8;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked9() {
        int stage = 9;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked10() {
        int stage = 10;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked11() {
        int stage = 11;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

    public void Clicked12() {
        int stage = 12;
        Messenger<int>.BroadcastToAllListeners("UpdateFromStage",ref stage);
    }

}
