// The host's part of the scenes "Cover", "Game" and "Credit": what Unity's scene files would hold, built in code
// from the game's own classes. Art is blank: empty meshes, materials, textures and sounds.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program sets Host.sceneBuilder to Build. Host.LoadNow calls it after destroying the last scene's
/// root objects and calls Host.Wake right after, so every field set here is in place by then.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are layer numbers and are also shifted into masks: 1 &lt;&lt; WallLayer | 1 &lt;&lt;
    /// BossLayer is 256 + 1024 = 1280, meaning walls and boss.
    /// </summary>
    public const int WallLayer = 8, PlayerLayer = 9, BossLayer = 10;
    /// <summary>
    /// This is set before building, even for a name with no builder. Program compares it each frame
    /// to spot a change of scene.
    /// </summary>
    public static string current;

    public static void Build(string name)
    {
        current = name;
        Debug.Log("scene " + name);
        if (name == "Cover") BuildCover();
        else if (name == "Game") BuildGame();
        else if (name == "Credit") BuildCredit();
    }

    /// <summary>
    /// With a parent, local position and rotation are zeroed so the child sits exactly on the
    /// parent's origin. A root keeps the new object's default placement.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        if (parent == null) return go;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    /// <summary>
    /// Each sound gets its own object holding an AudioSource that has no clip.
    /// </summary>
    static AudioSource Sound(string name, Transform parent = null) => Make(name, parent).AddComponent<AudioSource>();

    /// <summary>
    /// Array order matters: RepeatRenderer draws submesh i with materials[i], so names are listed
    /// by submesh. No names gives an empty array.
    /// </summary>
    static Material[] Materials(params string[] names)
    {
        var materials = new Material[names.Length];
        for (int i = 0; i < names.Length; i++) materials[i] = new Material { name = names[i] };
        return materials;
    }

    /// <summary>
    /// The MeshFilter goes on first, as RepeatRenderer requires one. The mesh is empty except for
    /// bounds of the given size centred on the object.
    /// </summary>
    static T Drawn<T>(GameObject go, Vector3 size, params string[] materials) where T : RepeatRendererBase, new()
    {
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = go.name, bounds = new Bounds(Vector3.zero, size) };
        var renderer = go.AddComponent<T>();
        renderer.materials = Materials(materials);
        return renderer;
    }

    static void BuildCover()
    {
        var cover = Make("Cover").AddComponent<CoverMain>();
        cover.clickMessage = Make("Click Message");
        cover.clickSFX = Sound("Click");
        cover.music1 = Sound("Music 1");
        cover.music2 = Sound("Music 2");
        cover.nextScene = "Game";
        BuildScreenColorCover();
    }

    static void BuildCredit()
    {
        var credit = Make("Credit").AddComponent<CreditMain>();
        credit.canvasGroup = Make("Canvas").AddComponent<CanvasGroup>();
        credit.pressMessage = Make("Press Message", credit.canvasGroup.transform);
        credit.pressMessage.SetActive(false);
        credit.nextScene = "Cover";
    }

    static void BuildScreenColorCover()
    {
        var cover = Make("Screen Color Cover").AddComponent<ScreenColorCover>();
        cover.image = cover.gameObject.AddComponent<Image>();
        // White at alpha 0, so the cover starts fully transparent.
        cover.image.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// The template is an asset, not a scene object. Its single step holds LocalMove with (0, 0,
    /// speed) for 60 frames, and its 0.4 mesh is twice the 0.2 radius.
    /// </summary>
    static ScheduledBullet BulletPrefab(string name, float speed, int layers, bool isUpLayer)
    {
        var go = Host.MakeAsset(Make(name));
        Drawn<RepeatRenderer>(go, Vector3.one * 0.4f, name);
        var bullet = go.AddComponent<ScheduledBullet>();
        bullet.radius = 0.2f;
        bullet.cullLayer = layers;
        bullet.isUpLayer = isUpLayer;
        bullet.steps = new[] { new Step { frame = 60, actions = new[] { StepAction.LocalMove }, values = new[] { new Vector3(0f, 0f, speed) } } };
        return bullet;
    }

    // The shared parts of a character: capsule, hit capsule, face and shadow, and a model child with its animator.
    static GameObject Character(string name, int layer, Vector3 position, float hitRadius, Material shadow)
    {
        var go = Make(name, null, layer);
        go.transform.position = position;
        var collider = go.AddComponent<KaleidoscopeCapsuleCollider>();
        // Radius 0.5, height 2 and centre y 1 put the capsule from y 0 to y 2, standing on the
        // floor. Its cull mask is only the wall layer, 256.
        collider.radius = 0.5f;
        collider.height = 2f;
        collider.center = new Vector3(0f, 1f, 0f);
        collider.cullLayer = 1 << WallLayer;
        // The hit capsule's radius is set apart from the collider's: 0.5 for the player and 1 for
        // the boss.
        go.AddComponent<RepeatHitCapsule>().radius = hitRadius;
        var model = Make(name + " Model", go.transform, layer);
        var animator = model.AddComponent<Animator>();
        // The base layer starts on idle, and layer 1 starts on the state named null.
        animator.Play("idle");
        animator.Play("null", 1);
        var face = go.AddComponent<CharacterFace>();
        // Materials go in as Body then Face, so materialIndex 1 points at the Face material.
        face.renderer = Drawn<RepeatRenderer>(model, new Vector3(1f, 2f, 1f), name + " Body", name + " Face");
        face.materialIndex = 1;
        face.faces = new[] { "normal", "hurt", "dead", "panic" }.Select(key => new CharacterFace.Face { key = key, texture = new Texture2D { name = key } }).ToArray();
        var circle = go.AddComponent<HasCircularShadow>();
        circle.material = shadow;
        return go;
    }

    static void BuildGame()
    {
        var main = Make("Game Main").AddComponent<GameMain>();
        main.nextScene = "Credit";

        var kaleidoscope = Make("Kaleidoscope");
        var render = kaleidoscope.AddComponent<KaleidoscopeRender>();
        // Degree90 with radius 10 gives RepeatMath periods (20, 0, 20) and (20, 0, -20).
        // copyNumber 2 makes RepeatRenderer draw offsets a and b from -2 to 2, which is 25 copies.
        render.patternType = KaleidoscopeRender.PatternType.Degree90;
        render.radius = 10f;
        kaleidoscope.AddComponent<KaleidoscopeViewer>().copyNumber = 2;

        // The level, authored once in the base triangle.
        var wall = Make("Wall", null, WallLayer);
        // Centre y 1.5 with height 3 puts the wall's foot at y 0 and its faces at z 5.5 and 6.5.
        wall.transform.position = new Vector3(0f, 1.5f, 6f);
        wall.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 1f);
        wall.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Wall", bounds = new Bounds(Vector3.zero, new Vector3(2f, 3f, 1f)) };
        wall.AddComponent<KaleidoscopeInstancedRenderer>().materials = Materials("Wall");
        var floor = Make("Floor");
        // Bounds centred at z 5 with size 20 by 0 by 10 span x -10 to 10 and z 0 to 10, a flat
        // sheet at y 0.
        floor.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Floor", bounds = new Bounds(new Vector3(0f, 0f, 5f), new Vector3(20f, 0f, 10f)) };
        floor.AddComponent<KaleidoscopeRenderer>().materials = Materials("Floor");

        var camera = Make("Main Camera");
        camera.AddComponent<Camera>();
        main.cameraControl = camera.AddComponent<GameCameraControl>();
        main.cameraControl.angle = new Vector3(60f, 0f, 0f);
        main.cameraControl.damping = 3f;
        main.cameraControl.characterForward = 2f;

        var shadow = new Material { name = "Circular Shadow" };
        // The player starts at z -5 and the boss later at (-4, 0, 4). Both share one shadow
        // material.
        var playerObject = Character("Player", PlayerLayer, new Vector3(0f, 0f, -5f), 0.5f, shadow);
        var player = main.player = playerObject.AddComponent<PlayerCharacter>();
        // The model child holds the tree's only Animator, so index 0 is that Animator.
        player.animator = playerObject.GetComponentsInChildren<Animator>()[0];
        player.collider = playerObject.GetComponent<KaleidoscopeCapsuleCollider>();
        player.hitCollider = playerObject.GetComponent<RepeatHitCapsule>();
        player.face = playerObject.GetComponent<CharacterFace>();
        player.hpMax = 5;
        player.mpMax = 10;
        player.mpFloatCost = 2f;
        player.speed = 8f;
        player.dieSFX = Sound("Die", playerObject.transform);
        player.hurtSFX = Sound("Hurt", playerObject.transform);
        // Shooter and player point at each other, through shooter.main and player.weapon1.
        var shooter = playerObject.AddComponent<PlayerScheduledShooter>();
        shooter.main = player;
        shooter.offset = new Vector3(0f, 0.5f, 1.2f);
        shooter.mpCost = 0.2f;
        shooter.period = 0.25f;
        shooter.shootSounds = new[] { Sound("Shoot", playerObject.transform) };
        // The player bullet's cull mask covers walls and boss, 256 + 1024 = 1280.
        shooter.bullet = BulletPrefab("Player Bullet", 20f, 1 << WallLayer | 1 << BossLayer, false);
        player.weapon1 = shooter;
        var controller = playerObject.AddComponent<PlayerController>();
        controller.target = player;
        controller.controlUI = Make("Control UI");
        controller.aimMarker = Make("Aim Marker").transform;
        // The shadow is a separate root that follows the player through target. Its base materials
        // are empty, and its upper and lower sets are given separately.
        var dumbShadow = Drawn<RepeatDumbShadow>(Make("Player Shadow"), new Vector3(1f, 0f, 1f));
        dumbShadow.target = playerObject.transform;
        dumbShadow.upperMaterials = Materials("Shadow Upper");
        dumbShadow.lowerMaterials = Materials("Shadow Lower");
        main.cameraControl.targets = new[] { playerObject.transform };

        var bossObject = Character("Oliva", BossLayer, new Vector3(-4f, 0f, 4f), 1f, shadow);
        var boss = bossObject.AddComponent<BossOliva>();
        main.boss = boss;
        boss.animator = bossObject.GetComponentsInChildren<Animator>()[0];
        boss.collider = bossObject.GetComponent<KaleidoscopeCapsuleCollider>();
        boss.hitCollider = bossObject.GetComponent<RepeatHitCapsule>();
        boss.face = bossObject.GetComponent<CharacterFace>();
        boss.hurtSFX = Sound("Hurt", bossObject.transform);
        boss.shoutSFX = Sound("Shout", bossObject.transform);
        boss.grenadeBody = Make("Grenade Body", bossObject.transform);
        boss.grenadePull = Make("Grenade Pull", bossObject.transform);
        // The grenade clip's events sit at 0.3, 0.6 and 1 s of its 1.5 s length.
        boss.animator.clips.Add(new AnimationClip
        {
            name = "grenade", length = 1.5f, events = new[]
            {
                new AnimationEvent { time = 0.3f, functionName = "OnBite" },
                new AnimationEvent { time = 0.6f, functionName = "OnBlow" },
                new AnimationEvent { time = 1f, functionName = "OnThrow" }
            }
        });
        // The phases sit beside the animator, whose clip events call them.
        GameObject model = boss.animator.gameObject;
        // One bullet template is shared by three phases. Its mask, 256 + 512 = 768, covers walls
        // and player.
        var bossBullet = BulletPrefab("Boss Bullet", 12f, 1 << WallLayer | 1 << PlayerLayer, false);
        var simple = model.AddComponent<SimpleShootPhase>();
        simple.bulletSource = bossBullet;
        simple.shootSFX = Sound("Shoot", model.transform);
        var arc = model.AddComponent<ArcBrustPhase>();
        arc.bulletSource = bossBullet;
        arc.shootNumber = 7;
        var jump = model.AddComponent<MoveJumpBrustPhase>();
        jump.bulletSourceDown = bossBullet;
        // The upper variant differs only in isUpLayer.
        jump.bulletSourceUp = BulletPrefab("Boss Bullet Up", 12f, 1 << WallLayer | 1 << PlayerLayer, true);
        jump.drawSFX = Sound("Draw", model.transform);
        // The jump phase reuses the simple phase's shoot source rather than getting a new one.
        jump.shootSFX = simple.shootSFX;
        jump.jumpSFX = Sound("Jump", model.transform);
        var grenade = model.AddComponent<GrenadePhase>();
        grenade.grenadeSource = GrenadePrefab();
        grenade.pullSource = Host.MakeAsset(Make("Pull")).transform;
        grenade.shootPoint = new Vector3(0f, 1f, 1f);
        grenade.pullPoint = new Vector3(0.5f, 1.5f, 0.5f);
        grenade.biteSFX = Sound("Bite", model.transform);
        grenade.throwSFX = Sound("Throw", model.transform);
        boss.phases = new EnemyPhase[] { simple, arc, jump, grenade };
        foreach (EnemyPhase phase in boss.phases)
        {
            phase.hpMax = 10;
            // All four phases start disabled, so Host.Wake sends them Awake but no OnEnable.
            phase.enabled = false;
        }

        var circular = Make("Circular Shadows").AddComponent<RepeatCircularShadow>();
        circular.mesh = new Mesh { name = "Circle" };
        var ash = Make("Ash").AddComponent<AshParticle>();
        ash.camera = camera.GetComponent<Camera>();
        ash.particleSystem = Make("Ash Particles", ash.transform).AddComponent<ParticleSystem>();
        ash.transformReference = playerObject.transform;
        BuildScreenColorCover();
    }

    /// <summary>
    /// This builds two assets: the explosion template and the grenade template that holds a
    /// reference to it. The Fire and Display children carry the drawn meshes.
    /// </summary>
    static HolyHandGrenade GrenadePrefab()
    {
        var explosionObject = Host.MakeAsset(Make("Explosion"));
        var explosion = explosionObject.AddComponent<HolyHandGrenadeExplosion>();
        explosion.fireRenderer = Drawn<RepeatRenderer>(Make("Fire", explosionObject.transform), Vector3.one, "Fire");
        // Scale rises from 0 to 1 by time 0.2 and falls back to 0 at 1. The keys built this way
        // have flat tangents.
        explosion.scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f));
        explosion.vibrate = new Vector2(0.05f, 4f);
        explosion.damageRadius = 4f;

        var go = Host.MakeAsset(Make("Holy Hand Grenade"));
        var grenade = go.AddComponent<HolyHandGrenade>();
        grenade.display = Make("Display", go.transform).transform;
        Drawn<RepeatRenderer>(grenade.display.gameObject, Vector3.one * 0.5f, "Grenade");
        grenade.explosionSFX = Sound("Explosion", go.transform);
        grenade.explosionSource = explosion;
        return grenade;
    }
}
