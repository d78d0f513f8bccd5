/*
 * Plays a timed evolution cut scene for one hero on a UI overlay. StartEvolutionCutScene hides
 * both portraits and strips effect components left from an earlier run, then starts the
 * CREvolutionCutScene coroutine. The coroutine fades in the background Image and fills the name,
 * stat, star and skill texts for the current evolution level. It then swaps the old portrait for
 * the evolved one with shader effects and rewrites the texts for the next level. IsOnCutScene
 * reads true from the start call until the coroutine hides everything and invokes the caller's
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AFramework;
using DG.Tweening;
using Stickman.UI;
using Stickman.Game;

public class CutSceneManager : SingletonMono<CutSceneManager>
{
    [HideInInspector]
    public System.Action EventOnFinished;

    private bool m_InCutScene = false;
    public bool IsOnCutScene { get { return m_InCutScene; } }

    public GameObject CutSceneObjs;
    public GameObject BeforeEvolEffect;
    public GameObject AfterEvolEffect;
    public GameObject CharacterImage;
    public GameObject EvolvedCharacterImage;
    public Material EvolutionMaterial;
    public GameObject[] Stars;
    public Text SkillDescriptionText;
    public Text SkillLevelText;
    public Image SkillImage;
    public Text HPText;
    public Text DamageText;
    public Text NameText;

    /// <summary>
    /// Background Image on this same GameObject, fetched in Start; Start must have run before a cut
    /// scene begins or the coroutine's fade hits a null reference.
    /// </summary>
    private Image mBG = null;

    private void Start()
    {
        mBG = GetComponent<Image>();
    }

    void OnFinishCutScene()
    {
        m_InCutScene = false;
    }

    public void StartEvolutionCutScene(HeroLogic heroLogic, Stickman.Game.CharacterInfo characterInfo, CharacterStat characterStat, System.Action callback)
    {
        m_InCutScene = true;

        BeforeEvolEffect.SetActive(false);
        AfterEvolEffect.SetActive(false);
        
        // Clears the shader material and EvolutionEffectController that a previous run left on
        // both images; the coroutine adds a fresh controller every run, so without this they would
        // pile up. Destroy is deferred to the end of the frame, but the new controller is only
        // added after the 0.8 second wait.
        CharacterImage.GetComponent<Image>().material = null;
        EvolutionEffectController evolutionFX = CharacterImage.GetComponent<EvolutionEffectController>();
        if (evolutionFX != null)
            Destroy(evolutionFX);

        EvolvedCharacterImage.GetComponent<Image>().material = null;
        evolutionFX = EvolvedCharacterImage.GetComponent<EvolutionEffectController>();
        if (evolutionFX != null)
            Destroy(evolutionFX);

        CharacterImage.SetActive(false);
        EvolvedCharacterImage.SetActive(false);

        StartCoroutine(CREvolutionCutScene(heroLogic,characterInfo, characterStat,callback));
    }
    IEnumerator CREvolutionCutScene(HeroLogic heroLogic, Stickman.Game.CharacterInfo characterInfo, CharacterStat characterStat, System.Action callback)
    {
        ////////////////////////////////////////////////////////////////////////////
        // Startup
        CutSceneObjs.SetActive(true);
        mBG.enabled = true;
        mBG.color = new Color(0, 0, 0, 0);
        mBG.DOFade(1, 0.2f);

        NameText.text = characterInfo.Name;
        // Turns the value from EvolveStatBoost for the level being left into a multiplier by
        // adding 100 and dividing by 100; the later stats step repeats this with the evolved
        // level, so the texts first show the old base stats and then the new ones.
        float boost = (100 + HeroLogic.EvolveStatBoost(characterInfo.id, characterStat.EvolutionLevel - 1)) / 100;
        HPText.text = "Base Hp: " + (characterStat.Hp * boost).ToDisplayString();
        DamageText.text = "Base Dmg: " + (characterStat.Damage * boost).ToDisplayString();
        // Lights the first EvolutionLevel stars: with EvolutionLevel 2, stars 0 and 1 are on; the
        // later update tests i <= EvolutionLevel and so also lights star 2.
        for (int i = 0; i < Stars.Length; ++i)
            Stars[i].SetActive(i <= characterStat.EvolutionLevel - 1);
        // Only the first passive skill of the first evolution entry is shown; its Damage times the
        // evolution level fills the description's format placeholder, and the later update
        // multiplies by EvolutionLevel + 1 instead.
        SkillImage.sprite = ResourceManager.Load<Sprite>(characterInfo.EvolutionLevelInfos[0].PassiveSkills[0].AvatarPath);
        SkillDescriptionText.text = string.Format(characterInfo.EvolutionLevelInfos[0].PassiveSkills[0].Description, (characterInfo.EvolutionLevelInfos[0].PassiveSkills[0].Damage.ToInt() * characterStat.EvolutionLevel));
        SkillLevelText.text = string.Format("Skill Level: {0}", characterStat.EvolutionLevel);

        // The animation index is one below the displayed level: the old portrait uses
        // EvolutionLevel − 1 while the texts show EvolutionLevel, and the evolved portrait uses
        // EvolutionLevel while the texts move to EvolutionLevel + 1.
        UIGlobalInfo.UpdateUIHeroAnimation(CharacterImage.GetComponent<Animator>(), characterInfo.Name, characterStat.EvolutionLevel - 1);
        BeforeEvolEffect.SetActive(true);
        CharacterImage.SetActive(true);
        EvolvedCharacterImage.SetActive(false);

        // The five waits add up to 7.3 seconds (0.8 + 1.5 + 1 + 1.5 + 2.5) between the start call
        // and the callback.
        yield return new WaitForSeconds(0.8f);

        ////////////////////////////////////////////////////////////////////////////
        // Begin effect
        CharacterImage.GetComponent<Image>().material = new Material(EvolutionMaterial.shader);
        // Each image gets a new Material built from EvolutionMaterial's shader rather than the
        // EvolutionMaterial asset itself, so the two portraits never share one material instance.
        CharacterImage.AddComponent<EvolutionEffectController>().StartFX(2, false);
        AfterEvolEffect.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        ////////////////////////////////////////////////////////////////////////////
        // Switch character
        UIGlobalInfo.UpdateUIHeroAnimation(EvolvedCharacterImage.GetComponent<Animator>(), characterInfo.Name, characterStat.EvolutionLevel);
        CharacterImage.SetActive(false);
        EvolvedCharacterImage.SetActive(true);
        EvolvedCharacterImage.GetComponent<Image>().material = new Material(EvolutionMaterial.shader);
        EvolvedCharacterImage.AddComponent<EvolutionEffectController>().StartFX(2, true);

        yield return new WaitForSeconds(1f);

        ////////////////////////////////////////////////////////////////////////////
        // Continue effect
        AfterEvolEffect.SetActive(false);

        yield return new WaitForSeconds(1.5f);

        ////////////////////////////////////////////////////////////////////////////
        // Update stats, stop effect
        AfterEvolEffect.SetActive(false);
        boost = (100 + HeroLogic.EvolveStatBoost(characterInfo.id, characterStat.EvolutionLevel)) / 100;
        HPText.text = "Base Hp: " + (characterStat.Hp * boost).ToDisplayString();
        DamageText.text = "Base Dmg: " + (characterStat.Damage * boost).ToDisplayString();
        for (int i = 0; i < Stars.Length; ++i)
            Stars[i].SetActive(i <= characterStat.EvolutionLevel);
        SkillDescriptionText.text = string.Format(characterInfo.EvolutionLevelInfos[0].PassiveSkills[0].Description, (characterInfo.EvolutionLevelInfos[0].PassiveSkills[0].Damage.ToInt() * (characterStat.EvolutionLevel + 1)));
        SkillLevelText.text = string.Format("Skill Level: {0}", characterStat.EvolutionLevel + 1);

        yield return new WaitForSeconds(2.5f);

        ////////////////////////////////////////////////////////////////////////////
        // Evolution finished
        m_InCutScene = false;
        // The flag is cleared and every cut-scene object hidden before the callback runs, so the
        // callback sees the scene already closed.
        mBG.enabled = false;
        CutSceneObjs.SetActive(false);
        BeforeEvolEffect.SetActive(false);
        EvolvedCharacterImage.SetActive(false);

        // The callback is optional; a null one is skipped.
        if (callback != null)
            callback();
    }

    public void ForceStopCoroutine(object routine)
    {
    }
}
