using System;
using UnityEngine;

/// <summary>
/// One step of a ScheduledBullet: its actions, each with its value, for frame fixed frames.
/// </summary>
[Serializable]
public class Step
{
    public int frame;
    public StepAction[] actions;
    public Vector3[] values;
}

public enum StepAction
{
    LocalMove,
    WorldMove,
    Rotate,
    LocalSineMove,
    WorldSineMove
}
