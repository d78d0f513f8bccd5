/*
 * Initialises NoticeManager, then links parent notices to child notices for the battle HUD. The
 * mini HUD notice gets links to three other HUD notices, and the hero-info popup gets links to six
 * hero tabs and six hero popup entries. The loop treats the hero tab notices as six blocks of five
 * consecutive enum values: the first value of each block is the tab, and the next four are its
 * children.
 */
using AFramework;

public class NoticeHelper
{
    public static void SetupNotice()
    {
        Singleton<NoticeManager>.instance.Init();
        
        Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_MiniHud).AddLink(Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_Gacha));
        Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_MiniHud).AddLink(Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_Casino));
        Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_MiniHud).AddLink(Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_Achievement));

        int delta = 5;
        // Integer division: 33 / 5 gives 6, so typeUI takes the offsets 0, 5, 10, 15, 20 and 25
        // from BattleHud_HeroTab_Hero.
        int cnt = 33 / delta;
        for (int i = 0; i < cnt; ++i)
        {
            eNoticeLocation typeUI = eNoticeLocation.BattleHud_HeroTab_Hero + i * delta;

            Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_PopupHeroInfo).AddLink(Singleton<NoticeManager>.instance.GetNotice(typeUI));
            // Unlike the tabs, the popup hero entries are consecutive: offset i runs from
            // BattleHud_PopupHeroInfo_Hero + 0 to + 5.
            Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_PopupHeroInfo).AddLink(Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.BattleHud_PopupHeroInfo_Hero + i));

            
            // Links the block's first value to the four values after it, which fill the gap up to
            // the next block.
            Singleton<NoticeManager>.instance.GetNotice(typeUI).AddLink(Singleton<NoticeManager>.instance.GetNotice(typeUI + 1));
            Singleton<NoticeManager>.instance.GetNotice(typeUI).AddLink(Singleton<NoticeManager>.instance.GetNotice(typeUI + 2));
            Singleton<NoticeManager>.instance.GetNotice(typeUI).AddLink(Singleton<NoticeManager>.instance.GetNotice(typeUI + 3));
            Singleton<NoticeManager>.instance.GetNotice(typeUI).AddLink(Singleton<NoticeManager>.instance.GetNotice(typeUI + 4));
        }
    }
}
