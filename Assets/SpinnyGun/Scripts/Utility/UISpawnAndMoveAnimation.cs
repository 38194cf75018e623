/*
 * Spawns a capped number of UI copies of a prefab at a world position converted to canvas units,
 * and animates each one in two phases. First comes a short sideways arc whose height follows an
 * animation curve. Then the copy is reparented to the destination and moves in a straight line to
 * its anchor, after which it is destroyed. The conversion assumes an orthographic main camera,
 * whose size is read once in Awake.
 */
using System;
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using Random = UnityEngine.Random;

public class UISpawnAndMoveAnimation : MonoBehaviour
{
    [SerializeField]
    private RectTransform _prefabToSpawn = default;

    [SerializeField]
    private AnimationCurve _initialTrajectory = default;

    [SerializeField]
    private RectTransform _destination = default;

    private Vector3 _cameraPosition;

    private float _worldToCanvas;

    [SerializeField] 
    private int _capNbrSpawnedObjects = 20;
    
    [SerializeField]
    private float _moveSpeed = 3500.0f;
    
    [SerializeField]
    private float _initialTrajectoryDuration = 0.5f;

    [SerializeField]
    private float _initialTrajectoryRandomRadius = 25.0f;

    [SerializeField]
    private float _initialTrajectoryHeight = 100.0f;

    [SerializeField]
    private float _initialTrajectoryOffset = 100.0f;


    [SerializeField]
    private float _movementTrajectoryDuration = -1f;


    private void Awake()
    {
        float cameraSize = Camera.main.orthographicSize;
        // Example: an orthographicSize of 5 gives 960 / 5 = 192 canvas units per world unit.
        _worldToCanvas = 960 / cameraSize;
        _cameraPosition = Camera.main.transform.position;
    }

    // position are passed in world space
    public void SpawnAndMove(int amount, Vector3 initialPosition, bool useCamera = false)
    {
        // Asking for 50 with a cap of 20 spawns 20; zero or a negative amount spawns nothing.
        int spawnCount = amount <= _capNbrSpawnedObjects ? amount : _capNbrSpawnedObjects;
        
        for (int i = 0; i < spawnCount; i++)
        {
            var spawnedObject = Spawn(initialPosition, useCamera);
            StartCoroutine(Move(spawnedObject, _destination));
        }
    }

    private RectTransform Spawn(Vector3 targetPosition, bool useCamera = false)
    {
        var newObject = Instantiate(_prefabToSpawn, transform);

        // With useCamera the position is made relative to the camera position captured in Awake.
        // Assigning to anchoredPosition keeps only x and y.
        var adjustedPosition = targetPosition - (useCamera? _cameraPosition : Vector3.zero);
        newObject.anchoredPosition = adjustedPosition * _worldToCanvas;

        return newObject;
    }

    private IEnumerator Move(RectTransform spawnedObject, RectTransform destination)
    {
        var duration = _initialTrajectoryDuration;

        var position = spawnedObject.anchoredPosition;
        var initialPosition = position;

        var randomOffset = Random.insideUnitCircle * _initialTrajectoryRandomRadius;

        // The arc heads toward the centre: an object right of x = 0 moves left by the offset, any
        // other object moves right, plus random jitter. Example: x 200, offset 100, jitter 10
        // gives 110.
        var dstX = initialPosition.x + (position.x > 0 ? -1 : 1) * _initialTrajectoryOffset + randomOffset.x;
        var height = _initialTrajectoryHeight + randomOffset.y;
        // The arc stops early if this object is deactivated, and t can step past 1 without a final
        // frame at exactly 1.
        for (float t = 0; t <= 1 && gameObject.activeInHierarchy; t += Time.deltaTime / duration)
        {
            position.x = Mathf.Lerp(initialPosition.x, dstX, t);
            position.y = initialPosition.y + _initialTrajectory.Evaluate(t) * height;
            spawnedObject.anchoredPosition = position;

            yield return null;
        }
        
        // World position is kept, so anchoredPosition is now relative to the destination, and the
        // lerp to zero below ends on its anchor.
        spawnedObject.SetParent(destination, true);

        // on purpose, the duration depends on the distance since the beginning of the second movement 
        // so with the height of the first movement we can tweak the acceleration
        duration = spawnedObject.anchoredPosition.magnitude / _moveSpeed;

        // -1 means the duration comes from distance; for example, 1750 units at speed 3500 takes
        // 0.5 s. Any other value sets a fixed duration.
        if (_movementTrajectoryDuration != -1f)
        {
            duration = _movementTrajectoryDuration;
        }

        var src = spawnedObject.anchoredPosition;
        var dst = Vector2.zero;
        // The loop ends once t passes the duration, and the object is destroyed straight after,
        // even if the last lerp fell short of zero.
        for (float t = 0; t <= duration; t += Time.deltaTime)
        {
            spawnedObject.anchoredPosition = Vector2.Lerp(src, dst, t / duration);

            yield return null;
        }

        Destroy(spawnedObject.gameObject);
    }
}
