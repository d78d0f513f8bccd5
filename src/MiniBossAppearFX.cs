/*
 * Makes a Spine character appear when StartEffect is called: a smoke prefab is attached as a
 * child, skeleton alpha is tweened from 0.5 to 1 over TimeLife, and the parent's scale pops from
 * half to its original size in half that time. Update copies the tweened alpha into the skeleton
 * each frame until normalized time reaches 1, then removes this component.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class MiniBossAppearFX : MonoBehaviour
{
    public float TimeLife = 1f;

    private SkeletonAnimation mSkeletonAnimation;
    private float fTime = 0f;
    private bool mEffectStarted = false;
    private float mAlpha = 0.5f;

    void Start()
    {
        mSkeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    public void StartEffect()
    {
        mEffectStarted = true;

        var smokeObject = Instantiate(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Smoke.prefab"), transform.position, Quaternion.identity);
        smokeObject.transform.SetParent(transform, false);
        smokeObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);

        // StartEffect may run before Start, so the skeleton is fetched here if still unset.
        if (mSkeletonAnimation == null)
        {
            mSkeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        mAlpha = 0.5f;
        var color = mSkeletonAnimation.Skeleton.GetColor();
        color.a = mAlpha;
        mSkeletonAnimation.Skeleton.SetColor(color);
        DOTween.To(() => mAlpha, x => mAlpha = x, 1f, TimeLife);

        // The parent must exist; with the default TimeLife of 1 it scales back up in 0.5 s.
        var origScale = transform.parent.transform.localScale;
        transform.parent.localScale = origScale*0.5f;
        transform.parent.DOScale(origScale, TimeLife/2f);
    }
    
    void Update()
    {
        if (!mEffectStarted)
        {
            return;
        }

        var color = mSkeletonAnimation.Skeleton.GetColor();
        color.a = mAlpha;
        mSkeletonAnimation.Skeleton.SetColor(color);
        fTime += Time.deltaTime / TimeLife;            // 전체 애니메이션 시간

        if (fTime >= 1f)
        {
            // Removes only this component; the smoke child remains.
            DestroyImmediate(this);
        }
    }
}
