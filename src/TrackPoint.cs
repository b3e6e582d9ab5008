/*
 * Holds a track position with a frame: forward, sideways baseLine and normal, plus horizontal
 * copies of forward and baseLine that accumulate turns. Rotate turns the flat heading, then
 * derives the sloped forward and the normal; Move steps pos along forward.
 */
using System;
using UnityEngine;

public class TrackPoint
{
    public Vector3 pos;
    public Vector3 forward;
    public Vector3 baseLine;
    public Vector3 normal;

    public Vector3 flatForward;
    public Vector3 flatBaseLine;

    public TrackPoint(Vector3 pos_, Vector3 forward_, Vector3 baseLine_)
    {
        pos = pos_;
        forward = forward_;
        baseLine = baseLine_;

        flatForward = forward;
        flatBaseLine = baseLine;

        normal = Vector3.up;
    }

    public TrackPoint(TrackPoint tp_)
    {
        pos = tp_.pos;
        forward = tp_.forward;
        baseLine = tp_.baseLine;

        flatForward = tp_.flatForward;
        flatBaseLine = tp_.flatBaseLine;
    }

    private void Rotate(Quaternion q)
    {
		flatForward = (q * flatForward).normalized;
		flatBaseLine = (q * flatBaseLine).normalized;
    }

    public void Rotate(float yAngle, float slope_, float tilt_)
    {
        Rotate(Quaternion.Euler(0, yAngle, 0));
        forward = flatForward;
        // Replacing y before normalizing tilts forward: slope 0.5 turns (0,0,1) into about
        // (0,0.447,0.894).
        forward.y = slope_;
        forward.Normalize();

        baseLine = flatBaseLine;
        // The normal is cross(forward, baseLine): forward (0,0,1) with baseLine (1,0,0) gives
        // (0,1,0).
        normal = new Plane(pos, pos + forward, pos + baseLine).normal;
    }

    public void Move(float length)
    {
        pos = pos + (forward * length);
    }
}
