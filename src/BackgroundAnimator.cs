/*
 * Scrolls two background pieces left in an endless loop. Each frame both pieces move by the same
 * amount. When the current left piece's end marker passes the left screen edge, that piece is
 * moved to the other piece's connector and becomes the right one. canMove and speed are the
 * requested settings. The private copies _canMove and _speed are what Update uses, so
 * ChangeValueGradually can ramp the speed between them.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class BackgroundAnimator : MonoBehaviour
{
    /// <summary>
    /// Requested state that the private copies pick up in Initialize, Reset and
    /// ChangeValueGradually. Changing it alone does not start or stop motion.
    /// </summary>
    public bool canMove = false;
    /// <summary>
    /// While true, panSpeed replaces the current speed, including any value in the middle of a
    /// ramp.
    /// </summary>
    public bool isPanning = false;
    [SerializeField] float speed = 500.0f;
    [SerializeField] float panSpeed = 800.0f;
    [SerializeField] Transform bg01;
    [SerializeField] Transform connectorBg01;
    [SerializeField] Transform endPointBg01;
    [SerializeField] Transform bg02;
    [SerializeField] Transform connectorBg02;
    [SerializeField] Transform endPointBg02;

    [Header("Runtime Assignment")]
    [SerializeField] float worldPoint_left;
    [SerializeField] float endPoint_left;
    [SerializeField] Vector3 screenPoint_left = new Vector3(0, 0, 0);
    /// <summary>
    /// currentLeftBg, endAt and connectTo always change together: the left piece, its own end
    /// marker, and the connector on the other piece where it will be moved.
    /// </summary>
    Transform currentLeftBg;
    Transform endAt;
        Transform connectTo;
    Vector3 moveVector = new Vector3(-1, 0, 0);
    Vector3 initialPos_Bg01, initialPos_Bg02;
    bool _canMove;
    float _speed;
    Coroutine coroutine_ChangeValueGradually;

    Camera MyCamera { get { return GameSupportManagers.instance.mainCamera; } }

#region Unity Methods
    void Awake()
    {
        Initialize();
    }
    void Start()
    {
        Reset();
    }
    void Update()
    {
        if (_canMove)
        {
            // Both pieces move the same distance, so the join between them stays in place.
            bg01.Translate(moveVector * ((isPanning) ? panSpeed : _speed) * Time.deltaTime);
            bg02.Translate(moveVector * ((isPanning) ? panSpeed : _speed) * Time.deltaTime);
            // The left edge of the screen, converted to world space each frame, so camera movement
            // is taken into account.
            worldPoint_left = MyCamera.ScreenToWorldPoint(screenPoint_left).x;
            // endAt's local position is converted through the left piece's transform, which treats
            // the marker as positioned relative to that piece.
            endPoint_left = currentLeftBg.TransformPoint(endAt.localPosition).x;

            if (endPoint_left < worldPoint_left)
            {
                // Only x changes, so the piece keeps its height and depth.
                currentLeftBg.position = new Vector3(connectTo.position.x, currentLeftBg.position.y, currentLeftBg.position.z);
                ToggleCurrentLeftBG();
            }
        }
    }
#endregion Unity Methods

#region Custom Methods
    public void Initialize()
    {
        initialPos_Bg01 = bg01.transform.localPosition;
        initialPos_Bg02 = bg02.transform.localPosition;
        // The stored start positions have z set to 0, so Reset always puts both pieces on the z =
        // 0 plane.
        initialPos_Bg01.z = 0;
        initialPos_Bg02.z = 0;

        _canMove = canMove;
        _speed = speed;
    }
    void ToggleCurrentLeftBG()
    {
        if (currentLeftBg == bg01)
        {
            currentLeftBg = bg02;
            endAt = endPointBg02;
                connectTo = connectorBg01;
        }
        else
        {
            currentLeftBg = bg01;
            endAt = endPointBg01;
                connectTo = connectorBg02;
        }
    }
    public void ChangeValueGradually()
    {
        if (coroutine_ChangeValueGradually != null)
        {
            StopCoroutine(coroutine_ChangeValueGradually);
        }
        // Restarting the coroutine stops an older ramp from continuing to write _speed at the same
        // time.
        coroutine_ChangeValueGradually = StartCoroutine(ChangeValueGradually_Async());
    }
    /// <summary>
    /// Ramps over about one second toward whatever canMove currently requests. If motion is wanted,
    /// speed rises from 0 to speed. If a stop is wanted, motion continues while speed falls from
    /// speed to 0, and only afterwards is _canMove turned off.
    /// </summary>
    IEnumerator ChangeValueGradually_Async()
    {
        _canMove = canMove;
        _speed = speed;

        float _fromSpeed       = 0;
        float _toSpeed         = _speed;
        float _seconds         = 1.0f;
        if (_canMove == false)
        {
            _canMove           = true;
            _fromSpeed         = _speed;
            _toSpeed           = 0;
            _seconds           = 1.0f;
        }
        float _t               = 0;
        do
        {
            // _t grows by the fraction of a second each frame, so at 60 fps the ramp takes about
            // 60 frames. Lerp clamps _t, so the last pass lands exactly on _toSpeed.
            _t                 += Time.deltaTime / _seconds;
            _speed             = Mathf.Lerp(_fromSpeed, _toSpeed, _t);
            
            yield return new WaitForEndOfFrame();
        } while (_t <= 1.0f);

        // These final values are re-read, so a change made to canMove or speed during the ramp
        // takes effect here.
        _canMove               = canMove;
        _speed                 = speed;
    }
    /// <summary>
    /// Initialize must run first, because this restores the positions it captured. Awake comes
    /// before Start, which keeps that order.
    /// </summary>
    public void Reset()
    {
        bg01.transform.localPosition = initialPos_Bg01;
        bg02.transform.localPosition = initialPos_Bg02;
        currentLeftBg = bg01;
        endAt = endPointBg01;
            connectTo = connectorBg02;

        _canMove = canMove;
        _speed = speed;
    }
#endregion Custom Methods
}
