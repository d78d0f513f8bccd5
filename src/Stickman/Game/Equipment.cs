/*
 * Turns an equipment item's computed effect values into live skill-effect components on the owning
 * hero's game object. It keeps those components so that Unequip can remove each one and then empty
 * the list.
 */
using AFramework;
using Stickman.Item;
using Stickman.Manager;
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Stickman.Game
{
    public class Equipment
    {

        int itemId;

        List<ISkillEffect> mEffects = new List<ISkillEffect>();

        public Equipment(int id, EquipmentData item, HeroStat character)
        {
            foreach (var e in item.EffectsValue)
            {
                SkillEffectStat st = new SkillEffectStat();
                st.ClassName = e.Name;
                st.Damage = e.Percentage;
                var heroLogic = Singleton<HeroesManager>.instance.GetHero(character.HeroID);

                // The effect name is resolved as a type in the Stickman.Game.SkillEffect
                // namespace, so each effect Name must match a skill-effect class there.
                ISkillEffect se = heroLogic.gameObject.AddComponent(System.Type.GetType("Stickman.Game.SkillEffect." + st.ClassName)) as ISkillEffect;
                se.Init(heroLogic, st);

                mEffects.Add(se);
            }

            itemId = id;
        }

        public int GetId()
        {
            return itemId;
        }

        public void Unequip()
        {
            foreach (var ef in mEffects)
                ef.Remove();

            mEffects.Clear();
        }
    }
}
