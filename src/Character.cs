/*
 * Drives one rigged 2D fighter on the game board, either the hero or an enemy, through attacking,
 * taking hits, dying as a ragdoll and being removed. Setting IsEnemy loads the side-specific
 * sprites, and InitColliders collects the colliders and makes the body kinematic and animated.
 * Damage then runs the hit pipeline. It picks a body part and direction, spawns blood, steps down
 * a boss's health bar, and on a fatal hit switches the body to dynamic physics and applies an
 * impulse. For the hero, Update records the bone pose so MoveBonesOnStartPos can tween the body
 * back to it later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
    /// <summary>
    /// Board that owns this character; used for UI and background layers, the enemy and corpse
    /// lists, coin drops, force scaling and final removal.
    /// </summary>
    public GameBoard m_board = null;

    /// <summary>
    /// Created only by InitBossHealthBar, so it stays null for non-boss characters and
    /// UpdateHealthBarPos does nothing for them.
    /// </summary>
    private GameObject m_bossHealthBar = null;
    private GameObject m_bloodOnWall = null;
    /// <summary>
    /// Filled by LoadResources with four bloodstain sprites for enemies; AddBloodOnWallFx indexes 0
    /// to 3 into it.
    /// </summary>
    private List<Sprite> m_bloodOnWallSprites = new List<Sprite>();    
    
    private Sprite m_headDeadSprite = null;
    private Sprite m_lWristDeadSprite = null;
    private Sprite m_rWristDeadSprite = null;
    private Sprite m_headSprite = null;
    private Sprite m_lWristSprite = null;
    private Sprite m_rWristSprite = null;

    private bool m_needHit = true;
    
    /// <summary>
    /// Guards Damage so the ragdoll switch, coin drop and impulse happen once per death;
    /// MoveBonesOnStartPos clears it so the hero can be knocked down again.
    /// </summary>
    private bool m_enableRagdollMode = false;

    private bool m_enemy = false;

    private bool m_gamePlayFinished = false;

    private bool m_boss = false;

    private bool m_needRemoveFromScene = false;
    /// <summary>
    /// Seconds left before removal once NeedRemove is set; it is counted down in Update and never
    /// reset.
    /// </summary>
    private float m_timeToDel = 3.5f;

    private bool m_onHitAnim = false;

    private bool m_isMiss = false;

    /// <summary>
    /// Matches the three sectors of the boss health bar; only Damage on a boss decrements it.
    /// </summary>
    private int m_health = 3;

    private LTDescr m_moveToHeroTweenDescr = null;
    /// <summary>
    /// Each collider found under this character, tagged with an underscore-joined path of object
    /// names; it is shared by the ragdoll switches, collision masking and BreakBodyPart.
    /// </summary>
    private List<ColliderInfo> m_collidersInfo = new List<ColliderInfo>();

    private LTDescr m_timeScaleTween = null;

    private List<GameObject> m_healthSectors = new List<GameObject>();

    /// <summary>
    /// Bone name to world position and euler angles, recorded once for the hero and read back by
    /// MoveBonesOnStartPos.
    /// </summary>
    private Dictionary<string, BonesInfo> m_bonesPosInfo = new Dictionary<string, BonesInfo>();

    /// <summary>
    /// Body part chosen by InitAndDirPartForAddForce on each hit; AddForce pushes it and AddBloodFx
    /// spawns blood at it.
    /// </summary>
    private Collider2D m_objToApplyForce = null;
    private Vector2 m_dirForAddForce;

    /// <summary>
    /// Counts the first Update calls; after the third it stops increasing, so the bone snapshot
    /// happens exactly once.
    /// </summary>
    private int m_updateCount = 0;
    
    public int Health
    {
        get
        {
            return m_health;
        }
    }

    public GameObject HealthBar
    {
        get{
            return m_bossHealthBar;
        }
    }

    public bool Boss
    {
        get{
            return m_boss;
        }
        set
        {
            m_boss = value;
        }
    }

    public LTDescr MoveToHeroTweenDescr
    {
        get
        {
            return m_moveToHeroTweenDescr;
        }
        set
        {
            m_moveToHeroTweenDescr = value;
        }
    }


    public bool NeedHit
    {
        get
        {
            return m_needHit;
        }
        set
        {
            m_needHit = value;
        }
    }

    public bool OnHitAnim
    {
        get
        {
            return m_onHitAnim;
        }
        set
        {
            m_onHitAnim = value;
        }
    }

    public bool NeedRemove
    {
        get
        {
            return m_needRemoveFromScene;
        }
        set
        {
            m_needRemoveFromScene = value;
        }
    }

    public List<ColliderInfo> CollidersInfo
    {
        get
        {
            return m_collidersInfo;
        }
    }
    
    public bool GamePlayFinished
    {
        get
        {
            return m_gamePlayFinished;
        }
        set{
            m_gamePlayFinished = value;
        }
    }

    public bool IsEnemy
    {
        get
        {
            return m_enemy;
        }
        // Assigning this is the only path to LoadResources, so it must be set before Damage or
        // EnableDeadParts. A hero still needs an explicit false here to get its sprites loaded.
        set
        {
            m_enemy = value;
            LoadResources();
        }
    }

    public bool IsMiss
    {
        get
        {
            return m_isMiss;
        }        
    }

    void Awake()
    {
    }

    /// <summary>
    /// Each call appends to m_bloodOnWallSprites again, but the indices used stay 0 to 3.
    /// </summary>
    private void LoadResources()
    {
        if (!m_enemy)
        {
            m_headDeadSprite = Resources.Load< Sprite >("images/characters/hero/head_dead");  
            m_lWristDeadSprite =  Resources.Load< Sprite >("images/characters/hero/l_wrist_2");  
            m_rWristDeadSprite =  Resources.Load< Sprite >("images/characters/hero/r_wrist_2");  
            m_headSprite =  Resources.Load< Sprite >("images/characters/hero/head");  
            m_lWristSprite =  Resources.Load< Sprite >("images/characters/hero/l_wrist_1");  
            m_rWristSprite =  Resources.Load< Sprite >("images/characters/hero/r_wrist_1");  
        }
        else
        {
            m_bloodOnWall = ( Resources.Load("prefabs/fx/zombee_blood_decal") as GameObject );

            Sprite spr1 =  Resources.Load< Sprite >("images/fx/blood/bloodstain_1");  
            m_bloodOnWallSprites.Add( spr1 );

            Sprite spr2 =  Resources.Load< Sprite >("images/fx/blood/bloodstain_2");  
            m_bloodOnWallSprites.Add( spr2 );

            Sprite spr3 =  Resources.Load< Sprite >("images/fx/blood/bloodstain_3");  
            m_bloodOnWallSprites.Add( spr3 );

            Sprite spr4 =  Resources.Load< Sprite >("images/fx/blood/bloodstain_4");  
            m_bloodOnWallSprites.Add( spr4 );
        }
    }

    /// <summary>
    /// Spawns the miss label at the gun's muzzle dummy on the interface layer. It fades in over 1
    /// s, fades out over 0.2 s, then destroys itself.
    /// </summary>
    public void MakeMissAction()
    {
        GameObject missObj = GameObject.Instantiate( ( Resources.Load("prefabs/miss_obj") as GameObject) );
        missObj.transform.SetParent( m_board.m_interfaceLayer.transform );
        missObj.transform.localScale = new Vector3( 1.0f * Globals.gLowResScale, 1.0f * Globals.gLowResScale, 1.0f );

        Vector3 pos = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("gun").Find("shoot_fx_dummy").position;
        missObj.transform.position = pos;

        Vector3 locPos = missObj.transform.localPosition;
        // Zeroing local z keeps the label on the interface layer's plane after the world-space
        // placement.
        locPos.z = 0f;
        missObj.transform.localPosition = locPos;

        CanvasGroup cg = missObj.GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        LeanTween.alphaCanvas(cg, 1.0f, 1.0f).setOnComplete( () =>
        {
            LeanTween.alphaCanvas(cg, 0.0f, 0.2f).setOnComplete( () =>
            {
                Destroy(missObj);
            });
        } );
    }
    
    /// <summary>
    /// Must run after m_board is set. It collects sector_1 to sector_3 in that order, so index 2 is
    /// sector_3, the first one Damage hides.
    /// </summary>
    public void InitBossHealthBar()
    {
        m_bossHealthBar = GameObject.Instantiate( ( Resources.Load("prefabs/boss_health_bar") as GameObject) );
        m_bossHealthBar.transform.SetParent( m_board.m_interfaceLayer.transform );
        m_bossHealthBar.transform.localScale = new Vector3( 1.0f * Globals.gLowResScale, 1.0f * Globals.gLowResScale, 1.0f );

        for ( int i = 1; i < 4; ++i )
        {
            var trans = m_bossHealthBar.transform.Find( "sector_" + i );
            if ( trans )
            {
                m_healthSectors.Add( trans.gameObject );
            }
            else
            {
                // A missing sector is reported through myassert and skipped, which leaves the list
                // shorter than three.
                CommonFunctions.myassert( false, "" );
            }
        }
        
        UpdateHealthBarPos();
    }
    
    /// <summary>
    /// Undoes a hero knockdown. It restores the normal sprites and makes the bodies kinematic, then
    /// tweens every recorded bone back over 0.5 s. The Animator comes back on 0.6 s later, after
    /// those tweens end.
    /// </summary>
    public void MoveBonesOnStartPos()
    {
        EnableNormalParts();
        
        m_enableRagdollMode = false;
        for( int i = 0; i < m_collidersInfo.Count; ++i )
        {
            Rigidbody2D body = m_collidersInfo[i].m_collider.gameObject.GetComponent< Rigidbody2D >();
            if ( body )
            {
                body.bodyType = RigidbodyType2D.Kinematic;
            }
        }
        
        foreach( var key in m_bonesPosInfo.Keys )
        {
            Transform bone = GetBoneByName( key, transform );
            if ( bone )
            {
                // Positions and angles were stored in world space, so move and rotate here target
                // world values.
                LeanTween.move( bone.gameObject, m_bonesPosInfo[ key ].m_pos, 0.5f );
                LeanTween.rotate( bone.gameObject, m_bonesPosInfo[ key ].m_angles, 0.5f );
            }
        }
        
        LeanTween.delayedCall( 0.6f, () => 
        {
            Animator animatorComponent = GetComponent< Animator >();
            animatorComponent.enabled = true;            
        });
    }

    /// <summary>
    /// Depth-first search that checks the given transform itself first, then children in order, and
    /// returns the first match or null.
    /// </summary>
    private Transform GetBoneByName( string boneName, Transform trans )
    {
        if ( trans.name == boneName )
        {
            return trans;
        }
        else
        {
            Transform neededTrans = null;
            foreach( Transform childTrans in trans )
            {
                neededTrans = GetBoneByName( boneName, childTrans );
                if ( neededTrans )
                {
                    break;
                }
            }

            if ( neededTrans )
            {
                return neededTrans;
            }
        }

        return null;        
    }

    /// <summary>
    /// Recursively records every object under PIVOT_MAIN. Names must be unique there, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    private void InitBonesPosOnStart( GameObject boneObj )
    {
        string name = boneObj.name;
        BonesInfo info = new BonesInfo();
        info.m_pos = boneObj.transform.position;
        info.m_angles = boneObj.transform.eulerAngles;
        m_bonesPosInfo.Add( name, info );
        
        foreach( Transform trans in boneObj.transform )
        {
            InitBonesPosOnStart( trans.gameObject );
        }
    }

    /// <summary>
    /// Walks all descendants and builds each path by appending "_" and the child name. For example,
    /// a root call with "" reaching PIVOT_MAIN then body yields "_PIVOT_MAIN_body". A child with
    /// several 2D collider types gets one entry per collider.
    /// </summary>
    private void FindAndInitColliders( Transform trans, string objName = "" )
    {
        foreach( Transform childTrans in trans )
        {
            string objName2 = objName + "_" + childTrans.name;
            BoxCollider2D boxCollider = childTrans.GetComponent< BoxCollider2D >();
            if ( boxCollider )
            {
                ColliderInfo colliderInfo = new ColliderInfo();
                colliderInfo.m_objName = objName2;
                colliderInfo.m_collider = boxCollider;
                m_collidersInfo.Add( colliderInfo );
            }

            CapsuleCollider2D capsuleCollider = childTrans.GetComponent< CapsuleCollider2D >();
            if ( capsuleCollider )
            {
                ColliderInfo colliderInfo = new ColliderInfo();
                colliderInfo.m_objName = objName2;
                colliderInfo.m_collider = capsuleCollider;
                m_collidersInfo.Add( colliderInfo );
            }

            PolygonCollider2D polygonCollider = childTrans.GetComponent< PolygonCollider2D >();
            if ( polygonCollider )
            {
                ColliderInfo colliderInfo = new ColliderInfo();
                colliderInfo.m_objName = objName2;
                colliderInfo.m_collider = polygonCollider;
                m_collidersInfo.Add( colliderInfo );
            }            

            FindAndInitColliders( childTrans, objName2 );
        }        
    }

    /// <summary>
    /// Each call appends to m_collidersInfo. After collecting, every pair of own colliders is told
    /// to ignore each other, n(n-1)/2 calls, so ragdoll parts don't push one another.
    /// </summary>
    public void InitColliders( Transform trans, string objName = "" )
    {
        FindAndInitColliders( trans, objName );

        for( int i = 0; i < m_collidersInfo.Count; ++i )
        {
            for( int j = i + 1; j < m_collidersInfo.Count; ++j )
            {
                bool ignoreCollision = true;
                Physics2D.IgnoreCollision( m_collidersInfo[ i ].m_collider, m_collidersInfo[ j ].m_collider, ignoreCollision );
            }
        }

        for( int i = 0; i < m_collidersInfo.Count; ++i )
        {
            Rigidbody2D body = m_collidersInfo[ i ].m_collider.gameObject.GetComponent< Rigidbody2D >();
            if ( body )
            {
                body.bodyType = RigidbodyType2D.Kinematic;
            }
        }
        // Collisions with corpses and with every live enemy are masked while this character is
        // alive and kinematic.
        DisableCollisionWithDeadCharacters();
        Animator animatorComponent = GetComponent< Animator >();
        animatorComponent.enabled = true;
    }

    /// <summary>
    /// Skips silently when there is no board or no ObjectsToClear list.
    /// </summary>
    private void DisableCollisionWithDeadCharacters()
    {
        if ( !m_board )
        {
            return;
        }
        if ( m_board.ObjectsToClear == null )
        {
            return;
        }

        for( int i = 0; i < m_board.ObjectsToClear.Count; ++i )
        {
            Character deadCharacter = m_board.ObjectsToClear[ i ].GetComponent< Character >();
            if ( deadCharacter )
            {
                SetCollision( deadCharacter.CollidersInfo, true );
            }
        }
        
        for( int i = 0; i < m_board.m_enemies.Count; ++i )
        {
            SetCollision( m_board.m_enemies[ i ].CollidersInfo, true );
        }
    }

    /// <summary>
    /// Masks a single object's Collider2D against all of this character's colliders by wrapping it
    /// in a one-item list.
    /// </summary>
    public void DisableCollisionWithGO( GameObject go )
    {
        ColliderInfo colliderInfo = new ColliderInfo();
        colliderInfo.m_objName = go.name;
        colliderInfo.m_collider = go.GetComponent<Collider2D>();

        List< ColliderInfo > infos = new List< ColliderInfo >();
        infos.Add( colliderInfo );
        SetCollision( infos, true );
    }

    /// <summary>
    /// Called on death so the falling ragdoll collides with bodies already in ObjectsToClear; live
    /// enemies stay masked.
    /// </summary>
    private void EnableCollisionWithDeadCharacters()
    {
        if ( !m_board )
        {
            return;
        }
        if ( m_board.ObjectsToClear == null )
        {
            return;
        }
        for( int i = 0; i < m_board.ObjectsToClear.Count; ++i )
        {
            Character deadCharacter = m_board.ObjectsToClear[ i ].GetComponent< Character >();
            if ( deadCharacter )
            {
                SetCollision( deadCharacter.CollidersInfo, false );
            }
        }        
    }

    void Update()
    {        
        // The counter goes 1, 2, 3 over the first three frames. The hero's pose is captured on the
        // second Update call, and enemies never record it.
        if ( m_updateCount <= 2 )
        {
            ++m_updateCount;
            if ( m_updateCount == 2 && !m_enemy )
            {
                InitBonesPosOnStart( gameObject.transform.Find("PIVOT_MAIN").gameObject );
            }
        }
        
        // Runs every frame so the boss bar follows the character.
        UpdateHealthBarPos();
            
        if ( m_needRemoveFromScene )
        {            
            m_timeToDel -= Time.deltaTime;
            // Once the 3.5 s countdown expires, the sprites fade over 0.2 s and the board removes
            // the object 0.25 s later, just after the fade. Clearing the flag keeps this from
            // firing twice.
            if ( m_timeToDel <= 0.0f )
            {
                HideCharacter( transform, 0.2f );
                LeanTween.delayedCall( 0.25f, () =>
                {
                    m_board.RemoveObjFromBoard( gameObject );
                });
                m_needRemoveFromScene = false;
            }
        }
    }

    /// <summary>
    /// Fades every SpriteRenderer below the given transform, recursively; the root's own renderer
    /// is not touched.
    /// </summary>
    private void HideCharacter( Transform trans, float hideTime )
    {
        foreach( Transform childTrans in trans )
        {
            SpriteRenderer sr = childTrans.gameObject.GetComponent< SpriteRenderer >();
            if ( sr )
            {
                LeanTween.value( 1.0f, 0.0f, hideTime ).setOnUpdate( ( float alpha ) =>
                {
                    Color color = sr.color;
                    color.a = alpha;
                    sr.color = color;
                });
            }
            HideCharacter( childTrans, hideTime );
        }
    }

    private void UpdateHealthBarPos()
    {
        if ( !m_bossHealthBar )
        {
            return;
        }

        // Works in screen space so the 550-pixel offset, scaled by gLowResScale, is a fixed screen
        // height. Converting back keeps the depth WorldToScreenPoint produced.
        Vector3 healthBarPos = Camera.main.WorldToScreenPoint( transform.position );
        healthBarPos.y += 550.0f * Globals.gLowResScale;

        m_bossHealthBar.transform.position = Camera.main.ScreenToWorldPoint( healthBarPos );
        healthBarPos.z = 10f;
    }

    /// <summary>
    /// Only acts on a Dynamic body, which Damage guarantees by calling EnableRagdollMode first.
    /// Swapping to the dead-face sprites happens in the same branch.
    /// </summary>
    private void AddForce()
    {
        if ( m_objToApplyForce )
        {
            float dir = 1.0f;
            if( !m_enemy )
            {
                dir = -1.0f;
            }
            
            // The hero flips the x direction, so x = 1 becomes -1 and the hero flies the opposite
            // way from enemies.
            m_dirForAddForce.x *= dir;

            float force = Globals.gRand.Next( 1000, 1200 );
            if ( IsEnemy )
            {
                float coeff = m_board.GetCurrentAddForceCoeff();
                // Enemy force shrinks with the board coefficient. For example, 1100 with coeff
                // 0.25 becomes 1100 × 0.75 = 825.
                force *= ( 1.0f - coeff );
            }

            if ( m_boss )
            {
                // A boss ignores the chosen tilt and any flip and always goes diagonally up along
                // (1, 1).
                m_dirForAddForce = new Vector2( 1.0f, 1.0f );
            }

            Rigidbody2D body = m_objToApplyForce.gameObject.GetComponent< Rigidbody2D >();
            
            if ( body.bodyType == RigidbodyType2D.Dynamic )
            {
                body.AddForce( m_dirForAddForce * force, ForceMode2D.Impulse );
                body.AddTorque( Globals.gRand.Next( -500, 500 ), ForceMode2D.Impulse );
                
                EnableDeadParts();
            }            
        }
    }

    /// <summary>
    /// Hero only: it hides the eyebrows and swaps head and wrists to the dead sprites. The left
    /// wrist drops to sorting order 2, and EnableNormalParts restores 17.
    /// </summary>
    private void EnableDeadParts()
    {
        if ( !IsEnemy )
        {
            transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("PIVOT_HEAD").Find("l_eyebrow").gameObject.SetActive( false );
            transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("PIVOT_HEAD").Find("r_eyebrow").gameObject.SetActive( false );
            
            GameObject headObj = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("PIVOT_HEAD").Find("head").gameObject;
            headObj.GetComponent< SpriteRenderer >().sprite = m_headDeadSprite;

            GameObject lWristObj = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body").Find("l_shoulder").Find("l_forearm").Find("l_wrist").gameObject;
            lWristObj.GetComponent< SpriteRenderer >().sprite = m_lWristDeadSprite;
            lWristObj.GetComponent< SpriteRenderer >().sortingOrder = 2;

            GameObject rWristObj = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body").Find("r_shoulder").Find("r_forearm").Find("r_wrist").gameObject;
            rWristObj.GetComponent< SpriteRenderer >().sprite = m_rWristDeadSprite;
        }
    }

    private void EnableNormalParts()
    {
        if ( !IsEnemy )
        {
            transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("PIVOT_HEAD").Find("l_eyebrow").gameObject.SetActive( true );
            transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("PIVOT_HEAD").Find("r_eyebrow").gameObject.SetActive( true );
            
            GameObject headObj = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("PIVOT_HEAD").Find("head").gameObject;
            headObj.GetComponent< SpriteRenderer >().sprite = m_headSprite;

            GameObject lWristObj = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body").Find("l_shoulder").Find("l_forearm").Find("l_wrist").gameObject;
            lWristObj.GetComponent< SpriteRenderer >().sprite = m_lWristSprite;
            lWristObj.GetComponent< SpriteRenderer >().sortingOrder = 17;

            GameObject rWristObj = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body").Find("r_shoulder").Find("r_forearm").Find("r_wrist").gameObject;
            rWristObj.GetComponent< SpriteRenderer >().sprite = m_rWristSprite;
        }
    }

    /// <summary>
    /// Stores the miss flag for IsMiss, then fires the Animator "shoot" trigger and the matching
    /// sound.
    /// </summary>
    public void MakePunch( bool isMiss )
    {
        m_isMiss = isMiss;
        Animator animatorComponent = GetComponent< Animator >();
        animatorComponent.SetTrigger( "shoot" );
        
        PlayShootSound();
    }

    public void PlayShootSound()
    {
        int randSoundIndex = 0;
        string soundName = string.Empty;
        float delayBeforePlay = 0f;
        
        if ( IsEnemy )
        {
            randSoundIndex = Globals.gRand.Next( 1, 3 );
            soundName = "zombie/attack/attack_" + randSoundIndex;
            // Enemy attack sounds play after 0.7 s; hero shots play at once.
            delayBeforePlay = 0.7f;
        }
        else
        {
            randSoundIndex = Globals.gRand.Next( 1, 4 );
            soundName = "hero/shoot/shoot_" + randSoundIndex;
        }

        SoundsManager.Instance.PlaySound( soundName, delayBeforePlay );
    }

    /// <summary>
    /// Hero only: turns off the SimpleCCD components on both legs and both shoulders before the
    /// bodies become dynamic in Damage.
    /// </summary>
    private void DisableSimpleCCDScript()
    {
        if ( IsEnemy )
        {
            return;
        }

        SimpleCCD simpleCCD = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("pelvis").Find("l_leg").gameObject.GetComponent< SimpleCCD >();
        simpleCCD.enabled = false;
        simpleCCD = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("pelvis").Find("r_leg").gameObject.GetComponent< SimpleCCD >();
        simpleCCD.enabled = false;

        simpleCCD = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body").Find("l_shoulder").gameObject.GetComponent< SimpleCCD >();
        simpleCCD.enabled = false;
        simpleCCD = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body").Find("r_shoulder").gameObject.GetComponent< SimpleCCD >();
        simpleCCD.enabled = false;
    }

    private void PlayDamageSound()
    {
        int randSoundIndex = 0;
        string soundName = string.Empty;
        
        if ( IsEnemy )
        {
            randSoundIndex = Globals.gRand.Next( 1, 4 );
            soundName = "zombie/hit/hit_" + randSoundIndex;
        }
        else
        {
            randSoundIndex = Globals.gRand.Next( 1, 3 );
            soundName = "hero/death/death_" + randSoundIndex;
        }
        
        SoundsManager.Instance.PlaySound( soundName );
    }
    
    /// <summary>
    /// Order matters. InitAndDirPartForAddForce must run before AddBloodFx, which places blood at
    /// the chosen part, and before AddForce. Each call plays a sound and spawns blood, even on an
    /// already dead body.
    /// </summary>
    public void Damage()
    {        
        PlayDamageSound();
        
        InitAndDirPartForAddForce();
        
        AddBloodFx();
        
        if ( m_boss )
        {
            // Boss path: health 3 becomes 2 and sector_3 is hidden, so the bar always loses its
            // highest visible sector.
            m_health--;
            for( int i = 2; i >= 0; --i )
            {
                if ( m_healthSectors[ i ].activeSelf )
                {
                    m_healthSectors[ i ].SetActive( false );
                    break;
                }
            }            
            
            if ( m_health > 0 )
            {
                int randAnim = Globals.gRand.Next( 0, 3 );

                string animName = string.Empty;
                if ( randAnim == 0 )
                {
                    animName = "damage";
                }
                else if ( randAnim == 1 )
                {
                    animName = "damage_2";
                }
                else if ( randAnim == 2 )
                {
                    animName = "damage_3";
                }
                gameObject.GetComponent< Animator >().SetTrigger( animName );
                // A boss that still has health only plays one of three damage animations and
                // returns without dying.
                return;
            }
            else
            {
                // At zero the bar is destroyed and execution falls through to the same death path
                // as a normal character, who dies on the first hit.
                GameObject.Destroy( m_bossHealthBar );
            }
        }
        
        if( m_moveToHeroTweenDescr != null )
        {
            // Stops the enemy's approach tween so it cannot keep moving the ragdoll.
            LeanTween.cancel( m_moveToHeroTweenDescr.uniqueId );
            m_moveToHeroTweenDescr = null;
        }

        if ( !m_enableRagdollMode )
        {
            if( m_enemy )
            {
                DropCoinAction();
            }
            m_enableRagdollMode = true;
            
            Animator animatorComponent = GetComponent< Animator >();
            // The Animator is switched off first so it stops driving bones the physics now
            // controls.
            animatorComponent.enabled = false;

            DisableSimpleCCDScript();
            
            EnableRagdollMode();
            EnableCollisionWithDeadCharacters();
            
            AddForce();
            
            int rand = UnityEngine.Random.Range( 0, 100 );
            // Random.Range(0, 100) yields 0 to 99, so this is a 30 percent chance of a limb
            // breaking off.
            if ( rand < 30 )
            {
                BreakRandomBodyPart();
            }
        }        
    }

    private void EnableRagdollMode()
    {
        for( int i = 0; i < m_collidersInfo.Count; ++i )
        {
            Rigidbody2D body = m_collidersInfo[ i ].m_collider.gameObject.GetComponent< Rigidbody2D >();
            if ( body )
            {
                body.bodyType = RigidbodyType2D.Dynamic;                   
                body.simulated = true;
            }
        }
    }

    private void DisableRagdollMode()
    {
        for( int i = 0; i < m_collidersInfo.Count; ++i )
        {
            Rigidbody2D body = m_collidersInfo[ i ].m_collider.gameObject.GetComponent< Rigidbody2D >();
            if ( body )
            {
                body.bodyType = RigidbodyType2D.Kinematic;   
                body.simulated = false;
            }
        }
    }

    /// <summary>
    /// Non-boss enemies push either the head, with a y tilt between -0.3 and 0.3, or
    /// PIVOT_MAIN/body, tilted 0 to 0.3. The hero and bosses use PIVOT_MAIN/PIVOT_BODY/body tilted
    /// 0 to 0.3. The x part is always 1 before AddForce applies any flip.
    /// </summary>
    private void InitAndDirPartForAddForce()
    {
        if ( IsEnemy && !m_boss )
        {
            int randValue = Globals.gRand.Next( 1, 3 );
            if ( randValue == 1 )
            {
                Transform partTrans = transform.Find("PIVOT_MAIN").Find("body").Find("PIVOT_HEAD").Find("head");
                m_objToApplyForce = partTrans.gameObject.GetComponent< Collider2D >();

                m_dirForAddForce = new Vector2( 1.0f, 0.0f );
                float randDir = Random.Range( -0.3f, 0.3f );

                m_dirForAddForce.y = randDir;
            }
            else 
            {
                Transform partTrans = transform.Find("PIVOT_MAIN").Find("body");
                m_objToApplyForce = partTrans.gameObject.GetComponent< Collider2D >();

                m_dirForAddForce = new Vector2( 1.0f, 0.0f );
                float randDir = Random.Range( 0.0f, 0.3f );

                m_dirForAddForce.y = randDir;
            }
        }
        else 
        {
            Transform partTrans = transform.Find("PIVOT_MAIN").Find("PIVOT_BODY").Find("body");
            m_objToApplyForce = partTrans.gameObject.GetComponent< Collider2D >();

            m_dirForAddForce = new Vector2( 1.0f, 0.0f );
            float randDir = Random.Range( 0.0f, 0.3f );

            m_dirForAddForce.y = randDir;
        }
    }
    
    /// <summary>
    /// Enemy only: the splash is half scale at the hit part and is destroyed after 2 s, and then a
    /// wall stain is added.
    /// </summary>
    private void AddBloodFx()
    {
        if ( IsEnemy )
        {
            GameObject bloodFxObj = GameObject.Instantiate( m_board.m_bloodFxPrefab );
            bloodFxObj.transform.SetParent( m_board.m_interfaceLayer.transform );
            bloodFxObj.transform.localScale = new Vector3( 0.5f * Globals.gLowResScale, 0.5f * Globals.gLowResScale, 0.5f );
            bloodFxObj.transform.position = m_objToApplyForce.transform.position;

            LeanTween.delayedCall( 2.0f, () =>
            {
                Destroy( bloodFxObj );
            });

            AddBloodOnWallFx();
        }
    }

    private void AddBloodOnWallFx()
    {
        GameObject bloodOnWall = GameObject.Instantiate( m_bloodOnWall );
        bloodOnWall.transform.SetParent( m_board.m_backObj.transform );
        bloodOnWall.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

        int randSprIndex = 0;
        // Left of m_zombiePosLimit.x the stain uses sprite index 0 or 1 at the character's
        // position. Otherwise it uses index 2 or 3 at spawn_blood_pos, at the hit part's height,
        // with a random local offset.
        if( transform.position.x < m_board.m_zombiePosLimit.x )
        {
            randSprIndex = Globals.gRand.Next( 0, 2 );
            bloodOnWall.transform.position = transform.position;
        
            Vector3 locPos = bloodOnWall.transform.localPosition;
            locPos.z = 0f;

            bloodOnWall.transform.localPosition = locPos;
        }
        else
        {
            randSprIndex = Globals.gRand.Next( 2, 4 );
            Vector3 zombiePos = m_objToApplyForce.transform.position;
            Vector3 spawnPos = m_board.m_backObj.transform.Find("spawn_blood_pos").position;
            spawnPos.y = zombiePos.y;
            bloodOnWall.transform.position = spawnPos;
            
            Vector3 locPos = bloodOnWall.transform.localPosition;
            locPos.x += Globals.gRand.Next( -100, 100 );
            locPos.y += Globals.gRand.Next( 100, 200 );
            locPos.z = 0f;

            bloodOnWall.transform.localPosition = locPos;
        }
        
        Image bloodWallSprite = bloodOnWall.transform.Find("blood_sprite").gameObject.GetComponent< Image >();
        bloodWallSprite.sprite = m_bloodOnWallSprites[ randSprIndex ]; 
        bloodWallSprite.SetNativeSize();
        
        // The stain stays for 3 s, fades over 1 s, and is then destroyed.
        LeanTween.delayedCall( 3.0f, () =>
        {            
            CanvasGroup cg = bloodOnWall.GetComponent< CanvasGroup >();
            LeanTween.alphaCanvas( cg, 0.0f, 1.0f ).setOnComplete( () =>
            {
                Destroy( bloodOnWall );
            });
        });
    }

    /// <summary>
    /// Enemy only: each of five parts gets 20 percent, from rand buckets 0-19, 20-39, 40-59, 60-79
    /// and 80-99. The break waits 0.5 s so the impulse has acted first.
    /// </summary>
    private void BreakRandomBodyPart()
    {
        if ( !IsEnemy )
        {
            return;
        }

        string bodyPartName;

        int rand = UnityEngine.Random.Range( 0, 100 );        
        if ( rand < 20 )
        {            
            bodyPartName = "head";            
        }
        else if ( rand < 40 )
        {            
            bodyPartName = "forearm_l";                        
        }
        else if ( rand < 60 )
        {            
            bodyPartName = "forearm_r";                        
        }
        else if ( rand < 80 )
        {            
            bodyPartName = "leg_l";            
        }
        else
        {            
            bodyPartName = "leg_r";            
        }
        
        LeanTween.delayedCall( 0.5f, () =>
        {
            BreakBodyPart( bodyPartName );
        });
    }

    /// <summary>
    /// Takes the first collider, in collection order, whose path contains the name. It releases its
    /// hinge joint and, if the body is dynamic, adds a small up-and-outward impulse of 5 or 6 times
    /// a random direction.
    /// </summary>
    private void BreakBodyPart( string bodyPartName )
    {
        for ( int i = 0; i < m_collidersInfo.Count; i ++ )
        {
            if ( m_collidersInfo[ i ].m_objName.Contains( bodyPartName ) )
            {
                HingeJoint2D hingeJoint = m_collidersInfo[ i ].m_collider.gameObject.GetComponent< HingeJoint2D >();
                hingeJoint.enabled = false;

                Vector2 dir = new Vector2( UnityEngine.Random.Range( 0.1f, 1.0f ), UnityEngine.Random.Range( 0.1f, 1.0f ) );
                int forceCoeff = UnityEngine.Random.Range( 5, 7 );

                Rigidbody2D body = m_collidersInfo[ i ].m_collider.gameObject.GetComponent< Rigidbody2D >();
                if ( body.bodyType == RigidbodyType2D.Dynamic )
                {
                    body.AddForce( dir * forceCoeff, ForceMode2D.Impulse );
                }
                
                break;
            }
        }
    }

    /// <summary>
    /// Acts as a growing chance. Each enemy death without a coin adds 10 to gDropCoinProb, for
    /// example 20 to 30 to 40, and a drop resets it to gDefaultDropCoinProb.
    /// </summary>
    private void DropCoinAction()
    {
        int randVal = Globals.gRand.Next( 0, 101 );
        if ( randVal <= Globals.gDropCoinProb )
        {
            Vector3 pos = transform.Find("spawn_coin_dummy").position;
            m_board.DropCoin( pos );

            Globals.gDropCoinProb = Globals.gDefaultDropCoinProb;
        }
        else
        {
            Globals.gDropCoinProb += 10;
        }
    }
    
    /// <summary>
    /// Sets the ignore flag for every pair made of one of this character's colliders and one
    /// collider from the given list.
    /// </summary>
    private void SetCollision( List< ColliderInfo > ignoredInfo, bool ignoreCollision )
    {
        for( int j = 0; j < m_collidersInfo.Count; ++j )
        {
            for( int i = 0; i < ignoredInfo.Count; ++i )
            {
                Physics2D.IgnoreCollision( m_collidersInfo[ j ].m_collider, ignoredInfo[ i ].m_collider, ignoreCollision );
            }
        }
    }  
}
