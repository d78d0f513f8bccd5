/*
 * Holds the image and two texts that show one chapter on the map popup.
 */
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

public class PopupMap_ChapterNote : UIBehaviour
{
    public Image NoteImage;

    public LocalizedText ChapterText;

    public LocalizedText RewardText;
}
