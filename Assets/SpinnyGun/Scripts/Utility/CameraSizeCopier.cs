/*
 * Each frame, copies the referenced camera's orthographic size onto this camera, writing only when
 * the two differ.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSizeCopier : MonoBehaviour {
    [SerializeField] Camera _cameraToCopy;
    Camera _camera;

    void Awake() {
        _camera = GetComponent<Camera>();
    }

    void Update() {
        if(_camera.orthographicSize != _cameraToCopy.orthographicSize) {
            _camera.orthographicSize = _cameraToCopy.orthographicSize;
        }
    }
}
