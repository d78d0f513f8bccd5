/*
 * Raises speed through a static CharacterLogic event rather than the owner's own one. Start
 * subscribes and, for a positive Duration, schedules Remove. Remove and OnDestroy both
 * unsubscribe. Removing a handler that is no longer attached does nothing, so the second call
 * after Destroy is harmless.
 */
using UnityEngine;
using System.Collections;
using Stickman.Game;

namespace Stickman.Game.SkillEffect
{
    public class SpeedBuffAll : MonoBehaviour, ISkillEffect
    {

        private SkillEffectStat mStats;
        private CharacterLogic mOwner;

        public SkillEffectStat Stats { get { return mStats; } }

        public void Init(CharacterLogic owner, SkillEffectStat stats)
        {
            mOwner = owner;
            mStats = stats;
        }

        void Start()
        {
            CharacterLogic.OnBuffAllSpeedEvent += BuffSpeed;
            if (mStats.Duration > 0)
                StartCoroutine(WaitToEndDuration());
        }

        IEnumerator WaitToEndDuration()
        {
            yield return new WaitForSeconds(mStats.Duration);
            Remove();
        }
        void BuffSpeed(ref float _speed)
        {
            // The handler ignores mOwner, so every raise of the static event gets the bonus:
            // Damage 30 adds 0.3 each time. Several live instances stack.
            _speed += mStats.Damage / 100f;
        }

        void OnDestroy()
        {
            // The static event outlives an owner destroyed before Remove runs.
            CharacterLogic.OnBuffAllSpeedEvent -= BuffSpeed;
        }

        public void Remove()
        {
            CharacterLogic.OnBuffAllSpeedEvent -= BuffSpeed;
            Destroy(this);
        }
    }
}
