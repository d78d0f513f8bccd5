/*
 * Spawns a black-hole particle object at the attached BoxCollider2D's center, then advances
 * normalized time to 1 over fTimeLife seconds and removes both the particles and this component.
 */
using UnityEngine;
using DG.Tweening;

using Stickman.Manager;
using Stickman.Game;

public class BossAppearFX : MonoBehaviour
{
    public float fTimeLife = 2;
    public AnimationCurve Curve;
    private float fTime = 0;
    private GameObject mParticleObj;

    // Use this for initialization
    void Start()
    {
        mParticleObj = Instantiate(ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Enemy/Effect/blackHole.prefab"), transform);
        BoxCollider2D boxCol = GetComponent<BoxCollider2D>();
        mParticleObj.transform.position = boxCol.bounds.center + new Vector3(0, 0, -0.1f);
    }

    // Update is called once per frame
    void Update()
    {
        // Normalized progress: with fTimeLife 2, fTime reaches 1 after two seconds at any frame
        // rate.
        fTime += Time.deltaTime / fTimeLife;            // 전체 애니메이션 시간

        if (fTime >= 1f)
        {
            if (mParticleObj != null)
            {
                Destroy(mParticleObj);
            }
            // Removes only this component; the GameObject stays.
            Destroy(this);
        }
    }
}
