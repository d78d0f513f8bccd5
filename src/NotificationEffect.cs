/*
 * Pulses an Image's alpha without end: down to 0.45 over 1.4 s with cubic ease-out, back to opaque
 * over 1.2 s, pausing while disabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public	class	NotificationEffect : MonoBehaviour
{
	const	float	BeginAlpha = 0.45f;
	const	float	EndAlpha = 1f;
	const	float	ScaleTime = 1.4f;

	private	Sequence	mEffect;

	private	void	Awake()
	{
		var img = GetComponent<Image>();

		mEffect = DOTween.Sequence();
		mEffect.Append(img.DOFade(BeginAlpha, ScaleTime).SetEase(Ease.OutCubic))
			.Append(img.DOFade(EndAlpha, ScaleTime - 0.2f));
		mEffect.SetLoops(-1);
	}

	private	void	OnEnable()
	{
		mEffect.Play();
	}

	private	void	OnDisable()
	{
		mEffect.Pause();
	}
}
