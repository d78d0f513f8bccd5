/*
 * Plays a boss death sequence on an object with an EnemyGraphic: the graphic's animation is
 * paused, then two coroutines run side by side. One drifts the object up, hides the shadow, grows
 * it and fades the tint to transparent black, then calls OnDoneAnimationDead. The other shakes the
 * camera and scatters explosion prefabs. Update pushes the tweened tint into the graphic every
 * frame, so the fade shows only while this component lives.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Stickman.Game;

public class BossDieFX : MonoBehaviour
{
    public float fTimeLife = 2;

    private Color mAdditionColor;
    private Color mTintColor;
    private Stickman.Game.EnemyGraphic mCharacterGraphic;
    private GameObject DieFXPrefab;
    private GameObject ShadowObj;

    // Use this for initialization
    void Start()
    {
        mCharacterGraphic = GetComponent<EnemyGraphic>();

        // Either object may be null; both coroutines check before use.
        DieFXPrefab = mCharacterGraphic.GetDieFXPrefab();
        ShadowObj = mCharacterGraphic.GetShadowObj();

        mAdditionColor = Color.black;
        mTintColor = Color.white;

        mCharacterGraphic.Pause();

        StartCoroutine(CRBossDieFX());
        StartCoroutine(CRAddExplosionFX());
    }

    IEnumerator CRAddExplosionFX()
    {
        // Explosions spawn at 0.5, 0.5, 1.0, 1.4 and 1.6 seconds after start.
        yield return new WaitForSeconds(0.5f);

        Camera.main.GetComponent<CameraScale>().ShakeCamera(0.3f, 1.7f);

        if (DieFXPrefab != null)
        {
            GameObject fx = GameObject.Instantiate(DieFXPrefab);
            // Random.Range(-1,1)+2 places each explosion 1 to 3 units above the object and within
            // one unit sideways.
            fx.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f) + 2f, -0.2f);

            fx = GameObject.Instantiate(DieFXPrefab);
            fx.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f) + 2f, -0.2f);

            yield return new WaitForSeconds(0.5f);

            fx = GameObject.Instantiate(DieFXPrefab);
            fx.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f) + 2f, -0.2f);

            yield return new WaitForSeconds(0.4f);

            fx = GameObject.Instantiate(DieFXPrefab);
            fx.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f) + 2f, -0.2f);

            yield return new WaitForSeconds(0.2f);

            fx = GameObject.Instantiate(DieFXPrefab);
            fx.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f) + 2f, -0.2f);
        }
    }

    IEnumerator CRBossDieFX()
    {
        transform.DOLocalMove(transform.localPosition + new Vector3(0, 2), 2f);

        yield return new WaitForSeconds(0.1f);

        DOTween.To(() => mAdditionColor, x => mAdditionColor = x, new Color(0.7f, 0.7f, 0.7f, 1f), 1.5f);

        if (ShadowObj != null)
            ShadowObj.SetActive(false);

        yield return new WaitForSeconds(1.6f);

        transform.DOScale(transform.localScale * 1.5f, 0.5f);
        // The tint goes from white to fully transparent black over 0.5 s while the scale grows 1.5
        // times.
        DOTween.To(() => mTintColor, x => mTintColor = x, new Color(0f, 0f, 0f, 0f), 0.5f);
       
        yield return new WaitForSeconds(0.7f);

        // Runs 2.4 s after start (0.1 + 1.6 + 0.7), 0.2 s after the fade ends.
        mCharacterGraphic.OnDoneAnimationDead();
    }

    void Update()
    {
        // Before the fade tween starts this keeps the graphic tinted white.
        mCharacterGraphic.SetTintColor(mTintColor);
    }
}
