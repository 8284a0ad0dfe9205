namespace Cinemachine.Utility
{
    /// <summary>
    /// Extions to Qiuaternion, to make it easier to use in impementing the
    /// Cinemachine quaternion algebra.
    /// </summary>
    public static class UnityQuaternionExtensions
    {
        /// <summary>
        /// Spherically interpolate between 2 quaternions, but with a constraint to keep
        /// the same reference up direction.  The spherical interpolation will
        /// not roll as the quaternion changes - the reference up will
        /// remain constant, unless the surce and target orientation have opposite
        /// forwards.
        /// </summary>
        /// <param name="qA">Source quaternion.</param>
        /// <param name="qB">Target quaternion.</param>
        /// <param name="t">Interpolation amount, in arbitrary units.</param>
        /// <param name="up">Default up vector, which defines the plane of
        /// rotation for the orientations</param>
        /// <returns>An interpolated quaternion.</returns>
        public static UnityEngine.Quaternion SlerpWithReferenceUp(
            UnityEngine.Quaternion qA, UnityEngine.Quaternion qB,
            float t, UnityEngine.Vector3 up)
        {
            // Project the two forward vectors onto the plane defined by 'up'
            UnityEngine.Vector3 v1 = (qA * UnityEngine.Vector3.forward).ProjectOntoPlane(up);
            UnityEngine.Vector3 v2 = (qB * UnityEngine.Vector3.forward).ProjectOntoPlane(up);

            // If projections are near zero, then back off and just use slerp
            if (v1.AlmostZero() || v2.AlmostZero())
                return UnityEngine.Quaternion.Slerp(qA, qB, t);

            // Find the relative rotation, and interpolate the angles in that space
            UnityEngine.Quaternion rotPlane = UnityEngine.Quaternion.LookRotation(v1, up);
            // Expressing qA and qB relative to qA's flattened frame keeps the Euler angles small
            // and centred on zero, away from their wrap points.
            UnityEngine.Quaternion inv = UnityEngine.Quaternion.Inverse(rotPlane);
            UnityEngine.Quaternion r1 = inv * qA;
            UnityEngine.Quaternion r2 = inv * qB;
            UnityEngine.Vector3 euler1 = r1.eulerAngles;
            UnityEngine.Vector3 euler2 = r2.eulerAngles;
            // LerpAngle takes the short way round each axis. For example, 350 and 10 at t = 0.5
            // give 0, not 180.
            return rotPlane * UnityEngine.Quaternion.Euler(
                UnityEngine.Mathf.LerpAngle(euler1.x, euler2.x, t),
                UnityEngine.Mathf.LerpAngle(euler1.y, euler2.y, t),
                UnityEngine.Mathf.LerpAngle(euler1.z, euler2.z, t));
        }

        /// <summary>Return a normalized quaternion</summary>
        /// <param name="q">The Quaternion to normalize</param>
        /// <returns>Normalized version of the quaternion</returns>
        public static UnityEngine.Quaternion Normalized(this UnityEngine.Quaternion q)
        {
            // The four components are treated as a plain 4-vector. This restores unit length to a
            // quaternion that has drifted after repeated multiplication.
            UnityEngine.Vector4 v = new UnityEngine.Vector4(q.x, q.y, q.z, q.w).normalized;
            return new UnityEngine.Quaternion(v.x, v.y, v.z, v.w);
        }

        /// <summary>
        /// Given a rotation and a worldspace lookad dir, and a worldspace up direction,
        /// calculate the angle to that target from the rotation as an x,y angle pair.
        /// </summary>
        /// <param name="orient">Camera local orientation to modify</param>
        /// <param name="lookAtDir">Worldspace direction in which we want to look</param>
        /// <param name="worldUp">World up</param>
        /// <returns>Camera angles to rotate to look at target, around the Upp axis,
        /// to get most stable orientation.  The angles are Euler (2,1,0),
        /// suitable for setting a VirtualCameraBase's x,y axis fields.</returns>
        public static UnityEngine.Vector2 GetCameraRotationToTarget(
            this UnityEngine.Quaternion orient,
            UnityEngine.Vector3 lookAtDir, UnityEngine.Vector3 worldUp)
        {
            // A zero look direction has no angle to it, so the result is (0, 0), meaning no
            // rotation.
            if (!lookAtDir.AlmostZero())
            {
                // This is our reference frame.  We will manipulate it to look at the target
                UnityEngine.Quaternion toLocal = UnityEngine.Quaternion.Inverse(orient);
                // Up and the target are moved into orient's local frame, so the angles come out
                // relative to orient rather than to the world.
                UnityEngine.Vector3 up = toLocal * worldUp;
                lookAtDir = toLocal * lookAtDir;
                float x = 0;
                // A target straight along up has no horizontal component. Yaw then stays 0 and
                // only pitch is computed.
                UnityEngine.Vector3 flatFwd = lookAtDir.ProjectOntoPlane(up);
                if (!flatFwd.AlmostZero())
                {
                    // This is our reference forward direction
                    UnityEngine.Vector3 refForward = UnityEngine.Vector3.forward.ProjectOntoPlane(up);
                    if (refForward.AlmostZero())
                    {
                        if (UnityEngine.Vector3.Dot(refForward, up) > 0)
                            refForward = UnityEngine.Vector3.down.ProjectOntoPlane(up);
                        else
                            refForward = UnityEngine.Vector3.up.ProjectOntoPlane(up);
                    }
                    // Yaw is signed around up, in the range -180..180.
                    x = refForward.SignedAngle(flatFwd, up);
                }

                // Rotate so that the `forward` direction is the yawed one
                UnityEngine.Quaternion rotZ = UnityEngine.Quaternion.AngleAxis(x, up);

                // Pitch is the angle to the target
                float y = (rotZ * UnityEngine.Vector3.forward).SignedAngle(lookAtDir, rotZ * UnityEngine.Vector3.right);
                // Pitch goes in x and yaw in y, the same layout ApplyCameraRotation reads from
                // rot.
                return new UnityEngine.Vector2(y, x);
            }
            return UnityEngine.Vector2.zero;
        }

        /// <summary>
        /// A Quaternion-based equivalent to Euler angles.  This
        /// gets the angles that can be used to look in a general direction:
        ///  - y is the horizontal angle left/right around the up vector,
        ///    which can be any angle from -180..180
        ///  - x is the vertical angle up/down around the right vector
        /// </summary>
        /// <param name="orient">The quaternion to use as the reference.  Applying
        /// the angles to this quaternion will return "rot" as an output</param>
        /// <param name="rot">The planar rotation (horizontal and vertical only,
        /// no Z element)</param>
        /// <param name="worldUp">The world space up vector for calculating the
        /// horizontal angles.  The object being rotate will rotate around this
        /// vector by the horizontal angle</param>
        /// <returns>The quaternion that represents the reference quaternion
        /// after applying the planar rotation rot</returns>
        public static UnityEngine.Quaternion ApplyCameraRotation(
            this UnityEngine.Quaternion orient, UnityEngine.Vector2 rot, UnityEngine.Vector3 worldUp)
        {
            // Pitch is applied on the right, about orient's own right axis. Yaw is applied on the
            // left, about worldUp in world space. Swapping the two would bring in roll.
            UnityEngine.Quaternion rotX = UnityEngine.Quaternion.AngleAxis(rot.x, UnityEngine.Vector3.right);
            return UnityEngine.Quaternion.AngleAxis(rot.y, worldUp) * orient * rotX;
        }
    }
}
