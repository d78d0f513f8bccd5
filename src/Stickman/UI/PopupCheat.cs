/*
 * Popup holding a scroll container and a button prefab that AddCheat clones into labelled,
 * clickable entries, plus a lookup of a hero's stats by ID and a callback with the
 * RemoteCertificateValidationCallback signature. Init does nothing beyond setting a flag, so its
 * body runs only once. AddCheat hands the created button back to the caller's callback on click,
 * letting that callback change the entry it came from.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using AFramework;
using Stickman.Game;
using Stickman.Utils;
using Stickman.Manager;
using System;

namespace Stickman.UI
{
    public class PopupCheat : PopupBase
    {
        public GameObject ScrollObj;
        public GameObject ButtonPrefab;

        public GameObject InputObject;
        public Text InputText;
        public Button InputButton;

        /// <summary>
        /// Set by the first Init call, so later calls return at once.
        /// </summary>
        bool mInit;

        public PopupCheat()
        {
        }

        public override void Init()
        {
            if (mInit)
                return;

            mInit = true;
        }

        /// <summary>
        /// Accepts when there are no policy errors and rejects any error besides chain errors. For
        /// chain errors, it rebuilds the chain with online revocation checks once for each status
        /// entry other than RevocationStatusUnknown. It returns false if any of those rebuilds
        /// fails.
        /// </summary>
        public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;

            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                // Clearing the chain-error bit leaves only other kinds, such as a name mismatch or
                // no certificate, and any of those rejects at once.
                if ((sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
                {
                    return false;
                }
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }

        /// <summary>
        /// Linear scan of HeroesManager's list; returns the first HeroStat whose HeroID equals id,
        /// or null when no hero matches.
        /// </summary>
        private HeroStat IsHeroExist(int id)
        {
            for (int i = 0; i < HeroesManager.instance.Heroes.Count; i++)
            {
                if ((HeroesManager.instance.Heroes[i].CharacterStat as HeroStat).HeroID == id)
                {
                    return HeroesManager.instance.Heroes[i].CharacterStat as HeroStat;
                }
            }
            return null;
        }

        delegate void voidGameojectFunction(GameObject button);

        private void AddCheat(string name, voidGameojectFunction callback)
        {
            GameObject button = GameObject.Instantiate(ButtonPrefab);
            button.transform.SetParent(ScrollObj.transform);
            // SetParent keeps world scale by default, so local scale is reset to 1 after
            // parenting.
            button.transform.localScale = new Vector3(1, 1, 1);
            // The lambda captures this new button, so the callback receives the clicked entry
            // itself.
            button.GetComponentInChildren<Button>().onClick.AddListener(() => callback(button));
            button.GetComponentInChildren<Text>().text = name;
        }
    }

}
