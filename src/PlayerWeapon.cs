/*
 * Base weapon that tracks whether its key is held; overrides call base KeyDown and KeyUp to keep
 * keyDown current.
 */
using UnityEngine;

public class PlayerWeapon : MonoBehaviour
{
    public PlayerCharacter main;
    protected bool keyDown;

    public virtual void Init()
    {
    }

    public virtual void KeyDown()
    {
        keyDown = true;
    }

    public virtual void KeyUp()
    {
        keyDown = false;
    }
}
