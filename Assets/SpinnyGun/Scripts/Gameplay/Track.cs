/*
 * Moves targets around a square track. Each target keeps a distance along the perimeter, which
 * Update advances by the speed every frame, and Place turns that distance into a local position
 * and rotation on one of four sides. SpawnTargets clears the lists, then spreads each side's
 * prefabs evenly along that side, swapping opposite sides at random when the stage allows it.
 * Bullets leaving the track's trigger are notified through NotifyTriggerExit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Track : MonoBehaviour
{
    /// <summary>
    /// Distance from the centre of the track to each of its four sides
    /// </summary>
    [SerializeField]
    private float _halfSize = 3f;

    /// <summary>
    /// Parallel lists: _distances[i] is the perimeter distance of _targets[i].
    /// </summary>
    private List<Target> _targets = new List<Target>();
    private List<float> _distances = new List<float>();
    private float _speed;

    private void Update()
    {
        for (int i = 0; i < _targets.Count; i++)
        {
            _distances[i] += _speed * Time.deltaTime;
            // A destroyed target keeps its slot, so indices in both lists stay aligned.
            if (_targets[i] != null)
            {
                Place(_targets[i], _distances[i]);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Bullet bullet = other.GetComponent<Bullet>();
        if (bullet != null)
        {
            bullet.NotifyTriggerExit(gameObject);
        }
    }

    public void SpawnTargets(Stage stage, List<Target> spawnedTargets)
    {
        _targets.Clear();
        _distances.Clear();

        bool swapLeftRight = stage.canSwapLeftRight && Random.value < 0.5f;
        bool swapTopBottom = stage.canSwapTopBottom && Random.value < 0.5f;

        SpawnSide(swapTopBottom ? stage.topTargets : stage.bottomTargets, 0, spawnedTargets);
        SpawnSide(swapLeftRight ? stage.leftTargets : stage.rightTargets, 1, spawnedTargets);
        SpawnSide(swapTopBottom ? stage.bottomTargets : stage.topTargets, 2, spawnedTargets);
        SpawnSide(swapLeftRight ? stage.rightTargets : stage.leftTargets, 3, spawnedTargets);

        ApplySpeedToTargets(stage.speed);
    }

    /// <summary>
    /// Targets go around the track at this speed (world units per second, negative goes clockwise)
    /// </summary>
    public void ApplySpeedToTargets(float speed)
    {
        _speed = speed;
    }

    private void SpawnSide(SpawnableTarget[] targets, int side, List<Target> spawnedTargets)
    {
        for (int i = 0; i < targets.Length; i++)
        {
            Target target = Instantiate(targets[i].prefab, transform);
            // With _halfSize 3, side 1 and two targets, i = 0 gives (1 + 1/3) * 6 = 8, a third of
            // the way along the right side.
            float distance = (side + (i + 1f) / (targets.Length + 1f)) * _halfSize * 2f;
            Place(target, distance);

            _targets.Add(target);
            _distances.Add(distance);
            spawnedTargets.Add(target);
        }
    }

    // Sides in order bottom, right, top, left; a target stands on its side facing the centre
    private void Place(Target target, float distance)
    {
        float sideLength = _halfSize * 2f;
        // Wraps negative or long distances into [0, 24) when _halfSize is 3.
        distance = Mathf.Repeat(distance, sideLength * 4f);
        int side = Mathf.FloorToInt(distance / sideLength);
        Quaternion rotation = Quaternion.Euler(0f, 0f, side * 90f);

        // Distance 8 gives side 1 and local x 8 - 6 - 3 = -1; rotating (-1, -3) by 90 degrees
        // gives (3, -1) on the right side, so a positive speed moves counterclockwise.
        target.transform.localPosition = rotation * new Vector3(distance - side * sideLength - _halfSize, -_halfSize, 0f);
        target.transform.localRotation = rotation;
    }
}
