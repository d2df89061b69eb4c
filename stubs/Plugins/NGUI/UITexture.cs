// Replacement for NGUI's UITexture: a widget drawing a texture through its material.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] private Material mMat;
    private Shader mShader;
    private bool mDynamic;

    /// <summary>The widget's material; with none set, one is created from the shader (a dynamic material).</summary>
    public Material material
    {
        get
        {
            if (mMat == null)
            {
                mMat = new Material(shader);
                mDynamic = true;
            }
            return mMat;
        }
        set
        {
            if (mMat != value)
            {
                mMat = value;
                mDynamic = false;
                MarkAsChanged();
            }
        }
    }

    public bool hasDynamicMaterial
    {
        get { return mDynamic && mMat != null; }
    }

    public Shader shader
    {
        get
        {
            if (mShader == null)
                mShader = mMat != null ? mMat.shader : Shader.Find("Unlit/Transparent Colored");
            return mShader;
        }
        set
        {
            if (mShader != value)
            {
                mShader = value;
                if (mMat != null)
                    mMat.shader = value;
                MarkAsChanged();
            }
        }
    }
}
