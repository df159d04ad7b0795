/*
 * Checks the smaller parts one at a time, mostly in a quiet Game scene or on objects made by hand.
 * It reads what they leave behind: transforms, gizmo and draw calls, material textures, listener
 * calls, and the player's hp and mp.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests : GameTest
{
    [Fact]
    public void TheGrenadeSpinsFromItsOwnRotation()
    {
        QuietGame();
        HolyHandGrenade grenade = UnityEngine.Object.Instantiate(Find<GrenadePhase>().grenadeSource);
        // Two frames apart the display turns about 6 degrees, which is 360 a second at 60 frames a
        // second.
        grenade.SetDestination(new Vector3(10f, 0f, 0f));
        Host.Frame();
        Quaternion before = grenade.display.rotation;
        Host.Frame();
        Assert.InRange(Angle(before, grenade.display.rotation), 5.9f, 6.1f);
    }

    [Fact]
    public void EachPhaseSitsInAFileOfItsName()
    {
        string top = AppContext.BaseDirectory;
        // Climbs from the base directory until a parent holds src.
        while (!Directory.Exists(Path.Combine(top, "src")))
            top = Path.GetDirectoryName(top);
        var files = Directory.GetFiles(Path.Combine(top, "src"), "*.cs", SearchOption.AllDirectories).Select(Path.GetFileNameWithoutExtension);
        // Every EnemyPhase subclass in the game assembly needs a .cs file of the same name
        // somewhere under src.
        foreach (Type phase in typeof(EnemyPhase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(EnemyPhase))))
            Assert.Contains(phase.Name, files);
    }

    static bool Same(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.001f;

    /// <summary>
    /// Matches a gizmo by kind, start point, radius and the colour's red, green and blue. Alpha is
    /// not compared.
    /// </summary>
    static void Drew(string kind, Vector3 at, float radius, Color color) =>
        Assert.Contains(Gizmos.calls, g => g.kind == kind && Vector3.Distance(g.from, at) < 0.01f && Mathf.Abs(g.radius - radius) < 0.01f
            && g.color.r == color.r && g.color.g == color.g && g.color.b == color.b);

    [Fact]
    public void GizmosShowTheEditorsHelpers()
    {
        PlayerCharacter player = QuietGame();
        var onWall = new GameObject("On Wall").AddComponent<KaleidoscopeHitTester>();
        // (0, 0.5, -6) is expected to lie in a wall and (3, 0.5, 0) not, shown by red and white
        // spheres.
        onWall.transform.position = new Vector3(0f, 0.5f, -6f);
        var offWall = new GameObject("Off Wall").AddComponent<KaleidoscopeHitTester>();
        offWall.transform.position = new Vector3(3f, 0.5f, 0f);
        onWall.layers = offWall.layers = 1 << Scenes.WallLayer;
        // The locate tester at (21, 0, 1) marks its real-field position, (1, 0, -19), with a line
        // up to y 3 and a small red sphere there.
        new GameObject("Locate").AddComponent<KaleidoscopeLocateTester>().transform.position = new Vector3(21f, 0f, 1f);
        GameMain.instance.boss.animator.gameObject.AddComponent<TestPhase>();
        Host.Wake();
        ScheduledBullet bullet = BulletSystem.Shoot(Find<PlayerScheduledShooter>().bullet, new Vector3(5f, 0.5f, 5f));
        Host.DrawGizmos();

        Drew("sphere", onWall.transform.position, 0.2f, Color.red);
        Drew("sphere", offWall.transform.position, 0.2f, Color.white);
        Assert.Contains(Gizmos.calls, g => g.kind == "line" && Vector3.Distance(g.from, new Vector3(1f, 0f, -19f)) < 0.01f && g.to.y == 3f);
        Drew("sphere", new Vector3(1f, 3f, -19f), 0.1f, Color.red);
        // One yellow unit wire sphere is drawn for each of the player's 9 copies.
        foreach (Vector3 p in RepeatMath.GetPositionAlternatives(player.transform.position))
            Drew("wire sphere", p, 1f, Color.yellow);
        Assert.Contains(Gizmos.calls, g => g.kind == "wire sphere" && Same(g.from, bullet.transform.position) && g.radius == bullet.radius);
        // The player's capsule: a sphere at each end and four lines joining them.
        Vector3 bottom = player.transform.position, top = bottom + new Vector3(0f, 2f, 0f);
        // The capsule's end spheres sit at the feet and 2 above, with radius 0.5. Each side line
        // starts 0.5 from the bottom centre and runs parallel to the axis.
        Assert.Equal(2, Gizmos.calls.Count(g => g.kind == "wire sphere" && g.radius == 0.5f && (Same(g.from, bottom) || Same(g.from, top))));
        Assert.Equal(4, Gizmos.calls.Count(g => g.kind == "line" && Mathf.Abs(Vector3.Distance(g.from, bottom) - 0.5f) < 0.001f && Same(g.to - g.from, top - bottom)));
    }

    [Fact]
    public void EventsReachTheirListenersUntilRemovedOrCleared()
    {
        int calls = 0;
        object got = null;
        Action<object> listener = data => { calls++; got = data; };
        EventManager.AddListener("a", listener);
        // The data object reaches the listener as given.
        EventManager.Trigger("a", 5);
        Assert.Equal(1, calls);
        Assert.Equal(5, got);
        EventManager.RemoveListener("a", listener);
        // Trigger without data after removal does not call the listener.
        EventManager.Trigger("a");
        EventManager.AddListener("a", listener);
        EventManager.AddListener("b", listener);
        // Clearing one event name leaves the other name's listeners. Clearing with no name removes
        // them all.
        EventManager.ClearListeners("a");
        EventManager.Trigger("a");
        Assert.Equal(1, calls);
        EventManager.Trigger("b");
        Assert.Equal(2, calls);
        EventManager.ClearListeners();
        EventManager.Trigger("b");
        Assert.Equal(2, calls);
    }

    [Fact]
    public void HelpersSetLayersWaitAndDrawNumbers()
    {
        var root = new GameObject("Root");
        var child = new GameObject("Child");
        child.transform.parent = root.transform;
        child.SetActive(false);
        // The layer reaches the inactive child too.
        Misc.SetLayer(root, 5);
        Assert.Equal(5, root.layer);
        Assert.Equal(5, child.layer);
        Host.Frame();
        IEnumerator wait = Misc.WaitSeconds(0.5f);
        int frames = 0;
        // Drained with no frames in between, half a second is expected to take 30 or 31 steps.
        while (wait.MoveNext())
            frames++;
        Assert.InRange(frames, 30, 31);

        var range = new MinMax { min = 2f, max = 3f };
        Assert.All(Enumerable.Range(0, 50).Select(i => range.Random()), v => Assert.InRange(v, 2f, 3f));
        var cache = new RandomWithCache(4, 3);
        int[] draws = Enumerable.Range(0, 20).Select(i => cache.Random()).ToArray();
        for (int i = 1; i < draws.Length; i++)
            Assert.DoesNotContain(draws[i], draws.Skip(Math.Max(0, i - 3)).Take(i - Math.Max(0, i - 3)));
        var full = new RandomWithCache(3, 3);
        Assert.Equal(3, new[] { full.Random(), full.Random(), full.Random() }.Distinct().Count());
        // Once all three values have been drawn, a fourth draw returns -1.
        Assert.Equal(-1, full.Random());
    }

    [Fact]
    public void WanderersKeepTheirDistanceAndRotatorsTurn()
    {
        var center = new GameObject("Center");
        center.transform.position = new Vector3(1f, 0f, 1f);
        var wander = new GameObject("Wander").AddComponent<CircleZoneWander>();
        // (4, 0, 5) starts 5 from the centre (1, 0, 1), a 3-4-5 triangle, and the wanderer must
        // stay between 3.5 and 5 from it.
        wander.transform.position = new Vector3(4f, 0f, 5f);
        wander.centerPoint = center.transform;
        wander.angle = new MinMax { min = 30f, max = 90f };
        wander.period = 0.25f;
        var rotate = new GameObject("Rotate").AddComponent<SimpleRotate>();
        rotate.rotation = new Vector3(0f, 90f, 0f);
        Host.Wake();
        var onCircle = new System.Collections.Generic.List<Vector3>();
        for (int frame = 0; frame < 60; frame++)
        {
            Host.Frame();
            float distance = Vector3.Distance(wander.transform.position, center.transform.position);
            Assert.InRange(distance, 3.5f, 5.001f);
            if (distance > 4.999f) onCircle.Add(wander.transform.position);
        }
        // At least three distinct points on the outer circle show that it keeps moving along it.
        Assert.True(onCircle.Select(p => p.ToString()).Distinct().Count() >= 3);
        // After 60 frames the rotator stands at 90 degrees about y.
        Assert.InRange(Angle(Quaternion.Euler(0f, 90f, 0f), rotate.transform.localRotation), 0f, 0.1f);
    }

    [Fact]
    public void FacesChangeOnTheirOwnMaterial()
    {
        var go = new GameObject("Face");
        var original = new Material();
        var renderer = go.AddComponent<RepeatRenderer>();
        renderer.materials = new[] { new Material(), original };
        var face = go.AddComponent<CharacterFace>();
        face.renderer = renderer;
        face.materialIndex = 1;
        face.faces = new[] { "normal", "hurt" }.Select(k => new CharacterFace.Face { key = k, texture = new Texture2D { name = k } }).ToArray();
        Host.Wake();
        // ChangeFace puts a new material at index 1, so the original keeps no texture. An unknown
        // key falls back to the first face.
        face.ChangeFace("hurt");
        Assert.NotSame(original, renderer.materials[1]);
        Assert.Same(face.faces[1].texture, renderer.materials[1].GetTexture("_MainTex"));
        Assert.Null(original.GetTexture("_MainTex"));
        face.ChangeFace("unknown");
        Assert.Same(face.faces[0].texture, renderer.materials[1].GetTexture("_MainTex"));
    }

    [Fact]
    public void HitsGlowBrieflyAndModelsLeanToTheCamera()
    {
        QuietGame();
        BossBase boss = GameMain.instance.boss;
        Host.Frame();
        boss.OnHit(new HitEvent());
        Func<float> glow = () => ((Color)Graphics.calls.First(c => c.mesh.name == "Oliva Model").properties["_Emissive"]).r;
        // The emissive glow is 0.2 to 0.3 three frames after the hit and gone by seven.
        Host.Run(3);
        Assert.InRange(glow(), 0.2f, 0.3f);
        Host.Run(4);
        Assert.True(glow() <= 0f);
        Vector3 up = boss.animator.transform.up;
        // The model's up axis leans about 24 degrees from vertical, toward +z.
        Assert.InRange((float)Math.Acos(Vector3.Dot(up, Vector3.up)) / Mathf.Deg2Rad, 23.5f, 24.5f);
        Assert.True(up.z > 0f);
    }

    [Fact]
    public void TheCameraFollowsShakesShiftsAndTweens()
    {
        PlayerCharacter player = QuietGame();
        GameCameraControl control = GameMain.instance.cameraControl;
        Transform camera = control.transform, boss = GameMain.instance.boss.transform;
        player.transform.forward = Vector3.forward;
        control.InstantMove();
        // The camera's rest point is 2 ahead of the player, then 20 back along the view.
        Vector3 rest = player.transform.position + Vector3.forward * 2f - camera.forward * 20f, step = new Vector3(4f, 0f, 0f);
        Near(rest, camera.position);
        player.transform.position += step;
        Host.Frame();
        // Each frame closes 1 - e^(-3/60), about 4.9 percent, of the gap, so the first frame moves
        // the camera about 0.2 of the 4-unit step.
        float follow = 1f - Mathf.Exp(-3f / 60f);
        Near(rest + step * follow, camera.position);
        Host.Run(240);
        Near(rest + step, camera.position);
        control.shake = new Vector3(0f, 2f, 0f);
        Host.Frame();
        // The shake is added in camera space and has died out 240 frames later.
        Near(rest + step + camera.rotation * new Vector3(0f, 2f, 0f), camera.position);
        Host.Run(240);
        Near(rest + step, camera.position);
        Vector3 jump = new Vector3(20f, 0f, 20f);
        // The camera is shifted by the jump while the player is not, so one frame of following
        // takes back the fraction follow, leaving rest + step + jump x (1 - follow).
        EventManager.Trigger("hardcode_teleport", jump);
        Host.Frame();
        Near(rest + step + jump * (1f - follow), camera.position);

        control.TweenToTarget(boss);
        Host.Run(300);
        // 300 frames of tween bring the camera to the boss's rest point.
        Near(boss.position + boss.forward * 2f - camera.forward * 20f, camera.position);
        control.TweenToTargets(new[] { player.transform, boss });
        Vector3 held = camera.position;
        // After TweenToTargets the camera is expected to hold still for 10 frames.
        Host.Run(10);
        Near(held, camera.position);
    }

    [Fact]
    public void ThePlayerHealsUpToHpMaxAndSpendsMpDownToZero()
    {
        PlayerCharacter player = QuietGame();
        player.OnHit(new HitEvent { damage = 2 });
        // 5 - 2 + 1 = 4, and a heal of 10 stops at 5.
        player.Heal(1);
        Assert.Equal(4, player.hp);
        player.Heal(10);
        Assert.Equal(5, player.hp);
        player.ConsumeMP(3f);
        Assert.Equal(7f, player.mp);
        // 10 - 3 = 7, and spending 100 stops at 0.
        player.ConsumeMP(100f);
        Assert.Equal(0f, player.mp);
    }
}
