using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Smooths removals in a horizontal or vertical layout group by wrapping each direct child in a
/// holder named SmoothLayoutElement, sized to the child plus the spacing. Every frame, new children
/// are wrapped. A holder whose child has gone shrinks to zero over SmoothSpeed seconds and is then
/// destroyed, or is destroyed at once if it is the last one. The group's spacing is moved into the
/// holder sizes, and the layout is marked for rebuild whenever something changed.
/// </summary>
public class SmoothLayoutGroup : MonoBehaviour
{
    private HorizontalOrVerticalLayoutGroup mLayoutGroup;
    private RectTransform mRectTransform;

    private bool mUpdateUI;

    private float mSpacing;
    public float SmoothSpeed = 1;
    
    private void Awake()
    {
        mLayoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();

        // Spacing is read once and then set to zero, so gaps come only from the holder sizes.
        mSpacing = mLayoutGroup.spacing;

        mLayoutGroup.spacing = 0;

        mRectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Any child whose name does not start with SmoothLayoutElement is treated as new
            // content and wrapped.
            if (!child.name.StartsWith("SmoothLayoutElement"))
            {
                GameObject newChild = new GameObject();
                newChild.name = "SmoothLayoutElement";
                newChild.AddComponent<RectTransform>();
                newChild.GetComponent<RectTransform>().parent = GetComponent<RectTransform>();
                newChild.GetComponent<RectTransform>().position = child.GetComponent<RectTransform>().position;
                // For example, a 100x40 child with spacing 10 gets a 110x50 holder.
                newChild.GetComponent<RectTransform>().sizeDelta = child.GetComponent<RectTransform>().sizeDelta + new Vector2(mSpacing, mSpacing);

                child.GetComponent<RectTransform>().parent = newChild.GetComponent<RectTransform>();
                // The holder takes the child's old index, so order is kept and the next index
                // reached is the next original child.
                newChild.GetComponent<RectTransform>().SetSiblingIndex(i);
                mUpdateUI = true;
            }
            else if (child.name.StartsWith("SmoothLayoutElementDestroy"))
            {
                // A holder that is already shrinking is left to its tween.
                mUpdateUI = true;
            }
            else
            {
                if (child.transform.childCount == 0)
                {
                    // The last holder is removed at once instead of shrinking.
                    if (i == transform.childCount - 1)
                    {
                        Destroy(child);
                    }
                    else
                    {
                        child.name = "SmoothLayoutElementDestroy";

                        // Renamed first so that later frames skip it while the tween runs.
                        // SmoothSpeed is the tween's duration in seconds, so a larger value
                        // shrinks the holder more slowly.
                        child.GetComponent<RectTransform>().DOSizeDelta(Vector2.zero, SmoothSpeed).SetEase(Ease.Linear).OnComplete(() => 
                        {
                            Destroy(child);
                        });
                    }
                    mUpdateUI = true;
                }
            }
        }

        if (mUpdateUI)
        {
            LayoutRebuilder.MarkLayoutForRebuild(mRectTransform);
        }
    }
}
