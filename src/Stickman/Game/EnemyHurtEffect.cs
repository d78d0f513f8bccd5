/*
 * Pauses the attached CharacterGraphic's animation for 0.8 seconds, then resumes it and removes
 * this component; both calls are skipped when no CharacterGraphic is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stickman;

namespace Stickman.Game
{
    public class EnemyHurtEffect : MonoBehaviour
    {
        private CharacterGraphic mCharacterGraphic;


        // Use this for initialization
        void Start()
        {
            mCharacterGraphic = GetComponent<CharacterGraphic>();
            StartCoroutine(CRPauseAnimation());
        }

        private IEnumerator CRPauseAnimation()
        {
            if (mCharacterGraphic != null)
            {
                mCharacterGraphic.Pause();
            }

            yield return new WaitForSeconds(0.8f);

            if (mCharacterGraphic != null)
            {
                mCharacterGraphic.Unpause();
            }

            // Removes only this component, leaving the GameObject.
            Destroy(this);
        }
    }
}
