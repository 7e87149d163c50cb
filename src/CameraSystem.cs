/*
 * Moves a camera rig toward the average of its targets plus smoothed aim-cursor offsets, keeping
 * it inside limits taken from CameraBoundaries sprite bounds, and shakes the camera view's
 * transform separately through a local offset. OnEnable caches transforms, sizes both cameras,
 * measures the view in world units and starts the boundary coroutine. The measuring must come
 * first because every limit is a boundary edge inset by half the view size. Each frame, Update
 * first eases the shake offset, then, unless paused, scripted or moving, lerps the rig toward the
 * clamped target. The shake state and the view transform are static, so all instances share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraSystem : PseudoSingleton<CameraSystem>
{
    public Camera cameraView;
    public Camera UICamera;

    [HideInInspector]
    public Transform myTransform;
    [HideInInspector]
    public Vector3 myPosition;
    [HideInInspector]
    public float cameraSizeX;
    [HideInInspector]
    public float cameraSizeY;

    public bool moving;

    public SpriteRenderer silhouetteRenderer;

    /// <summary>
    /// Union of all boundary sprite bounds, filled by CheckRoomBounds; with an empty list the ±9999
    /// sentinels stay, leaving min above max.
    /// </summary>
    public float minRoomX;
    public float maxRoomX;
    public float minRoomY;
    public float maxRoomY;
    public List<ScreenTransition> screenTransitions;

    /// <summary>
    /// Lerp rate for limits: 3 normally, 99 in the first 5 seconds after scene load, which sends
    /// SetCameraBoundariesTo down its snapping branch.
    /// </summary>
    private float boundariesChangeSpeed;

    /// <summary>
    /// Limits on the rig's centre, not its view edge; ±9999 means that side is unbounded.
    /// </summary>
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;

    [HideInInspector]
    public float minXBorder;

    [HideInInspector]
    public float maxXBorder;

    [HideInInspector]
    public float minYBorder;

    [HideInInspector]
    public float maxYBorder;

    public bool scriptedMovement;

    private Vector3 addedPositions;
    private float aimSpeed;

    public float desiredCameraSize;

    /// <summary>
    /// Targets averaged by GetTargetsAveragePosition, which prunes destroyed or inactive entries;
    /// refilled by FindPlayerCameraTargets when empty.
    /// </summary>
    public List<Transform> targetsList = new List<Transform>();
    public List<CameraBoundaries> cameraBoundaries = new List<CameraBoundaries>();

    public float clampPositionSpeed = 15;
    public float defaultCameraSpeed = 10;

    private Vector3 media;

    /// <summary>
    /// One smoothed aim offset per aim-interface index, kept between frames so the Lerp eases.
    /// </summary>
    private Vector3[] playerAimSmoothPosition = new Vector3[2];

    private Vector3 averagePositionVector;

    /// <summary>
    /// Holds the last first-alive player so the average can still be clamped after every player
    /// dies.
    /// </summary>
    private Transform targetPlayerTransform;

    public void GetDependencies()
    {
        // myCamera is the transform whose local position Update eases toward the shake offset.
        myCamera = cameraView.transform;
        myTransform = transform;
    }

    private void OnEnable()
    {
        GetDependencies();
        myPosition = myTransform.position;
        // Cutscene scenes keep their own orthographic size; otherwise both cameras get 9 before
        // AssignCameraSize measures the view.
        if (!LevelController.instance.inGameCutsceneScene)
        {
            cameraView.orthographicSize = 9;
            UICamera.orthographicSize = 9;
        }
        AssignCameraSize();
        CheckCameraBoundaries();
        screenTransitions = new List<ScreenTransition>();
    }

    public void Start()
    {
        GlobalGameManager.instance.globalCanvas.worldCamera = UICamera;
        // The attack-speed loop only starts if the speed begins at exactly 10; it then toggles
        // between 20 and 10.
        if (defaultCameraSpeed == 10)
        {
            StartCoroutine("ChangeCameraSpeed");
        }
    }

    private IEnumerator ChangeCameraSpeed()
    {
        // Caches the character on entries 0 and 1, so at least two player objects must exist.
        PlayersManager.instance.playerObjects[0].myCharacter = PlayersManager.instance.playerObjects[0].GetComponent<BasicCharacterController>();
        PlayersManager.instance.playerObjects[1].myCharacter = PlayersManager.instance.playerObjects[1].GetComponent<BasicCharacterController>();
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.5f);
            if (PlayersManager.instance.playerObjects[0].myCharacter.attacking ||
                PlayersManager.instance.playerObjects[1].myCharacter.attacking)
            {
                defaultCameraSpeed = 20;
            }
            else
            {
                defaultCameraSpeed = 10;
            }
        }
    }

    public void CheckCameraBoundaries()
    {
        // Restarting by name keeps one boundary loop running instead of stacking copies.
        StopCoroutine("CheckCameraBoundariesCoroutine");
        StartCoroutine("CheckCameraBoundariesCoroutine");
    }

    public void CheckRoomBounds()
    {
        minRoomX = 9999;
        minRoomY = 9999;
        maxRoomX = -9999;
        maxRoomY = -9999;
        foreach (CameraBoundaries camBoundary in cameraBoundaries)
        {
            if (camBoundary.mySpriteRenderer.bounds.min.x < minRoomX)
            {
                minRoomX = camBoundary.mySpriteRenderer.bounds.min.x;
            }
            if (camBoundary.mySpriteRenderer.bounds.min.y < minRoomY)
            {
                minRoomY = camBoundary.mySpriteRenderer.bounds.min.y;
            }
            if (camBoundary.mySpriteRenderer.bounds.max.x > maxRoomX)
            {
                maxRoomX = camBoundary.mySpriteRenderer.bounds.max.x;
            }
            if (camBoundary.mySpriteRenderer.bounds.max.y > maxRoomY)
            {
                maxRoomY = camBoundary.mySpriteRenderer.bounds.max.y;
            }
        }
    }

    /// <summary>
    /// Of the non-null transitions inside the view grown 3 units per side, returns the one closest
    /// to the first alive player, or null if none.
    /// </summary>
    public ScreenTransition NearScreenTransition()
    {
        ScreenTransition result = null;
        float dist = 99999;
        foreach (ScreenTransition st in screenTransitions)
        {
            if (st != null)
            {
                if (PositionInsideCamera(st.transform.position, 3))
                {
                    float distance = Vector3.Distance(st.transform.position, PlayersManager.instance.GetFirstAlivePlayer().transform.position);
                    if (distance < dist)
                    {
                        result = st;
                        dist = distance;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Axis-aligned rectangle test around the rig's position with an extra margin; edge points
    /// count as inside. With x at 0, cameraSizeX 32 and margin 3, x from -19 to 19 passes.
    /// </summary>
    public bool PositionInsideCamera(Vector3 target, float addedCameraSize = 0)
    {
        if (target.x > myTransform.position.x + addedCameraSize + cameraSizeX * .5f)
        {
            return false;
        }
        else
        {
            if (target.x < myTransform.position.x - addedCameraSize - cameraSizeX * .5f)
            {
                return false;
            }
            if (target.y > myTransform.position.y + addedCameraSize + cameraSizeY * .5f)
            {
                return false;
            }
            if (target.y < myTransform.position.y - addedCameraSize - cameraSizeY * .5f)
            {
                return false;
            }
        }
        return true;
    }

    private IEnumerator CheckCameraBoundariesCoroutine()
    {
        // After a short scaled delay, limits are found and the rig is clamped at once; a single
        // boundary never changes, so polling stops there, otherwise limits are re-picked every 1.5
        // seconds.
        yield return new WaitForSeconds(0.1f);
        CheckRoomBounds();
        UpdateCameraLimits();
        myTransform.position = ClampPosition(myTransform.position);
        if (cameraBoundaries.Count == 1)
        {
            yield break;
        }
        while (true)
        {
            yield return new WaitForSeconds(1.5f);
            UpdateCameraLimits();
            CheckRoomBounds();
        }
    }

    public void AssignCameraSize()
    {
        // World width and height from screen corner to corner; orthographic size 9 gives 18 units
        // high, about 32 wide at 16:9.
        cameraSizeX = cameraView.ScreenToWorldPoint(Vector3.right * cameraView.pixelWidth).x - cameraView.ScreenToWorldPoint(Vector3.zero).x;
        cameraSizeY = cameraView.ScreenToWorldPoint(Vector3.up * cameraView.pixelHeight).y - cameraView.ScreenToWorldPoint(Vector3.zero).y;
    }

    public void UpdateCameraLimits()
    {
        // A position outside every active boundary yields null, which unbounds all four sides.
        SetCameraBoundariesTo(GetCameraBoundariesAt(myTransform.position));
    }

    public void SetCameraBoundariesTo(CameraBoundaries currentBoundaries, bool instant = false)
    {
        boundariesChangeSpeed = 3;
        if (gameTime.timeSinceSceneLoad < 5)
        {
            boundariesChangeSpeed = 99;
        }
        // Each side is handled on its own: a blocked side stops the view edge at the sprite edge,
        // so bounds.min.x of -20 with cameraSizeX 32 gives minX -4.
        if (currentBoundaries != null && currentBoundaries.blockLeft)
        {
            if (!instant)
            {
                // A limit more than two view widths behind the rig is first pulled to half a width
                // behind, so the lerp starts near the camera rather than sweeping in from far
                // away, such as -9999.
                if (minX < (base.transform.position.x - cameraSizeX * 2f))
                {
                    minX = (base.transform.position.x - cameraSizeX * .5f);
                }
            }
            if (boundariesChangeSpeed < 10 && !instant)
            {
                // The fraction is 3 × deltaTime, about 0.05 of the gap at 60 fps; only
                // UpdateCameraLimits takes this eased path, since ClampPosition always passes
                // instant.
                minX = Mathf.Lerp(minX, (currentBoundaries.mySpriteRenderer.bounds.min.x + cameraSizeX * .5f), boundariesChangeSpeed * Time.deltaTime);
            }
            else
            {
                minX = currentBoundaries.mySpriteRenderer.bounds.min.x + cameraSizeX * .5f;
            }
        }
        else
        {
            minX = -9999;
        }
        if (currentBoundaries != null && currentBoundaries.blockDown)
        {
            if (!instant)
            {
                if (minY < (base.transform.position.y - cameraSizeY * 2f))
                {
                    minY = (base.transform.position.y - cameraSizeY * .5f);
                }
            }
            if (boundariesChangeSpeed < 10 && !instant)
            {
                minY = Mathf.Lerp(minY, (currentBoundaries.mySpriteRenderer.bounds.min.y + cameraSizeY * .5f), boundariesChangeSpeed * Time.deltaTime);
            }
            else
            {
                minY = currentBoundaries.mySpriteRenderer.bounds.min.y + cameraSizeY * .5f;
            }
        }
        else
        {
            minY = -9999;
        }
        if (currentBoundaries != null && currentBoundaries.blockRight)
        {
            if (!instant)
            {
                if (maxX > (base.transform.position.x + cameraSizeX * 2f))
                {
                    maxX = (base.transform.position.x + cameraSizeX * .5f);
                }
            }
            if (boundariesChangeSpeed < 10 && !instant)
            {
                maxX = Mathf.Lerp(maxX, (currentBoundaries.mySpriteRenderer.bounds.max.x - cameraSizeX * .5f), boundariesChangeSpeed * Time.deltaTime);
            }
            else
            {
                maxX = currentBoundaries.mySpriteRenderer.bounds.max.x - cameraSizeX * .5f;
            }
        }
        else
        {
            maxX = 9999;
        }
        if (currentBoundaries != null && currentBoundaries.blockUp)
        {
            if (!instant)
            {
                if (maxY > (base.transform.position.y + cameraSizeY * 2f))
                {
                    maxY = (base.transform.position.y + cameraSizeY * .5f);
                }
            }
            if (boundariesChangeSpeed < 10 && !instant)
            {
                maxY = Mathf.Lerp(maxY, (currentBoundaries.mySpriteRenderer.bounds.max.y - cameraSizeY * .5f), boundariesChangeSpeed * Time.deltaTime);
            }
            else
            {
                maxY = currentBoundaries.mySpriteRenderer.bounds.max.y - cameraSizeY * .5f;
            }
        }
        else
        {
            maxY = 9999;
        }
    }

    public CameraBoundaries GetCameraBoundariesAt(Vector3 position)
    {
        // A sole boundary is returned whatever the position or active state; otherwise the first
        // active one whose bounds strictly contain the point wins, so list order settles overlaps.
        if (cameraBoundaries.Count == 1)
        {
            return cameraBoundaries[0];
        }
        foreach (CameraBoundaries camBoundaries in cameraBoundaries)
        {
            if (camBoundaries.gameObject.activeInHierarchy)
            {
                if (position.x < camBoundaries.mySpriteRenderer.bounds.max.x)
                {
                    if (position.x > camBoundaries.mySpriteRenderer.bounds.min.x)
                    {
                        if (position.y > camBoundaries.mySpriteRenderer.bounds.min.y)
                        {
                            if (position.y < camBoundaries.mySpriteRenderer.bounds.max.y)
                            {
                                return camBoundaries;
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    private void Update()
    {
        // Runs on unscaled time before the pause check, so a shake still plays while paused or
        // scripted.
        myCamera.localPosition = Vector3.MoveTowards(myCamera.localPosition, myCameraDestiny, myCameraSpeed * Time.unscaledDeltaTime);
        if (gameTime.paused || scriptedMovement)
        {
            return;
        }
        if (moving)
        {
            return;
        }
        // Read back each frame so moves made to the transform elsewhere are kept.
        myPosition = myTransform.position;
        if (targetsList != null && targetsList.Count > 0)
        {
            // Each axis moves by the fraction gameTime.deltaTime × speed; with a delta of 1/60 and
            // speed 10, about 0.17 of the gap per frame.
            averagePositionVector = ClampPosition(GetTargetsAveragePosition() + CursorPositions());
            myPosition.x = Mathf.Lerp(myPosition.x, averagePositionVector.x, gameTime.deltaTime * defaultCameraSpeed);
            myPosition.y = Mathf.Lerp(myPosition.y, averagePositionVector.y, gameTime.deltaTime * defaultCameraSpeed);
        }
        else
        {
            // With no targets the rig holds still this frame; the list is ready next frame.
            FindPlayerCameraTargets();
        }
        myPosition.z = -15;
        myTransform.position = myPosition;
    }

    public void FindPlayerCameraTargets()
    {
        foreach (PlayerInfo playerInfo in PlayersManager.instance.playerObjects)
        {
            // The Contains check keeps repeated calls from adding a player twice; dead or inactive
            // players are skipped.
            if (playerInfo.gameObject.activeInHierarchy && !playerInfo.myCharacter.dead && !targetsList.Contains(playerInfo.myCharacter.myAnimations.myAnimator.transform))
            {
                targetsList.Add(playerInfo.myCharacter.myAnimations.myAnimator.transform);
            }
        }
    }

    /// <summary>
    /// Sums, for interfaces with an active direction cursor, a smoothed offset from the player's
    /// foot position to the cursor; inactive ones keep their stored offset but add nothing.
    /// </summary>
    public Vector3 CursorPositions()
    {
        int playerIndex = 0;
        addedPositions = Vector3.zero;
        foreach (PlayerAimInterface playerAimInterface in MouseController.instance.playerAimInterface)
        {
            if (playerAimInterface.directionCursor.gameObject.activeInHierarchy)
            {
                // Follow rate is 0.5, 0.85 while attacking, and 1 while hookshot climbing, the
                // last check winning.
                aimSpeed = 0.5f;
                if (PlayersManager.instance.playerObjects[playerAimInterface.playerNum].myCharacter.attacking)
                {
                    aimSpeed = 0.85f;
                }
                if (PlayersManager.instance.playerObjects[playerAimInterface.playerNum].myCharacter.hookshotClimbing)
                {
                    aimSpeed = 1f;
                }
                // Stick aiming needs no auto-aim lock, non-keyboard input and a side axis above
                // 0.3.
                bool aimingWithStick = PlayersManager.instance.playerObjects[playerAimInterface.playerNum].myCharacter.autoAimLockedTarget == null
                    && GlobalInputManager.instance.inputData.GetInputProfile(playerAimInterface.playerNum).myInputType != InputType.Keyboard
                    && Mathf.Abs(GlobalInputManager.instance.inputData.GetInputProfile(playerAimInterface.playerNum).GetSideAxis().magnitude) > 0.3f;
                if (aimingWithStick)
                {
                    // Stick aim leads toward the mouse cursor by 1.3×, at rate 2, capped at 5
                    // units; other aim follows the direction cursor at aimSpeed, capped at 3.
                    playerAimSmoothPosition[playerIndex] = Vector2.ClampMagnitude(Vector2.Lerp(playerAimSmoothPosition[playerIndex], (playerAimInterface.mouseCursor.position - PlayersManager.instance.players[playerIndex].myCharacter.GetCharacterFootPosition()) * 1.3f, 2f * Time.deltaTime), 5f);
                }
                else
                {
                    playerAimSmoothPosition[playerIndex] = Vector2.ClampMagnitude(Vector2.Lerp(playerAimSmoothPosition[playerIndex], playerAimInterface.directionCursor.position - PlayersManager.instance.players[playerIndex].myCharacter.GetCharacterFootPosition(), aimSpeed * Time.deltaTime), 3f);
                }
                addedPositions += playerAimSmoothPosition[playerIndex];
            }
            // playerIndex advances for every interface, active or not, so it stays aligned with
            // player indexes and the two-slot smoothing array.
            playerIndex++;
        }
        return addedPositions;
    }

    /// <summary>
    /// Snaps limits to the boundary holding the unclamped point, clamps, then snaps them again to
    /// the boundary at the result, so the stored limits fit where the rig lands; outside all
    /// boundaries, the existing limits clamp it.
    /// </summary>
    public Vector3 ClampPosition(Vector3 originalPos)
    {
        CameraBoundaries cameraBoundaries = GetCameraBoundariesAt(originalPos);
        if (cameraBoundaries != null)
        {
            SetCameraBoundariesTo(cameraBoundaries, true);
        }
        originalPos.x = Mathf.Clamp(originalPos.x, minX, maxX);
        originalPos.y = Mathf.Clamp(originalPos.y, minY, maxY);
        originalPos.z = myTransform.position.z;
        SetCameraBoundariesTo(GetCameraBoundariesAt(originalPos), true);
        return originalPos;
    }

    /// <summary>
    /// Returns the rig's own position when no targets remain.
    /// </summary>
    public Vector3 GetTargetsAveragePosition()
    {
        if (targetsList.Count == 0)
        {
            return myPosition;
        }
        media = Vector3.zero;
        for (int i = 0; i < targetsList.Count; i++)
        {
            if (targetsList[i] != null && targetsList[i].gameObject.activeInHierarchy)
            {
                media += targetsList[i].position;
            }
            else
            {
                // Stepping i back keeps the element that shifts into this slot from being skipped.
                targetsList.RemoveAt(i);
                i--;
            }
        }
        // If every target was removed here the current position is returned, as for an empty
        // list.
        if (targetsList.Count == 0)
        {
            return myPosition;
        }
        media /= targetsList.Count;
        media.z = -15;
        if (PlayersManager.instance.GetFirstAlivePlayer() != null)
        {
            targetPlayerTransform = PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myAnimations.myAnimator.transform;
        }
        // Keeps the view within 7 units horizontally and 3 vertically of the first alive player: a
        // player at x 0 and another at 20 average to 10, clamped to 7.
        media.x = Mathf.Clamp(media.x, targetPlayerTransform.position.x - 7f, targetPlayerTransform.position.x + 7f);
        media.y = Mathf.Clamp(media.y, targetPlayerTransform.position.y - 3f, targetPlayerTransform.position.y + 3f);
        return media;
    }

    public static Transform myCamera;

    /// <summary>
    /// Local offset the view eases toward; myCameraSpeed is both the easing speed and the per-step
    /// wait.
    /// </summary>
    static Vector3 myCameraDestiny;

    static float myCameraSpeed;

    static float shakeDistance;

    static Vector2 shakeVector;

    public void StrongShake()
    {
        StopCoroutine("cameraShake");
        // Strength 10 over five steps, started without storing the handle startShake uses.
        StartCoroutine(CameraSystem.instance.cameraShake(10, 5));
    }

    private int i;

    bool shakeInMotion;

    Coroutine shakeCoroutine;

    public void startShake(int strenght = 5, int times = 5, bool forceShake = false)
    {
        if (!forceShake)
        {
            // Unless forced, a weaker request during a running shake is raised to the current
            // speed: a running 10 turns a request for 5 into 10.
            if (shakeInMotion && strenght < myCameraSpeed)
            {
                strenght = (int)myCameraSpeed;
            }
        }
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
        }
        shakeCoroutine = StartCoroutine(CameraSystem.instance.cameraShake(strenght, times));
    }

    private IEnumerator cameraShake(float strenght, int times)
    {
        shakeInMotion = true;
        myCameraSpeed = strenght;
        shakeDistance = 0.5f;
        shakeVector = new Vector2(-shakeDistance, shakeDistance);
        // Random.Range(0, 3) returns 0, 1 or 2, so each flip happens one time in three.
        if (UnityEngine.Random.Range(0, 3) == 0)
        {
            shakeVector *= -1;
        }
        if (UnityEngine.Random.Range(0, 3) == 1)
        {
            shakeVector.x *= -1;
        }
        for (int shakeIndice = 0; shakeIndice < times; shakeIndice++)
        {
            myCameraDestiny = new Vector3(shakeVector.x, shakeVector.y, 0);
            // Each step waits speed / 400 seconds of independent time, 0.0125 for strength 5.
            yield return StartCoroutine(gameTime.IndependentWaitSeconds((myCameraSpeed / 400f)));
            CameraSystem.randomizeShakeVector();
        }
        myCameraDestiny = new Vector3(0, 0, 0);
        shakeInMotion = false;
        yield break;
    }

    public static void randomizeShakeVector()
    {
        // Steps through the four corners: (-d, d), (d, -d), (d, d), (-d, -d), then back; any other
        // vector is left unchanged.
        if (shakeVector == new Vector2(-shakeDistance, shakeDistance))
        {
            shakeVector *= -1;
        }
        else if (shakeVector == new Vector2(shakeDistance, -shakeDistance))
        {
            shakeVector.y *= -1;
        }
        else if (shakeVector == new Vector2(shakeDistance, shakeDistance))
        {
            shakeVector *= -1;
        }
        else if (shakeVector == new Vector2(-shakeDistance, -shakeDistance))
        {
            shakeVector.y *= -1;
        }
    }

    private int shakeIndice;
}
