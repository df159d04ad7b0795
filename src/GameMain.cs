/*
 * Moves the boss to its next phase once its hp is spent and the current phase is enabled, and
 * defeats it after the last phase. That defeat or a player_die event ends the game once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// The fight's flow: the boss's phases in turn, then the end of the game.
public class GameMain : MonoBehaviour {
  public static GameMain instance;
  public PlayerCharacter player;
  public GameCameraControl cameraControl;
  public BossBase boss;
  public string nextScene;
  bool ended;

  void Awake() {
    instance = this;
  }

  void OnEnable() {
    EventManager.AddListener("player_die", OnEnd);
  }

  void OnDisable() {
    EventManager.RemoveListener("player_die", OnEnd);
  }

  void Start() {
    boss.GoPhase(0);
  }

  void Update() {
    if (boss.isDefeated || boss.hp > 0 || !boss.phases[boss.phase].enabled) {
      return;
    }
    if (boss.phase + 1 < boss.phases.Length) {
      boss.GoPhase(boss.phase + 1);
    } else {
      boss.Defeat();
      OnEnd(boss);
    }
  }

  void OnEnd(object data) {
    // ended keeps a second cause from triggering end_game or loading the scene again.
    if (ended) {
      return;
    }
    ended = true;
    EventManager.Trigger("end_game", data);
    SceneManager.LoadScene(nextScene);
  }
}
