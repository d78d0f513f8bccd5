namespace AFramework
{
    /// <summary>
    /// Where a notice (a red badge) is shown. Several names may share a value: writers and readers
    /// of one notice name it from their own side.
    /// </summary>
    public enum eNoticeLocation
    {
        // The battle HUD's buttons; MiniHud is on while Gacha, Casino or Achievement is.
        BattleHud_MiniHud = 0,
        BattleHud_Gacha = 1,
        BattleHud_Casino = 2,
        BattleHud_Achievement = 3,
        BattleHud_BundlePack = 4,
        /// <summary>
        /// Not a place: the distance between two heroes' evolution notices.
        /// </summary>
        EVOLUTION_OFFSET = 5,
        /// <summary>
        /// The HUD's hero screen button: on while any hero block or new hero notice is.
        /// </summary>
        BattleHud_PopupHeroInfo = 6,

        // The hero screen's tabs (in TabButton order) and buttons; they are linked to the
        // selected hero's notices.
        PopupHeroInfo_Hero_TabLevelUp = 10,
        PopupHeroInfo_Hero_TabSkillUp = 11,
        PopupHeroInfo_Hero_TabEquipment = 12,
        PopupHeroInfo_Hero_LevelUp = 13,
        PopupHeroInfo_Hero_SkillUp = 14,
        PopupHeroInfo_Hero_EvolUp = 15,

        // A block of 5 per hero from BattleHud_HeroTab_Hero + 5 * id: the hero's own notice (on
        // while any of the next four is), then level-up, skill-up, new equipment and evolution.
        BattleHud_HeroTab_Hero = 100,
        PopupHeroInfo_Hero_Base = BattleHud_HeroTab_Hero,
        Hero_Upgrade_0 = BattleHud_HeroTab_Hero + 1,
        PopupHeroInfo_Hero_TabLevel = Hero_Upgrade_0,
        Hero_Skill_0 = BattleHud_HeroTab_Hero + 2,
        PopupHeroInfo_Hero_TabSkill = Hero_Skill_0,
        EQUIPMENT_1 = BattleHud_HeroTab_Hero + 3,
        Hero_Evol1 = BattleHud_HeroTab_Hero + 4,
        PopupHeroInfo_Hero_Evol = Hero_Evol1,

        // One "new hero" notice per hero from Hero1 + id.
        Hero1 = 200,
        PopupHeroInfo_HeroNew_Base = Hero1,
        BattleHud_PopupHeroInfo_Hero = Hero1,
    }
}
