public interface IHittable {
  /// <summary>
  /// Returns a HitResult code.
  /// </summary>
  int OnHit(HitEvent hitEvent);
}

public static class HitResult {
  // What OnHit returns for a hit that did damage.
  public const int DMG_SUCCESS = 1;
}
