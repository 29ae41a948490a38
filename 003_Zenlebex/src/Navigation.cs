/*
 * Moves a transform by hand along NavMesh path corners, while the NavMeshAgent is only switched on
 * and off for collision. SetDestination snaps the goal to the NavMesh, calculates a path and
 * starts moving. StartMove does the same as a sprint along a straight line that is clipped by the
 * NavMesh. The owner must call Update every frame, which steps position and rotation using
 * TimeService.GameDeltaTime. Each change of IsMoving is reported through OnMovingChanged.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class Navigation
{
    private Transform _transform;
    private float _sprintSpeed = 10f;
    private float _speed = 7f;
    private float _stopDisFactor;
    private bool _isSprinting;

    public delegate void EventHandler(bool moving);

    public EventHandler OnMovingChanged;

    public float AngularBlendingTime = 0.2f;
    public float StoppingDistance = 0.05f;

    private bool _isMoving;
    private bool _isRotating;
    private Vector3 _destination;
    private NavMeshHit _hit;
    private NavMeshAgent _navAgent;
    private NavMeshPath _path;
    private Vector3[] _pathNodes;
    private int _pathNodeCount = 0;
    private int _pathIndex = 0;
    private Vector3 _targetDir;
    private float _angularBlending;
    private Quaternion _oriRot;
    private Quaternion _steeringRot;
    private float _stoppingDisSqr;
    private float _targetSqrDis;
    private float _blendingTime;
    private bool _skipNode;

    public Navigation(Transform transform)
    {
        _transform = transform;
        _path = new NavMeshPath();
        _navAgent = _transform.GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// While sprinting, the getter returns the speed set by StartMove; the setter only changes the
    /// walking speed.
    /// </summary>
    public float Speed
    {
        get
        {
            float speed;
            if (_isSprinting)
            {
                speed = _sprintSpeed;
            }
            else
            {
                speed = _speed;
            }
            return speed;
        }
        set
        {
            _speed = value;
        }
    }

    public bool IsSprinting
    {
        get
        {
            return _isSprinting;
        }
    }

    public bool IsMoving
    {
        get
        {
            return _isMoving;
        }
        private set
        {
            _isMoving = value;
            // Stopping resets _destination to the current position, so a later SetDestination to
            // the old point calculates the path again.
            if (!_isMoving)
            {
                _destination = _transform.position;
            }
            if (OnMovingChanged != null)
            {
                OnMovingChanged(_isMoving);
            }
        }
    }

    public bool IsRotating
    {
        get
        {
            return _isRotating;
        }
    }

    /// <summary>
    /// Requires a path stored by SetDestination. With two or more corners, it faces from the last
    /// corner toward the one before it.
    /// </summary>
    public Quaternion LastRotation
    {
        get
        {
            if (_pathNodes.Length >= 2)
                return Quaternion.LookRotation(_pathNodes[_pathNodeCount - 2] - _pathNodes[_pathNodeCount - 1]);
            return Quaternion.LookRotation(_pathNodes[_pathNodeCount - 1]);
        }
    }

    private void UpdatePosition(float deltaTime)
    {
        if (_pathNodes == null)
        {
            _pathIndex = 0;
            IsMoving = false;
            return;
        }

        // The first corner of a calculated path is the start point, so the first update normally
        // advances straight to node 1.
        float disSqr = (_transform.position - _pathNodes[_pathIndex]).sqrMagnitude;
        // _stopDisFactor is a squared distance: stopDistance 1 plus StoppingDistance 0.05 gives
        // 1.1025, so a node counts as reached within 1.05 units.
        if (disSqr <= _stopDisFactor || _skipNode)
        {
            _pathIndex++;
            _skipNode = false;

            if (_pathNodeCount > _pathIndex)
            {
                _targetDir = _pathNodes[_pathIndex] - _transform.position;
                disSqr = _targetDir.sqrMagnitude;
                _targetSqrDis = disSqr;
                _targetDir.Normalize();

                // During a sprint the facing is not turned toward each new node.
                if (!_isSprinting)
                {
                    SetFacingTarget(_pathNodes[_pathIndex], AngularBlendingTime);
                }
            }
            else
            {
                _pathIndex = 0;
                IsMoving = false;
            }
        }

        if (IsMoving)
        {
            // disSqr was measured before this step, so a larger value than the stored
            // _targetSqrDis means the node was overshot.
            if (_targetSqrDis >= disSqr)
            {
                _transform.position += _targetDir * Speed * deltaTime;
                _targetSqrDis = disSqr;
            }
            else
            {
                if (_pathIndex + 1 == _pathNodeCount)
                {
                    _pathIndex = 0;
                    IsMoving = false;
                }
                else
                {
                    // When an intermediate node is overshot, the transform snaps onto it and
                    // _skipNode makes the next update advance without a distance check.
                    _transform.position = _pathNodes[_pathIndex];
                    _skipNode = true;
                }
            }
        }
    }

    private void UpdateRotation(float deltaTime)
    {
        if (_isRotating)
        {
            // _angularBlending rises by deltaTime / _blendingTime, so with blendTime 0.2 it
            // reaches 1 after 0.2 seconds of frames. The rotation ends on the first update where
            // it exceeds 1.
            _angularBlending += deltaTime / _blendingTime;
            _transform.rotation = Quaternion.Lerp(_oriRot, _steeringRot, _angularBlending);
            if (_angularBlending > 1f)
            {
                _isRotating = false;
            }
        }
    }


    public void Stop(bool stopMov, bool stopRot)
    {
        if (stopMov)
        {
            IsMoving = false;
            _pathIndex = 0;
        }
        if (stopRot)
        {
            _isRotating = false;
        }
    }

    public bool SetDestination(Vector3 dest, float stopDistance)
    {
        // A sprint's path cannot be replaced until StopMove clears the sprint flag.
        if (IsSprinting) { return false; }

        // Already inside the stop radius and idle counts as arrived, so no path is built.
        if (Vector3.Distance(dest, _transform.position) <= stopDistance && !IsMoving)
        {
            Stop(true, false);
            return false;
        }

        // The goal is snapped to the nearest NavMesh point within 1 unit; a goal farther from the
        // mesh is rejected.
        if (NavMesh.SamplePosition(dest, out _hit, 1f, Utility.NavDefaultLayer))
        {
            dest = _hit.position;
            if (_destination != dest)
            {
                if (NavMesh.CalculatePath(_transform.position, dest, Utility.NavDefaultLayer, _path))
                {
                    _destination = dest;
                    _pathNodes = _path.corners;
                    _pathNodeCount = _pathNodes.Length;
                    _pathIndex = 0;
                    _stopDisFactor = Mathf.Pow(stopDistance + StoppingDistance, 2);
                    IsMoving = true;
                    return true;
                }
            }
            else if (!IsMoving)
            {
                // The same destination while idle resumes the stored path from node 0.
                IsMoving = true;
                return true;
            }
        }
        return false;
    }

    public bool SetFacingTarget(Vector3 target, float blendTime)
    {
        _oriRot = _transform.rotation;
        _steeringRot = Quaternion.LookRotation(target - _transform.position);
        if (_steeringRot == _oriRot)
        {
            return false;
        }
        _isRotating = true;
        _angularBlending = 0;
        _blendingTime = blendTime;
        return true;
    }

    public void StartMove(Vector3 dir, float distance, float speed)
    {
        Stop(true, true);
        _sprintSpeed = speed;
        Vector3 dest = _transform.position + dir * distance;
        // NavMesh.Raycast returns true when the line is blocked, and the sprint then ends at the
        // blocking point.
        if (NavMesh.Raycast(_transform.position, dest, out _hit, Utility.NavDefaultLayer))
        {
            dest = _hit.position;
        }
        SetDestination(dest, 0); //set stopping distance to 0
        // The flag is set only after SetDestination has run, because SetDestination returns false
        // while sprinting.
        _isSprinting = true;
    }

    public void StopMove()
    {
        _isSprinting = false;
        IsMoving = false;
    }

    public void StopRotation()
    {
        _isRotating = false;
    }

    public void Update()
    {
        if (_transform == null)
            return;

        float deltaTime = TimeService.GameDeltaTime;
        if (IsMoving)
        {
            UpdatePosition(deltaTime);
        }
        if (_isRotating)
        {
            UpdateRotation(deltaTime);
        }
    }

    public void EnableCollition()
    {
        _navAgent.enabled = true;
    }

    public void DisableCollition()
    {
        _navAgent.enabled = false;
    }

    public static float CalculatePathLength(Vector3 startPos, Vector3 endPos)
    {
        float length = 0;
        NavMeshPath path = new NavMeshPath();
        if (NavMesh.CalculatePath(startPos, endPos, Utility.NavDefaultLayer, path))
        {
            if (path.status == NavMeshPathStatus.PathComplete)
            {
                // The path length is the sum of the distances between corners: corners (0,0,0),
                // (3,0,4) and (3,0,10) give 5 + 6 = 11. The method returns -1 when no path is
                // found or the path is incomplete.
                for (int i = 1, size = path.corners.Length; i < size; i++)
                {
                    length += Vector3.Distance(path.corners[i - 1], path.corners[i]);
                }
                return length;
            }
        }
        return -1;
    }
}
