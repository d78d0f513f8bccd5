/*
 * Holds the parsed game configuration tables that other managers read through the singleton
 * instance. Init loads seven of them from fixed JSON asset paths through ConfigLoader.
 * LoadFirebaseConfig can later replace the chapter reward table with JSON found under the save
 * path's OnlineConfig folder.
 */
using UnityEngine;
using System.IO;
using Stickman.Manager;
using SickDev.LitJsonExtra;

namespace Stickman.Config
{
    public class ConfigManager : AFramework.Singleton<ConfigManager>
    {
        public ConfigHeroes mConfigHeroes;
        public ConfigEnemies mConfigEnemies;
        public ConfigQuest mConfigQuests;
        public ConfigEquipmentTemplate mConfigEquipmentTemplate;
        public ConfigLevelNormalMode mConfigLevelNormalMode;
        public FormularArray mFormularArray;
        public ConfigAchievement mConfigAchievement;
        public ConfigChapterReward mConfigChapterReward;

        private bool mIsInited = false;
        public void Init()
        {
            if (mIsInited)
            {
                return;
            }
            // Each call fills the field passed by ref; the chapter reward table loaded here is the
            // bundled one, so calling Init after LoadFirebaseConfig puts the bundled table back
            // over the online one.
            AFramework.ConfigLoader.LoadDataConfig(ref mConfigHeroes, "Assets/App/Dlc/HD/Common/Config/Config_Hero.json");
            AFramework.ConfigLoader.LoadDataConfig(ref mConfigEnemies, "Assets/App/Dlc/HD/Common/Config/Config_Enemy.json");
            AFramework.ConfigLoader.LoadDataConfig(ref mConfigEquipmentTemplate, "Assets/App/Dlc/HD/Common/Config/Config_EquipmentTemplate.json");
            AFramework.ConfigLoader.LoadDataConfig<ConfigLevelNormalMode>(ref mConfigLevelNormalMode, "Assets/App/Dlc/HD/Common/Config/ConfigLevelNormalMode.json");
            AFramework.ConfigLoader.LoadDataConfig<FormularArray>(ref mFormularArray, "Assets/App/Dlc/HD/Common/Config/FormulaArray.json");
            AFramework.ConfigLoader.LoadDataConfig<ConfigAchievement>(ref mConfigAchievement, "Assets/App/Dlc/HD/Common/Config/Config_Achievement.json");
            AFramework.ConfigLoader.LoadDataConfig<ConfigChapterReward>(ref mConfigChapterReward, "Assets/App/Dlc/HD/Common/Config/ConfigChapterReward.json");
        }

        /// <summary>
        /// Returns false and leaves the current tables as they are if
        /// ConfigChapterEnemyBalance.json or ConfigChapterReward.json under savePath/OnlineConfig
        /// is missing or empty. Only when both exist with content is the reward table replaced from
        /// the second file's text and true returned.
        /// </summary>
        public bool LoadFirebaseConfig()
        {
            string savePath = AFramework.Utility.GetSavePath();
            string onlineConfigFolder = savePath + "/OnlineConfig";
            string filePath = onlineConfigFolder + "/ConfigChapterEnemyBalance.json";
            if(System.IO.File.Exists(filePath) == false)
            {
                return false;
            }
            string content = System.IO.File.ReadAllText(filePath);
            if(string.IsNullOrEmpty(content))
            {
                return false;
            }

            filePath = onlineConfigFolder + "/ConfigChapterReward.json";
            if(System.IO.File.Exists(filePath) == false)
            {
                return false;
            }
            content = System.IO.File.ReadAllText(filePath);
            if(string.IsNullOrEmpty(content))
            {
                return false;
            }
            AFramework.ConfigLoader.LoadDataConfigFromString<ConfigChapterReward>(ref mConfigChapterReward, content);
            return true;
        }
    }
}
