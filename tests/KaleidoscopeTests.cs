/*
 * Checks the repeating field in the Game scene, whose Degree90 periods at radius 10 are (20, 0,
 * 20) and (20, 0, -20). It covers teleporting across an edge, how RepeatMath wraps points and
 * lists copies, the walls of each base triangle, the boss's aim at the nearest copy, and how many
 * copies are drawn and masked.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Pattern = KaleidoscopeRender.PatternType;

public class KaleidoscopeTests : GameTest
{
    [Fact]
    public void WalkingAcrossTheEdgeTeleportsAndTheViewFollows()
    {
        Play("Game");
        PlayerCharacter player = GameMain.instance.player;
        Find<PlayerController>().enabled = false;
        // At z -18.95 the player is still nearer the origin than the period point (20, 0, -20).
        // The move toward -z puts it nearer that point, so the wrap subtracts it.
        player.transform.position = new Vector3(1f, 0f, -18.95f);
        GameMain.instance.cameraControl.InstantMove();
        Host.Frame();
        Transform camera = Camera.main.transform, ash = Find<AshParticle>().particleSystem.transform;
        Vector3 cameraBefore = camera.position, ashBefore = ash.position, jump = Vector3.zero;
        EventManager.AddListener("hardcode_teleport", data => jump = (Vector3)data);
        player.Move(0f, -1f);
        Host.Frame();
        // The teleport event carries the shift applied, (-20, 0, 20), and the camera and ash move
        // by the same amount.
        Near(new Vector3(-20f, 0f, 20f), jump);
        Near(new Vector3(-19f, 0f, 0.917f), player.transform.position);
        Near(cameraBefore + jump, camera.position, 0.2f);
        Near(ashBefore + jump, ash.position, 0.2f);
        // The ash stands where the camera's view meets the floor.
        Vector3 toAsh = ash.position - camera.position;
        Assert.Equal(0f, ash.position.y, 3);
        Assert.True(Vector3.Cross(toAsh.normalized, camera.forward).magnitude < 0.001f);
    }

    [Fact]
    public void TheRealFieldIsTheCellNearestTheCentre()
    {
        Vector3 far = new Vector3(21f, 3f, 1f);
        // With no KaleidoscopeRender in the scene, both calls hand p back unchanged.
        Assert.Equal(far, RepeatMath.GetPositionInReal(far));
        Assert.Equal(new[] { far }, RepeatMath.GetPositionAlternatives(far));
        Play("Game");
        // Local (21, 1) gives a = b = 0. Of the four candidates, (1, -19) and (-19, 1) tie at 362,
        // and the strict < keeps (1, -19) because it is found first. y is untouched because the
        // periods have none.
        Near(new Vector3(1f, 3f, -19f), RepeatMath.GetPositionInReal(far));
        // copies 1 gives 3 x 3 offsets, all distinct.
        Assert.Equal(9, RepeatMath.GetPositionAlternatives(far).Distinct().Count());
        KaleidoscopeRender.instance.patternType = Pattern.Degree60;
        // The Degree60 periods are (0, 0, 20) and (17.3205, 0, 10). The first point loses t1, the
        // second loses t2, and (9, 0, 0) already lies in the real field.
        Near(new Vector3(0f, 0f, -9f), RepeatMath.GetPositionInReal(new Vector3(0f, 0f, 11f)));
        Near(new Vector3(12f - 17.3205f, 0f, -9f), RepeatMath.GetPositionInReal(new Vector3(12f, 0f, 1f)));
        Near(new Vector3(9f, 0f, 0f), RepeatMath.GetPositionInReal(new Vector3(9f, 0f, 0f)));
    }

    [Fact]
    public void WallsPushAndHitFromEveryTriangleOfTheRealField()
    {
        Play("Game");
        KaleidoscopeCapsuleCollider capsule = GameMain.instance.player.collider;
        foreach (Pattern pattern in new[] { Pattern.Degree90, Pattern.Degree60 })
        {
            KaleidoscopeRender.instance.patternType = pattern;
            // GetBaseMatrices builds 8 triangles for Degree90 and 6 for Degree60.
            Matrix4x4[] matrices = KaleidoscopeRender.instance.GetBaseMatrices();
            Assert.Equal(pattern == Pattern.Degree90 ? 8 : 6, matrices.Length);
            foreach (Matrix4x4 m in matrices)
            {
                // In each triangle's own frame, a capsule moved to z 5.2 is pushed back to 5 and
                // one at z 3 stays put. A hit test at z 6 finds the wall while one at z 3 does
                // not.
                capsule.MoveTo(m.MultiplyPoint(new Vector3(0f, 0f, 5.2f)));
                Near(m.MultiplyPoint(new Vector3(0f, 0f, 5f)), capsule.transform.position, 0.02f);
                capsule.MoveTo(m.MultiplyPoint(new Vector3(0f, 0f, 3f)));
                Near(m.MultiplyPoint(new Vector3(0f, 0f, 3f)), capsule.transform.position);
                Assert.True(KaleidoscopePhysics.HitTest(m.MultiplyPoint(new Vector3(0.5f, 0.5f, 6f)), 1 << Scenes.WallLayer));
                Assert.False(KaleidoscopePhysics.HitTest(m.MultiplyPoint(new Vector3(0f, 0.5f, 3f)), 1 << Scenes.WallLayer));
            }
        }
    }

    [Fact]
    public void TheBossAimsAtThePlayersNearestCopy()
    {
        Play("Game");
        var boss = (BossOliva)GameMain.instance.boss;
        GameMain.instance.player.transform.position = new Vector3(12f, 0f, -6f);
        // The boss picks the player's copy at (12, 0, -6) + (-20, 0, 20).
        Near(new Vector3(-8f, 0f, 14f), boss.GetClosestPosition());
    }

    static DrawCall[] Drawn(string mesh) => Graphics.calls.Where(c => c.mesh != null && c.mesh.name == mesh).ToArray();

    // The floor's shader shows a copy where its mask puts the point in the base triangle.
    static bool Masks(DrawCall c, Vector3 p)
    {
        Vector3 q = ((Matrix4x4)c.properties["_MaskMatrix"]).MultiplyPoint(p);
        return q.z <= 1f && Mathf.Abs(q.x) <= q.z;
    }

    [Fact]
    public void EveryCopyIsDrawnWithItsHitColourAndFace()
    {
        Play("Game");
        PlayerCharacter player = GameMain.instance.player;
        Host.Frame();
        player.OnHit(new HitEvent());
        Host.Frame();
        // With the player just hit and copyNumber at 2, the Degree90 counts are fixed. The 50 body
        // draws are two for each of 25 positions, all glowing, and those on submesh 1 wear the
        // hurt face.
        Assert.Equal(100, Drawn("Wall").Length);
        Assert.Equal(100, Drawn("Floor").Length);
        Assert.Equal(25, Drawn("Player Shadow").Length);
        Assert.Equal(2, Drawn("Circle").Length);
        DrawCall[] body = Drawn("Player Model");
        Assert.Equal(50, body.Length);
        Assert.Equal(25, body.Select(c => (Mathf.RoundToInt(c.matrix.m03), Mathf.RoundToInt(c.matrix.m23))).Distinct().Count());
        Assert.All(body, c => Assert.True(((Color)c.properties["_Emissive"]).r > 0.3f));
        Assert.All(body.Where(c => c.submesh == 1), c => Assert.Equal("hurt", c.material.GetTexture("_MainTex").name));

        KaleidoscopeRender.instance.patternType = Pattern.Degree60;
        Host.Frame();
        Assert.Equal(114, Drawn("Wall").Length);
        DrawCall[] floor = Drawn("Floor");
        Assert.Equal(114, floor.Length);
        // Each floor copy is one of the real field's 6 triangles moved by a period, and the masks cover each floor point once.
        Matrix4x4[] triangles = KaleidoscopeRender.instance.GetBaseMatrices();
        Vector3 a = new Vector3(1f, 0f, 8f), b = new Vector3(-2f, 0f, 6f);
        // Two sample points on each floor copy, wrapped back into the real field, must land on one
        // base triangle's images of them, which ties that copy to that triangle.
        Assert.All(floor, c => Assert.Contains(triangles, t =>
            Vector3.Distance(RepeatMath.GetPositionInReal(c.matrix.MultiplyPoint(a)), t.MultiplyPoint(a)) < 0.01f
            && Vector3.Distance(RepeatMath.GetPositionInReal(c.matrix.MultiplyPoint(b)), t.MultiplyPoint(b)) < 0.01f));
        // Each point of a 24 x 24 grid must be covered by exactly one floor copy's mask.
        for (float x = -23.5f; x < 24f; x += 2f)
            for (float z = -23.7f; z < 24f; z += 2f)
                Assert.Equal(1, floor.Count(c => Masks(c, new Vector3(x, 0f, z))));
        // Some base matrices mirror x, and after the frame culling is left uninverted.
        Assert.False(GL.invertCulling);

        // A viewer that sees farther gets every copy in both patterns.
        KaleidoscopeViewer.instance.copyNumber = 4;
        Host.Frame();
        // copyNumber 4 raises the wall draws to 366 in Degree60 and 324 in Degree90.
        Assert.Equal(366, Drawn("Wall").Length);
        KaleidoscopeRender.instance.patternType = Pattern.Degree90;
        Host.Frame();
        Assert.Equal(324, Drawn("Wall").Length);

        KaleidoscopeRender.instance.showOriginal = true;
        Host.Frame();
        // showOriginal draws a single wall and just the player's two body draws.
        Assert.Single(Drawn("Wall"));
        Assert.Equal(2, Drawn("Player Model").Length);
    }
}
