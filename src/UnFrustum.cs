/*
 * Holds the six bounds of a view volume and whether it is orthographic, all set through the
 * constructor.
 */
using UnityEngine;

public class UnFrustum
{
    public float left;
    public float right;
    public float top;
    public float bottom;
    public float near;
    public float far;
    public bool ortho;

    public UnFrustum(float fLeft, float fRight, float fTop, float fBottom, float fNear, float fFar, bool bOrtho)
    {
        left = fLeft;
        right = fRight;
        top = fTop;
        bottom = fBottom;
        near = fNear;
        far = fFar;
        ortho = bOrtho;
    }
}
