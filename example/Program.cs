// The start: plays Cover -> Game -> Credit -> Cover -> quit with the keyboard and mouse, at 60 frames a second.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Walk keys in square order. PlayGame holds walks[frame / 60 % 4], so each key lasts 60
    /// frames: frame 250 gives 4 % 4 = 0, which is W.
    /// </summary>
    static readonly KeyCode[] walks = { KeyCode.W, KeyCode.D, KeyCode.S, KeyCode.A };

    public static int Main(string[] args)
    {
        // The first argument caps the run in frames, 60 * 60 * 5 = 18000 by default, which is five
        // minutes at 60 frames a second. The second argument seeds Random.
        int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 60 * 60 * 5;
        Random.InitState(args.Length > 1 ? int.Parse(args[1]) : 1);
        Host.sceneBuilder = Scenes.Build;
        foreach (string e in new[] { "hardcode_teleport", "player_hp", "player_die", "end_game" })
        {
            string name = e;
            EventManager.AddListener(name, data => Debug.Log(name + " " + (data is PlayerCharacter p ? "hp " + p.hp : data)));
        }
        // LoadScene only queues the scene; the first Host.Frame builds Cover at its end.
        SceneManager.LoadScene("Cover");
        Host.Frame();
        bool coverSeen = false;
        string scene = null;
        int sceneFrame = 0;
        while (Application.quitCount == 0 && Host.frameCount < frameLimit)
        {
            if (scene != Scenes.current)
            {
                // This is set on leaving Credit, so the second Cover is answered with Escape
                // instead of Return.
                coverSeen |= scene == "Credit";
                scene = Scenes.current;
                sceneFrame = 0;
            }
            sceneFrame++;
            // Releasing every key first makes each press last one frame, so GetKeyDown sees it
            // once.
            foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.Escape, KeyCode.Space }.Concat(walks)) Input.SetKey(key, false);
            if (scene == "Cover") Input.SetKey(coverSeen ? KeyCode.Escape : KeyCode.Return, sceneFrame == 90);
            else if (scene == "Credit") Input.SetKey(KeyCode.Return, sceneFrame == 180);
            else if (scene == "Game") PlayGame(sceneFrame);
            Host.Frame();
        }
        Debug.Log("quit after " + Host.frameCount + " frames");
        // The exit code is 0 only when Application.Quit was called before the frame limit.
        return Application.quitCount > 0 ? 0 : 1;
    }

    // Walks across the real field's edge first, then circles, floats now and then, aims at the boss's nearest copy and fires.
    static void PlayGame(int frame)
    {
        PlayerCharacter player = GameMain.instance.player;
        BossBase boss = GameMain.instance.boss;
        if (player == null || boss == null) return;
        if (frame < 180)
        {
            Input.SetKey(KeyCode.W, true);
            Input.SetKey(KeyCode.D, true);
        }
        else Input.SetKey(walks[frame / 60 % 4], frame % 600 < 300);
        // Space is held for frames 401 to 479 of each 480, which is 79 frames.
        Input.SetKey(KeyCode.Space, frame % 480 > 400);
        // Of the boss position's 3 by 3 period copies, this picks the one nearest the player.
        Vector3 aim = RepeatMath.GetPositionAlternatives(boss.transform.position)
            .OrderBy(p => Vector3.Distance(p, player.transform.position)).First();
        aim.y = player.transform.position.y > 1.5f ? BulletSystem.BulletHighY : BulletSystem.BulletLowY;
        Input.mousePosition = Camera.main.WorldToScreenPoint(aim);
        Input.SetMouseButton(0, frame > 60);
        if (frame % 60 == 0)
            Debug.Log($"t {Time.time:F1} player {player.transform.position} hp {player.hp} mp {player.mp:F1} | boss phase {boss.phase} hp {boss.hp}"
                + $" | bullets {Object.FindObjectsOfType<ScheduledBullet>().Length} | drawn {Graphics.calls.Count}");
    }
}
