/*
 * Draws a beam built from three sprites, a fixed start piece, a middle piece stretched every frame
 * and an end piece that travels. Init measures each sprite's width in world units, lays the pieces
 * end to end and tweens the end piece outward at 75 units per second. Update scales the middle
 * piece so it fills the gap between start and end. When the tween finishes, the object is
 * destroyed after a short delay and the owning KamehaSkill is told the beam hit.
 */
using AFramework;
using DG.Tweening;
using Stickman.Game.Interface;
using Stickman.Config;
using Stickman.Manager;
using UnityEngine;

namespace Stickman.Game
{
    public class Kameha : MonoBehaviour
    {
        public float Speed = 0.5f;

        public Transform StartPoint;
        public Transform MidPoint;
        public Transform EndPoint;

        private Skill mSkill;
        private Vector3 mTargetPos;
        /// <summary>
        /// World widths of the three sprites, measured in Init and used by Update to size the
        /// middle piece.
        /// </summary>
        private float mStartSprWidth, mMidSprWidth, mEndSprWidth;

        public void Init(Skill _skill, Vector3 _targetPos)
        {
            mSkill = _skill;
            mTargetPos = _targetPos;

            StartPoint.gameObject.SetActive(true);
            MidPoint.gameObject.SetActive(true);
            EndPoint.gameObject.SetActive(true);

            SpriteRenderer sprRender = StartPoint.GetComponent<SpriteRenderer>();
            // Pixel width divided by pixels per unit gives the width in world units; a 200-pixel
            // sprite at 100 pixels per unit is 2 units wide.
            mStartSprWidth = sprRender.sprite.rect.size.x / sprRender.sprite.pixelsPerUnit;
            sprRender = MidPoint.GetComponent<SpriteRenderer>();
            mMidSprWidth = MidPoint.GetComponent<SpriteRenderer>().sprite.rect.size.x / sprRender.sprite.pixelsPerUnit;
            sprRender = EndPoint.GetComponent<SpriteRenderer>();
            mEndSprWidth = EndPoint.GetComponent<SpriteRenderer>().sprite.rect.size.x / sprRender.sprite.pixelsPerUnit;

            // Shifts the aim point 0.1 toward negative z.
            mTargetPos += new Vector3(0f, 0f, -0.1f);

            //mid
            MidPoint.position = StartPoint.position + new Vector3(mStartSprWidth, 0f, 0f);
            //end
            EndPoint.position = StartPoint.position + StartPoint.right * (mStartSprWidth + mEndSprWidth);
            // The path ends at x 20 whatever the target's x, using only the target's height and
            // depth.
            Vector3[] path = { EndPoint.position, new Vector3(20, mTargetPos.y, mTargetPos.z)};
            // Duration is the 2D distance over 75, so 15 units takes 0.2 seconds.
            EndPoint.DOPath(path, ((Vector2)path[0] - (Vector2)path[1]).magnitude / 75f).SetEase(Ease.Linear).OnComplete(OnHitTarget);
            SoundManager.instance.PlaySFX(GameDefaultConfig.Sound_Sfx_KameBlast);
        }

        private void Update()
        {
            var midScale = MidPoint.localScale;
            // Gap left between the end pieces divided by the middle width gives its x scale; a gap
            // of 12 minus widths 1 and 1 over a middle width of 2 gives 5, and a negative gap
            // clamps to 0.
            midScale.x = Mathf.Max(0f, (EndPoint.transform.localPosition.x - StartPoint.transform.localPosition.x - mStartSprWidth - mEndSprWidth) / mMidSprWidth);
            MidPoint.localScale = midScale;
        }

        protected void OnHitTarget()
        {
            // The beam stays visible for 0.3 seconds after the skill is notified.
            Destroy(gameObject, 0.3f);
            (mSkill as KamehaSkill).OnHitTarget();
        }
    }
}
