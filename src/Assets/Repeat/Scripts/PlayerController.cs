/*
 * Reads the keyboard and mouse each frame and drives the target PlayerCharacter. WASD, plus Q and
 * Z, move along the camera's flattened axes. The mouse ray picks an aim point on a horizontal
 * plane at a bullet height, Space holds the float, and the two mouse buttons press and release the
 * weapons. Enabling shows the control UI and aim marker and hides the cursor; disabling zeroes
 * movement, releases jump and both weapons, and restores the cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerController : MonoBehaviour
{
    public PlayerCharacter target;
    public GameObject controlUI;
    public Transform aimMarker;

    private bool lookShootDown;
    private bool lookShootDownLast;

    private void OnEnable()
    {
        controlUI.SetActive(true);
        aimMarker.gameObject.SetActive(true);
        Cursor.visible = false;
    }

    private void OnDisable()
    {
        if (!Application.isPlaying)
            return;
        if (controlUI)
            controlUI.SetActive(false);
        this.target.Move(0f, 0f);
        this.target.Jump(false);
        this.target.Weapon1(false);
        this.target.Weapon2(false);
        if (aimMarker)
            aimMarker.gameObject.SetActive(false);
        Cursor.visible = true;
    }

    private void UpdateKeyboard()
    {
        Vector3 front = Camera.main.transform.forward;
        Vector3 right = Camera.main.transform.right;
        front.y = 0f;
        right.y = 0f;
        front.Normalize();
        right.Normalize();
        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.Q))
            move.x--;
        if (Input.GetKey(KeyCode.D))
            move.x++;
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.Z))
            move.z++;
        if (Input.GetKey(KeyCode.S))
            move.z--;
        // Maps key axes onto the camera-relative ground axes, so W alone gives the flattened
        // camera forward; a diagonal's length of 1.41 is normalized by Move.
        move = front * move.z + right * move.x;

        this.target.Move(move.x, move.z);


        Vector3 targetPosition = target.transform.position;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The aim plane follows the player: above 1.5 it uses the high bullet height, otherwise
        // the low one.
        float p = (target.transform.position.y > 1.5f ? BulletSystem.BulletHighY : BulletSystem.BulletLowY);
        // Intersects the mouse ray with the plane y = p by scaling the direction until the height
        // drops from origin.y to p.
        Vector3 point = ray.origin - ray.direction / ray.direction.y * (ray.origin.y - p);

        aimMarker.transform.position = point;
        // The marker spins 360 degrees per second.
        aimMarker.transform.localEulerAngles = new Vector3(0f, 360f * Time.time, 0f);
        this.target.Look(point.x - targetPosition.x, point.z - targetPosition.z);
    }

    private void Update()
    {
        if (this.target == null)
            return;
        UpdateKeyboard();

        this.target.Jump(Input.GetKey(KeyCode.Space));

        // Weapon1 presses on a mouse press or a rising edge of lookShootDown, and releases on a
        // mouse release or a falling edge.
        if (Input.GetMouseButtonDown(0) || (lookShootDown && !lookShootDownLast))
            this.target.Weapon1(true);
        else if (Input.GetMouseButtonUp(0) || (!lookShootDown && lookShootDownLast))
            this.target.Weapon1(false);
        // Stored for edge detection on the next frame.
        lookShootDownLast = lookShootDown;

        if (Input.GetMouseButtonDown(1))
            this.target.Weapon2(true);
        else if (Input.GetMouseButtonUp(1))
            this.target.Weapon2(false);
    }
}
