/*
 * Drives a teleport-style dissolve on the attached UI Image's material. StartFX sets the texture,
 * color and starting fade; Update then moves _Fade toward 1, or toward 0 when reverting, keeping
 * _Alpha at half of _Fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvolutionEffectController : MonoBehaviour
{
    private Material mMaterial;
    private float mDuration;
    private float mFade;
    private bool mIsRevert;
    private bool mStarted;

    public void StartFX(float duration, bool isRevert)
    {
        mDuration = duration;
        mStarted = true;
        mIsRevert = isRevert;

        mMaterial = GetComponent<Image>().material;

        mFade = isRevert ? 1 : 0;
        mMaterial.SetTexture("_MainTex2", ResourceManager.Load<Texture2D>("Assets/App/Dlc/HD/Common/Textures/_2dxFX_Teleportation2.jpg"));
        mMaterial.SetFloat("_Fade", mFade);
        mMaterial.SetColor("TeleportationColor", new Color(0f, 0.5f, 1f, 1f));
        mMaterial.SetFloat("_HDR_Intensity", 1f);
        mMaterial.SetFloat("_Alpha", mFade / 2f);
    }

    void Update()
    {
        if (!mStarted)
        {
            return;
        }

        // Example: duration 0.5 with revert drops fade by 2 per second, from 1 to 0 in 0.5 s; the
        // clamp holds the end value.
        mFade += (mIsRevert ? -1 : 1) * Time.deltaTime / mDuration;
        mFade = Mathf.Clamp(mFade, 0, 1);
        mMaterial.SetFloat("_Alpha", mFade / 2f);
        mMaterial.SetFloat("_Fade", mFade);
    }
}
