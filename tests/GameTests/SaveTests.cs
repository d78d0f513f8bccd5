/*
 * Round-trips every registered save holder and feeds GameDataManager broken saves. The first test
 * changes gold, stage, a gift, a bundle, equipment and a boss intro, then saves. It reloads each
 * holder from the file named by its key plus ".json" in the data folder that Play.Boot returns,
 * and checks both the JSON text and the game values. Holders() reaches SaveGameManager's private
 * holder dictionaries by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AFramework;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Save round-trips through the game's own save holders and JsonUtility.</summary>
    public class SaveTests
    {
        /// <summary>
        /// Yields the mMandatory entries before the mOptional ones. A renamed field makes GetField
        /// return null, so GetValue throws; a different field type fails the cast.
        /// </summary>
        static IEnumerable<KeyValuePair<string, ISaveData>> Holders()
        {
            foreach (string group in new[] { "mMandatory", "mOptional" })
            {
                var parts = (Dictionary<string, ISaveData>)typeof(SaveGameManager).GetField(group, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SaveGameManager.instance);
                foreach (var part in parts)
                {
                    yield return part;
                }
            }
        }

        [Fact]
        public void EverySaveHolderReadsBackWhatItWrote()
        {
            string data = Play.Boot();
            StagesManager.instance.ChangeStage(7);
            Play.Wait(2f);
            // The expected total is taken before the gold is added, so the later comparison
            // catches gold that is added but not saved or not loaded back.
            BigInteger gold = GameDataManager.instance.GetCurrentGold() + (BigInteger)"98765432109876543210987654321.25";
            GameDataManager.instance.AddGold((BigInteger)"98765432109876543210987654321.25");
            GameDataManager.instance.ClaimGift("SOMECODE");
            GameDataManager.instance.BundleGetData(PopupAllShop_PackageTab.FingerPack);
            InventoryManager.instance.AddEquipment(InventoryManager.instance.GenerateEquipment(1));
            SettingManager.instance.ViewBossIntro(3);
            int heroes = ((HeroesManager.HeroData)HeroesManager.instance.GetData()).HeroDataList.Count;
            int items = ShopTests.Equipments();
            Assert.True(heroes >= 2);
            SaveGameManager.instance.Save(true, true);

            List<string> keys = new List<string>();
            foreach (var part in Holders())
            {
                string saved = File.ReadAllText(Path.Combine(data, part.Key + ".json"));
                part.Value.SetData(saved);
                // Loading the file and serializing again must give the same text, so any field
                // that SetData drops or changes shows up as a difference.
                Assert.Equal(saved, JsonUtility.ToJson(part.Value.GetData()));
                keys.Add(part.Key);
            }
            // These four keys must be among the registered holders, so the loop above cannot pass
            // by finding none.
            Assert.Contains("gamedata", keys);
            Assert.Contains("heroesdata", keys);
            Assert.Contains("InventoryData", keys);
            Assert.Contains("gamesetting", keys);

            // The values read back, not only the text.
            Assert.True(GameDataManager.instance.GetCurrentGold() == gold);
            Assert.Equal(7, GameDataManager.instance.GetModeData(0)[-1].Level);
            Assert.True(GameDataManager.instance.IsGiftClaimed("SOMECODE"));
            Assert.True(((GameData)GameDataManager.instance.GetData()).BundleData.ContainsKey(PopupAllShop_PackageTab.FingerPack));
            Assert.Equal(heroes, ((HeroesManager.HeroData)HeroesManager.instance.GetData()).HeroDataList.Count);
            Assert.Equal(items, ShopTests.Equipments());
            Assert.True(SettingManager.instance.IsBossIntroPlayed(3));
        }

        [Fact]
        public void GameDataFromAnEmptyOrOddSave()
        {
            Play.Boot();
            GameDataManager.instance.SetData("");
            Assert.Equal(0, GameDataManager.instance.GetCurrentDiamond());
            Assert.True(GameDataManager.instance.GetCurrentGold() == 0);
            Assert.Equal(1, GameDataManager.instance.GetModeData(0)[-1].Level);
            // A save cut off mid-write reads as a new game too.
            GameDataManager.instance.AddDiamond(5);
            GameDataManager.instance.SetData("{\"Diamond\":7,\"Gold\":");
            Assert.Equal(0, GameDataManager.instance.GetCurrentDiamond());
            Assert.True(GameDataManager.instance.IsReady());

            // A negative diamond count is clamped; a save without claimed chapters can still claim one, once.
            string save = JsonUtility.ToJson(GameDataManager.instance.GetData()).Replace("\"Diamond\":0", "\"Diamond\":-5").Replace(",\"MapProgressClaimed\":[]", "");
            GameDataManager.instance.SetData(save);
            Assert.Equal(0, GameDataManager.instance.GetCurrentDiamond());
            // Claiming chapter 1 pays 50 diamonds only the first time: the balance goes from 0 to
            // 50, and the second call returns false without paying.
            Assert.True(GameDataManager.instance.EarnMapProgresss(1));
            Assert.False(GameDataManager.instance.EarnMapProgresss(1));
            Assert.Equal(50, GameDataManager.instance.GetCurrentDiamond());
        }
    }
}
