/*
 * Drives the Game, Cover and Credit scenes frame by frame through the host and checks the fight
 * from outside, by sounds played, hp and mp, positions, active flags and the current scene. Frame
 * counts below reckon 0.02 s fixed steps and 60 frames a second, as the bullet test's own comment
 * does.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests : GameTest
{
    [Fact]
    public void HoldingTheButtonFiresEveryPeriodWhileMpLasts()
    {
        Play("Game");
        PlayerCharacter player = GameMain.instance.player;
        // The mp values asserted below move only by shots, 0.2 each, from a start of 10.
        player.mpRecoverTime = float.MaxValue;
        AudioSource shot = Find<PlayerScheduledShooter>().shootSounds[0];
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        // One frame of press fires a single shot: 10 - 0.2 = 9.8.
        Host.Run(30);
        Assert.Equal(1, shot.playCount);
        Assert.Equal(9.8f, player.mp, 3);
        Input.SetMouseButton(0, true);
        // Holding for a second adds four shots: 9.8 - 4 x 0.2 = 9.
        Host.Run(60);
        Assert.Equal(5, shot.playCount);
        Assert.Equal(9f, player.mp, 3);
        // With 0.5 mp left only two more shots fit, 0.5 - 2 x 0.2 = 0.1, and that remainder is
        // below a shot's cost.
        player.ConsumeMP(player.mp - 0.5f);
        Host.Run(60);
        Assert.Equal(0.1f, player.mp, 3);
    }

    [Fact]
    public void ABulletFollowsItsStepsWrapsAndFliesAgainFromThePool()
    {
        QuietGame();
        ScheduledBullet source = Find<PlayerScheduledShooter>().bullet;
        // Ten fixed frames of world move at -50 z a second, then five of yaw at 900 degrees a
        // second.
        source.steps = new[]
        {
            new Step { frame = 9, actions = new[] { StepAction.WorldMove }, values = new[] { new Vector3(0f, 0f, -50f) } },
            new Step { frame = 4, actions = new[] { StepAction.Rotate }, values = new[] { new Vector3(0f, 900f, 0f) } }
        };
        ScheduledBullet bullet = BulletSystem.Shoot(source, new Vector3(5f, 0.5f, -12f));
        // Forward is set after Shoot so the yaw step starts from +z.
        bullet.transform.forward = Vector3.forward;
        // With time stopped, 30 frames leave the bullet where it was shot.
        Time.timeScale = 0f;
        Host.Run(30);
        Near(new Vector3(5f, 0.5f, -12f), bullet.transform.position);
        Time.timeScale = 1f;
        // Ten fixed frames at -50 a second take z from -12 to -22, past the field's edge, so the
        // bullet is wrapped by the period (-20, 0, 20) to (-15, 0.5, -2).
        Host.Run(13);
        Near(new Vector3(-15f, 0.5f, -2f), bullet.transform.position);
        Assert.Equal(1, bullet.stepIndex);
        // Steps of 10 and 5 fixed frames: 15 x 0.02 s, 18 frames at 60 a second.
        Host.Run(4);
        // Frame 17 is still inside the schedule, and frame 18 ends it and returns the bullet to
        // the pool inactive.
        Assert.True(bullet.gameObject.activeSelf);
        Host.Frame();
        Assert.False(bullet.gameObject.activeSelf);
        // Five fixed frames at 900 degrees a second turn +z by 90 degrees about y, to +x.
        Near(Vector3.right, bullet.transform.forward);
        // Shoot takes the last pooled entry, so the one disposed bullet is handed out again with
        // its step counters reset.
        Assert.Same(bullet, BulletSystem.Shoot(source, Vector3.zero));
        Assert.True(bullet.gameObject.activeSelf);
        Assert.Equal(0, bullet.stepIndex);
        Assert.Equal(0, bullet.stepFrame);
    }

    [Fact]
    public void BulletsHitCapsulesOfTheirLayerAndLevelAndDieOnWalls()
    {
        PlayerCharacter player = QuietGame();
        BossBase boss = GameMain.instance.boss;
        // With hp 3, each player bullet hit shows as a drop of one.
        boss.hp = 3;
        ScheduledBullet playerBullet = Find<PlayerScheduledShooter>().bullet;
        ScheduledBullet bossBullet = Find<SimpleShootPhase>().bulletSource;
        playerBullet.killEffect = Host.MakeAsset(new GameObject("Spark"));
        BulletSystem.Shoot(playerBullet, new Vector3(-4f, 0.5f, 1f));
        Host.Run(10);
        Assert.Equal(2f, boss.hp);
        // At y 2 the boss stands on the upper level, so the shot on the 0.5 plane passes it and hp
        // stays 2.
        boss.transform.position = new Vector3(-4f, 2f, 4f);
        BulletSystem.Shoot(playerBullet, new Vector3(-4f, 0.5f, 1f));
        Host.Run(10);
        Assert.Equal(2f, boss.hp);

        ScheduledBullet hurt = BulletSystem.Shoot(bossBullet, new Vector3(-3f, 0.5f, -5f));
        hurt.transform.forward = Vector3.right;
        // Stops as soon as the hit lands, giving the bullet at most 20 frames to reach the player.
        for (int frame = 0; frame < 20 && player.hp == 5; frame++)
            Host.Frame();
        Assert.False(hurt.gameObject.activeSelf);
        Assert.Equal(4, player.hp);
        // The hit also shakes the camera by a magnitude between 1.5 and 2.
        Assert.InRange(GameMain.instance.cameraControl.shake.magnitude, 1.5f, 2f);
        // The same shot right after does no damage while the player is invincible, and the model
        // blinks by turning its renderer off.
        BulletSystem.Shoot(bossBullet, new Vector3(-3f, 0.5f, -5f)).transform.forward = Vector3.right;
        Host.Run(20);
        Assert.Equal(4, player.hp);
        RepeatRendererBase model = player.animator.GetComponent<RepeatRendererBase>();
        bool blinked = false;
        for (int frame = 0; frame < 30; frame++, Host.Frame())
            blinked |= !model.enabled;
        Assert.True(blinked);
        // 150 frames later the blinking has stopped and invincibility has run out.
        Host.Run(150);
        Assert.True(model.enabled);
        Assert.True(player.invincible <= 0f);

        // Shot from (0, 0.5, 3), the bullet meets a wall within 15 frames. The Spark clone near z
        // 5 shows that Dispose ran with dropItem and placed the kill effect where the bullet died.
        ScheduledBullet walled = BulletSystem.Shoot(playerBullet, new Vector3(0f, 0.5f, 3f));
        Host.Run(15);
        Assert.False(walled.gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Spark(Clone)" && t.position.z > 4.5f && t.position.z < 5.5f);
    }

    [Fact]
    public void TriggersDisposeOfBulletsAsTheySay()
    {
        PlayerCharacter player = QuietGame();
        ScheduledBullet source = Find<PlayerScheduledShooter>().bullet;
        // A single 1000-frame step with no actions keeps each bullet still, so only a trigger can
        // dispose of it.
        source.steps = new[] { new Step { frame = 1000, actions = new StepAction[0], values = new Vector3[0] } };
        source.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        source.killEffect = Host.MakeAsset(new GameObject("Spark"));
        // A unit box centred 1 above the feet spans y 0.5 to 1.5, which takes in the bullet's
        // plane.
        player.animator.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
        var plain = new GameObject("Crate") { layer = 11 };
        plain.AddComponent<BoxCollider>();
        plain.transform.position = new Vector3(8f, 0.5f, 0f);
        var same = new GameObject("Same Layer");
        same.AddComponent<BoxCollider>();
        same.transform.position = new Vector3(-8f, 0.5f, 0f);
        Host.Wake();

        ScheduledBullet onPlayer = BulletSystem.Shoot(source, new Vector3(0f, 0.5f, -5f));
        ScheduledBullet onCrate = BulletSystem.Shoot(source, new Vector3(8f, 0.5f, 0f));
        // Bullets start inside the player, the layer-11 crate and an object left on the default
        // layer.
        ScheduledBullet onSame = BulletSystem.Shoot(source, new Vector3(-8f, 0.5f, 0f));
        Host.Run(3);
        // After 3 frames the player has lost one hp and the player and crate bullets are gone, but
        // the bullet on the default-layer object still flies.
        Assert.Equal(4, player.hp);
        Assert.False(onPlayer.gameObject.activeSelf);
        Assert.False(onCrate.gameObject.activeSelf);
        Assert.True(onSame.gameObject.activeSelf);
        // No Spark clone appears: trigger disposals skip the kill effect, which Dispose makes only
        // when dropItem is true.
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Spark(Clone)");
    }

    [Fact]
    public void TheBossRunsItsPhasesThrowsAGrenadeAndIsDefeated()
    {
        Play("Game");
        var boss = (BossOliva)GameMain.instance.boss;
        PlayerCharacter player = GameMain.instance.player;
        Find<PlayerController>().enabled = false;
        string ended = null;
        // The listener reads Scenes.current when end_game fires, so "Game" shows that OnEnd raises
        // the event before it loads the next scene.
        EventManager.AddListener("end_game", data => ended = Scenes.current);
        Host.Frame();
        Assert.True(boss.phases[0].enabled);
        for (int phase = 1; phase < 4; phase++)
        {
            // An empty hp with the phase enabled moves the boss on at the next frame.
            boss.hp = 0;
            Host.Frame();
            Assert.Equal(phase, boss.phase);
            // The new phase starts disabled while the boss shows its panic face.
            Assert.False(boss.phases[phase].enabled);
            Assert.Equal("panic", boss.face.renderer.materials[1].GetTexture("_MainTex").name);
            // Hits that land during the panic do not move the boss on.
            boss.hp = 0;
            Host.Frame();
            Assert.Equal(phase, boss.phase);
            Assert.False(boss.isDefeated);
            boss.hp = 1;
            // After 61 frames the panic is over and the phase is enabled.
            Host.Run(61);
            Assert.True(boss.phases[phase].enabled);
        }
        var grenade = (GrenadePhase)boss.phases[3];
        float flash = 0f;
        // Runs the grenade phase for up to 400 frames until an explosion exists, keeping the
        // highest alpha the screen cover reached.
        for (int frame = 0; frame < 400 && Object.FindObjectsOfType<HolyHandGrenadeExplosion>().Length == 0; frame++)
        {
            Host.Frame();
            flash = Mathf.Max(flash, ScreenColorCover.instance.image.color.a);
        }
        HolyHandGrenadeExplosion explosion = Find<HolyHandGrenadeExplosion>();
        Assert.Equal(1, grenade.biteSFX.playCount);
        Assert.Equal(1, grenade.throwSFX.playCount);
        Assert.Equal(1f, flash);
        // A copy of the player one period away is within reach.
        player.transform.position = explosion.transform.position + new Vector3(22f, 0f, 20f);
        // 30 frames later the hit has cost one hp and the flash has faded away.
        Host.Run(30);
        Assert.Equal(4, player.hp);
        Assert.True(ScreenColorCover.instance.image.color.a < 0.01f);

        // Emptying the last phase defeats the boss and runs OnEnd.
        boss.hp = 0;
        Host.Frame();
        Assert.True(boss.isDefeated);
        Assert.Equal("Game", ended);
        Assert.Equal("Credit", Scenes.current);
        // A destroyed Unity object compares false, so the scene load has removed the explosion.
        Assert.False(explosion);
    }

    [Fact]
    public void ThePlayersDeathEndsTheGame()
    {
        Play("Game");
        PlayerCharacter player = GameMain.instance.player;
        bool ended = false;
        EventManager.AddListener("end_game", data => ended = true);
        // Five damage empties the player's 5 hp. The death sound plays once, but end_game is
        // expected only between frames 100 and 140.
        player.OnHit(new HitEvent { damage = 5 });
        Assert.Equal(1, player.dieSFX.playCount);
        Host.Run(100);
        Assert.False(ended);
        Host.Run(40);
        Assert.True(ended);
        Assert.Equal("Credit", Scenes.current);
    }

    [Fact]
    public void CoverAndCreditWaitForAKey()
    {
        Play("Cover");
        CoverMain cover = Find<CoverMain>();
        // The click message is hidden at frame 30 and shown by frame 63.
        Host.Run(30);
        Assert.False(cover.clickMessage.activeSelf);
        Host.Run(33);
        Assert.True(cover.clickMessage.activeSelf);
        Assert.Equal(1, cover.music1.playCount);
        Input.SetKey(KeyCode.Return, true);
        Host.Frame();
        Input.SetKey(KeyCode.Return, false);
        // Return plays the click sound and starts a fade to full cover, and the Game scene is
        // loaded two frames after these 59.
        Host.Run(59);
        Assert.Equal(1, cover.clickSFX.playCount);
        Assert.InRange(ScreenColorCover.instance.image.color.a, 0.95f, 1f);
        Host.Run(2);
        Assert.Equal("Game", Scenes.current);

        // Reset clears the host so that the Credit scene is built on its own.
        Host.Reset();
        Play("Credit");
        CreditMain credit = Find<CreditMain>();
        Host.Run(30);
        // The credits fade in: near half alpha at frame 30 and full by frame 140, with the press
        // message shown.
        Assert.InRange(credit.canvasGroup.alpha, 0.4f, 0.6f);
        Host.Run(110);
        Assert.Equal(1f, credit.canvasGroup.alpha);
        Assert.True(credit.pressMessage.activeSelf);
        Input.SetKey(KeyCode.Return, true);
        Host.Frame();
        Assert.Equal("Cover", Scenes.current);
        Host.Frame();
        // Escape on the Cover scene quits once.
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Assert.Equal(1, Application.quitCount);
    }
}
