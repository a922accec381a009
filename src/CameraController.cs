/*
 * Moves and zooms the scene camera. It pans between fixed menu anchors found by name at Start, and
 * in play it follows a player object clamped to the level bounds. StartPan picks a PanTarget and
 * either snaps to it or sets IsMoving so that Update eases toward it. While the target is Player,
 * Update ramps _zoomLevel between 0 and 1 each frame. That same value sets the camera depth
 * (GetIdealZ), how far in from the map edges the clamp sits, and the follow smoothing time. A
 * short shake can be applied on top of the follow position.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// _zoomLevel changes by this amount per second, so at 1.0 a full zoom in or out takes one
	/// second of scaled time.
	/// </summary>
	private const float _zoomSpeed = 1.0f;
	/// <summary>
	/// Camera distance at full zoom-in (_zoomLevel 0); GetIdealZ blends from here toward the
	/// distance that fits viewsizeY.
	/// </summary>
	private const float _minZ = 3.5f;

    private GameObject player;

    private float idealZ;
    private Vector3 NextCamPos;

    public PanTarget CurrentTarget;
    private bool IsMoving;

    public float camSmoothTime = 0.2f;
    public float camSmoothTimeSplash = 0.6f;
    public float viewsizeY = 5.0f;
    public Vector2 mapMin = new Vector2(10, 7);
    public Vector2 mapMax = new Vector2(25, 18);
    private Vector3 velocity = Vector3.zero;

    private Vector3 PreShakePosition;
    private Quaternion PreShakeRotation;
    private float ShakeDecay;
    private float ShakeIntensity;

    /// <summary>
    /// 0 means fully zoomed in (distance _minZ, no edge inset in the clamp, zero follow smoothing);
    /// 1 means fully zoomed out.
    /// </summary>
    private float _zoomLevel = 1.0f;

    private Vector3 TitlePosition;
    private Vector3 WorldSelectPosition;
    private Vector3 LevelSelectPosition;
    private GameObject DarkenedCorners;
    private GameObject goSpyglassVignette;


    private bool _zoomIn = false;
    public bool ZoomIn
    {
        get { return _zoomIn; }
        set { _zoomIn = value; }
    }

	/// <summary>
	/// Jumps straight to the end of the zoom ramp that Update would otherwise animate. The camera
	/// position itself only changes on the next Player-mode Update.
	/// </summary>
	public void ZoomInInstant()
	{
        ZoomIn = true;
		_zoomLevel = 0;
	}

	public void ZoomOutInstant()
	{
        ZoomIn = false;
        _zoomLevel = 1;
	}

    /// <summary>
    /// ZoomOutInstant runs before GetIdealZ so that the first idealZ is taken at _zoomLevel 1. Each
    /// GameObject.Find below must find its object, or the following member access throws.
    /// </summary>
    void Start()
    {
        CurrentTarget = PanTarget.TitleScreen;
        IsMoving = false;

        ZoomOutInstant();
        idealZ = GetIdealZ();

        TitlePosition = GameObject.Find("CameraPanTarget_Title").transform.position;
        WorldSelectPosition = GameObject.Find("CameraPanTarget_WorldSelect").transform.position;
        LevelSelectPosition = GameObject.Find("CameraPanTarget_LevelSelect").transform.position;
        DarkenedCorners = GameObject.Find("DarkenedCorners");
		// These set the shared material, so the values reach every renderer that uses that
		// material, not just this one.
		DarkenedCorners.renderer.sharedMaterial.SetFloat("_Fade", 0.0f);
		DarkenedCorners.renderer.sharedMaterial.SetFloat("_Density", 1.0f);
        SetDarkenedCornersColor(Color.black);

        // The vignette object must be a direct child named SpyglassEdge; it starts hidden until
        // SetSpyglassVignette turns it on.
        goSpyglassVignette = transform.FindChild("SpyglassEdge").gameObject;
        goSpyglassVignette.SetActive(false);
    }

    public void SetSpyglassVignette(bool bState)
    {
        goSpyglassVignette.SetActive(bState);
    }

    public virtual void SetPlayer(GameObject playerObj)
    {
        player = playerObj;
    }

    float GetIdealZ()
    {
        // Converts the vertical field of view from degrees to radians and halves it for the
        // tangent below.
        float halfFov = camera.fieldOfView * Mathf.PI / 180 * .5f;
        // Distance at which a height of viewsizeY fills the view: with a 60° FOV and viewsizeY 5,
        // that is 2.5 / tan(30°) ≈ 4.33, and 3.83 after the 0.5 offset.
        float fitZ = (viewsizeY * .5f / Mathf.Tan(halfFov));
        fitZ -= 0.5f;// force MAX level to match max expansion 16 in each dir
        // Linear blend by zoom level: with fitZ 3.83, level 0 gives 3.5, level 0.5 gives about
        // 3.67 and level 1 gives 3.83.
        float zoomedZ = _minZ + (fitZ - _minZ) * _zoomLevel;
        // The distance is returned as a negative z, so the camera sits on the negative-z side of
        // the level plane.
        return zoomedZ * -1;
    }

    /// <summary>
    /// Without animate the camera snaps now; with animate, Update calls MoveTowardsTarget each
    /// frame for non-Player targets until it arrives. For Player, Update follows the player and
    /// ignores NextCamPos.
    /// </summary>
    public void StartPan(PanTarget target, bool animate = false)
    {
        CurrentTarget = target;
        NextCamPos = GetPanTargetPos(CurrentTarget);
        if (animate)
        {
            IsMoving = true;
        }
        else
        {
            transform.position = NextCamPos;
        }

        // The corner overlay shows only in gameplay modes (Player and FreeFloat) and is hidden
        // over the menu anchors.
        DarkenedCorners.SetActive(target == PanTarget.FreeFloat || target == PanTarget.Player);
    }

    public void SetLevelBounds(Vector2 mapMinIn, Vector2 mapMaxIn)
    {
        mapMin = mapMinIn;
        // Only the max corner is pulled in by 0.5 on each axis; mapMin is stored unchanged.
        mapMax = new Vector2(mapMaxIn.x - 0.5f, mapMaxIn.y - 0.5f);
    }

    public Vector3 GetPanTargetPos(PanTarget target)
    {
        switch (target)
        {
            case PanTarget.TitleScreen:
                return TitlePosition;
            case PanTarget.WorldSelect:
                return WorldSelectPosition;
            case PanTarget.LevelSelect:
                return LevelSelectPosition;
            case PanTarget.Player:
            case PanTarget.FreeFloat:
                // Both gameplay modes aim at the clamped player position; with no player set,
                // GetGameCameraTargetPos clamps the origin instead.
                return GetGameCameraTargetPos(player);
            default:
                return Vector3.zero;
        }
    }

    public Vector3 GetGameCameraTargetPos(GameObject target)
    {
        Vector3 targetPosition = Vector3.zero;
        if (null != target)
        {
            targetPosition = target.transform.position;
        }

        // Limit the target to be within bounds
        Vector3 clampedPosition = ClampCameraTargetPos(targetPosition);
        return clampedPosition;
    }

    /// <summary>
    /// The inset is half the visible width and height scaled by zoom. With viewsizeY 5, aspect 1.6
    /// and level 1, it is 4 and 2.5, so x is held to 14..21 and y to 9.5..15.5 for the default
    /// bounds. At level 0 the inset is zero and the whole map range is allowed.
    /// </summary>
    public Vector3 ClampCameraTargetPos(Vector3 position)
    {
        float width = viewsizeY * camera.aspect;
        float mapWidthEffectiveness = width * 0.5f * _zoomLevel;
        float mapHeightEffectiveness = viewsizeY * 0.5f * _zoomLevel;
        float mapLeftBoundary = mapMin.x + mapWidthEffectiveness;
        float mapBottomBoundary = mapMin.y + mapHeightEffectiveness;
        float mapRightBoundary = mapMax.x - mapWidthEffectiveness;
        float mapTopBoundary = mapMax.y - mapHeightEffectiveness;

        position.x = Mathf.Clamp(position.x, mapLeftBoundary, mapRightBoundary);
        position.y = Mathf.Clamp(position.y, mapBottomBoundary, mapTopBoundary);
        // Also refreshes the idealZ field as a side effect, so every clamp keeps the stored depth
        // in step with the current zoom.
        idealZ = GetIdealZ();
        return new Vector3(position.x, position.y, idealZ);
    }

	void Update() 
	{
        // Zoom ramping, follow and shake happen only in Player mode, and all are skipped while no
        // player is set.
        if(CurrentTarget == PanTarget.Player)
        {
            if (player == null)
            {
                return;
            }

            // Linearly interpolate between maximum zoom in and maximum zoom out
            if (ZoomIn)
            {
                // Clamped so repeated frames settle at exactly 0 or 1 instead of overshooting.
                _zoomLevel = Mathf.Max(0, _zoomLevel - _zoomSpeed * Time.deltaTime);
            }
            else
            {
                _zoomLevel = Mathf.Min(1, _zoomLevel + _zoomSpeed * Time.deltaTime);
            }

            // Move TOWARDS the ideal target position
            Vector3 targetPosition = GetGameCameraTargetPos(player);
            // The smoothing time shrinks with zoom: 0.2 s at level 1 and 0 at level 0, where
            // SmoothDamp effectively snaps to the target.
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, camSmoothTime * _zoomLevel);
            // With the values from ExecuteCameraShake (intensity 0.0044, decay 0.002), frame one
            // shakes and leaves 0.0024, and frame two shakes and leaves 0.0004. Frame three falls
            // to the else branch, zeroes the intensity and restores the position and rotation
            // saved when the shake began. The shake offsets the saved position and overwrites the
            // follow result on those frames.
            if (ShakeIntensity > 0)
            {
                if (ShakeIntensity > ShakeDecay)
                {
                    transform.position = PreShakePosition + Random.insideUnitSphere * ShakeIntensity;
                    transform.rotation = new Quaternion(
                                PreShakeRotation.x + Random.Range(-ShakeIntensity, ShakeIntensity),
                                PreShakeRotation.y + Random.Range(-ShakeIntensity, ShakeIntensity),
                                PreShakeRotation.z + Random.Range(-ShakeIntensity, ShakeIntensity),
                                PreShakeRotation.w + Random.Range(-ShakeIntensity, ShakeIntensity));
                    ShakeIntensity -= ShakeDecay;
                }
                else
                {
                    ShakeIntensity = 0;
                    transform.position = PreShakePosition;
                    transform.rotation = PreShakeRotation;
                }
            }
        }
        else if(IsMoving)
        {
            // Only runs for menu targets (or FreeFloat) after an animated StartPan.
            MoveTowardsTarget();
        }
	}

    // Use this to update when we are currently not in the editor or the game
    void MoveTowardsTarget()
    {
        transform.position = Vector3.SmoothDamp(transform.position, NextCamPos, ref velocity, camSmoothTimeSplash);
        // Snaps once within about 0.032 units (squared distance 0.001), so SmoothDamp's slow tail
        // does not keep IsMoving true.
        if ((NextCamPos - transform.position).sqrMagnitude <= 0.001f)
        {
            transform.position = NextCamPos;
            IsMoving = false;
        }
    }

    /// <summary>
    /// Disables this camera component and hides the corner overlay; StopEditorCamera reverses both.
    /// </summary>
    public void StartEditorCamera()
    {
        camera.enabled = false;
        DarkenedCorners.SetActive(false);
    }

    public void StopEditorCamera()
    {
        camera.enabled = true;
        DarkenedCorners.SetActive(true);
    }

    public void ExecuteCameraShake()
    {
        // A shake already in progress is not restarted, so the saved pre-shake pose stays the one
        // from the first call.
        if (ShakeIntensity > 0)
        {
            return;
        }
        PreShakePosition = transform.position;
        PreShakeRotation = transform.rotation;
        ShakeIntensity = 0.0044f;
        ShakeDecay = 0.002f;
    }
    public void SetDarkenedCornersColor( Color color )
    {
        DarkenedCorners.renderer.sharedMaterial.SetColor("_Color", color);
    }
}
